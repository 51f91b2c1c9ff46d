/*
 * A property bag with no logic for a user's web admin fields, filled from the cached login data.
 * Its numeric flags and its text DOB hold whatever values that data carries.
 */
namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// The web admin part of a user's cached login data.
    /// </summary>
    public class WABasicData
    {
        public int WAUserId { get; set; }
        public string UserId { get; set; }
        public string GroupId { get; set; }
        public string UserName { get; set; }
        public string ODINGroupId { get; set; }
        public int ProductAllowed { get; set; }
        public int Category { get; set; }
        public int LoginThruOdin { get; set; }
        public int OdinUser { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string PAN { get; set; }
        public string DOB { get; set; }
    }
}
