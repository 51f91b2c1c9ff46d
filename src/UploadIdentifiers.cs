namespace LORVETRO.UserBL
{
    /// <summary>
    /// The sheets that SaveUploadedData takes, by the id the upload page sends.
    /// </summary>
    public enum UploadIdentifiers
    {
        User = 1,
        BankDetails = 2,
        DPDetails = 3,
        UserContacts = 5,
        ProductsAllowed = 6,
        UserMapping = 12,
        UserStatus = 13,
        SecondLevelAuth = 14,
        UserMCTMapping = 16,
        MFAdditionalDetails = 17,
        TPACodeSegmentMapping = 21,
        BranchDetails = 26
    }

    /// <summary>
    /// Sub-categories of the user upload: the user category the sheet creates.
    /// </summary>
    public enum UploadSubCategoryIdentifiers
    {
        CreateUser = 32,
        CreateUserWithPTN = 100
    }
}
