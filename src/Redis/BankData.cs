/*
 * Declares BankData, a public class with no fields or members.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL.Redis
{
    public class BankData
    {
    }
}
