/*
 * Pairs a UCC value with an alias identifier, both plain settable strings.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace LORVETRO.UserBL.Redis
{
    public class AliasUserData
    {
        public string UCC { get; set; }

        public string AliasId { get; set; }
    }

}
