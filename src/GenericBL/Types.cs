namespace LORVETRO.GenericBL
{
    /// <summary>
    /// A single-interface template; the cache service keeps it with the user's data.
    /// </summary>
    public class SITemplate
    {
        public string TemplateId { get; set; }

        public string OMConString { get; set; }
    }

    /// <summary>
    /// Pages whose access the admin's ACL lists.
    /// </summary>
    public enum enPageId
    {
        UserCategory = 1
    }

    /// <summary>
    /// How a forgotten password is proven.
    /// </summary>
    public enum ForgotPasswordValidationMode
    {
        SECQUESTIONANDANS = 1
    }

    /// <summary>
    /// Enums shared by the admin screens.
    /// </summary>
    public static class GenericEnums
    {
        /// <summary>
        /// Admin user categories of the web admin's user upload.
        /// </summary>
        public enum AdminUserCategory
        {
            Level1 = 2,
            Broker = 4,
            RIABranch = 8,
            BrokerTrader = 16,
            CorporateAndRetail = 32,
            OldATMTrader = 100
        }
    }
}
