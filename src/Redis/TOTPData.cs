/*
 * Carries a TOTP secret, a temporary one, and an active flag.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace LORVETRO.UserBL.Redis
{
    public class TOTPData
    {
        public string TOTPSecret { get; set; }

        public string TempTOTPSecret { get; set; }

        /// <summary>
        /// Defaults to false when never assigned.
        /// </summary>
        public bool Active { get; set; }


    }
}
