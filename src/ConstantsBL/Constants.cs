namespace LORVETRO.ConstantsBL
{
    /// <summary>
    /// Market segments as the order manager numbers them (bit values).
    /// </summary>
    public enum SegmentsParsed
    {
        NOT_APPLICABLE = 0,
        NSE_CAPITAL = 1,
        NSE_DERIVATIVES = 2,
        BSE_CAPITAL = 8,
        BSE_DERIVATIVES = 16,
        MCX_DERIVATIVES = 32,
        MCX_CAPITAL = 64,
        NCDEX_DERIVATIVES = 128,
        NCDEX_CAPITAL = 256,
        NSE_CURRENCY = 2049,
        MCX_CURRENCY = 1025,
        NSE_CAPITAL_TRADE_ONLY = 3,
        NSE_CAPITAL_TRADE_ONLY_IRUSER = 4,
        NSE_DERIVATIVES_TRADE_ONLY = 5,
        NSE_DERIVATIVES_TRADE_ONLY_IRUSER = 6,
        MCX_CAPITAL_TRADE_ONLY = 7,
        MCX_CAPITAL_TRADE_ONLY_IRUSER = 9,
        BSE_CAPITAL_TRADE_ONLY = 10,
        BSE_DERIVATIVES_TRADE_ONLY = 11,
        NCDEX_CAPITAL_TRADE_ONLY = 12,
        NCDEX_DERIVATIVES_TRADE_ONLY = 13,
        NCDEX_SPOT = 14,
        NCDEX_SPOT_TRADE_ONLY = 15,
        MCX_CURRENCY_TRADE_ONLY = 17,
        USE_CURRENCY = 18,
        USE_CURRENCY_TRADE_ONLY = 19,
        NIFTY_FUTURES_AND_OPTIONS = 20,
        NIFTY_FUTURES_AND_OPTIONS_TRADE_ONLY = 21,
        BSE_DEBT = 22,
        BSE_DEBT_TRADE_ONLY = 23,
        NSE_WDM = 24,
        SGX = 25,
        NSE_CAPITAL_IRUSER = 26,
        NSE_WDM_USERIRUSER = 27,
        NSE_CURRENCY_TRADE_ONLY = 28,
        BSE_FIXED_INCOME = 29
    }

    /// <summary>
    /// Upload sub-categories of the user upload.
    /// </summary>
    public enum SubUploadCategory
    {
        AddDP = 100
    }

    /// <summary>
    /// Client types of an upload row.
    /// </summary>
    public enum EnumUploadUserType
    {
        Resident = 1,
        NRI = 2
    }

    /// <summary>
    /// User categories of the extended (service) user upload.
    /// </summary>
    public enum UserCategories
    {
        Channel = 2,
        BranchUser = 4,
        OperationsTeam = 8,
        SubBroker = 16,
        eBuzzEXTUser = 32,
        eBuzzARBUSER = 100
    }

    /// <summary>
    /// Products-allowed values of the extended user upload.
    /// </summary>
    public enum ProductsAllowed
    {
        ALL = 0,
        EQ = 2,
        MF = 4,
        GI = 8,
        FD = 12,
        PF = 14
    }

    /// <summary>
    /// Portfolio constants.
    /// </summary>
    public static class ConstantsPortfolio
    {
        /// <summary>
        /// Product ids of the portfolio.
        /// </summary>
        public enum ProductTypes
        {
            EQDELIVERY = 1,
            EQ = 2,
            FUTURES = 4,
            OPTIONS = 5,
            MUTUALFUNDS = 6,
            OPTION_FUTURE_CURRENCY = 7
        }
    }
}
