/*
 * Plain data holders with no logic of their own. UserRedisData groups per-user sections, each
 * either a class declared here or a type defined elsewhere (WABasicData, BankData,
 * GenericBL.SITemplate). Every member is public and settable, so any code holding an instance can
 * change it.
 */
using System;



namespace LORVETRO.UserBL.Redis
{
    /// <summary>
    /// Has no members, so an instance carries no data beyond its type; MFData is the same.
    /// </summary>
    public class DPData
    {
        public DPData()
        {
        }
    }
    public class MFData
    {
        public MFData()
        {

        }
    }

    public class MPINData
    {
        public string MPIN { get; set; }
        public int MPINInvalidAttempt { get; set; }
        public int MPINSkipped { get; set; }
        public string UDID { get; set; }
        public string OldMPIN { get; set; }
        public int ExpDaysRem { get; set; }
        /// <summary>
        /// Times are kept as strings, so their format is whatever the writer chose; nothing here
        /// parses or checks them.
        /// </summary>
        public string CreatedTime { get; set; }
        public string UpdatedTime { get; set; }
        public MPINData()
        {

        }
    }
    public class Preference
    {
        /// <summary>
        /// A public field, not a property like every other member here, so code that reflects only
        /// over properties will not see it.
        /// </summary>
        public string BANScrip;
        public Preference()
        {
        }
    }
    public class SecondLevelAuth
    {
        public string TokenId { get; set; }
        public string VendorId { get; set; }
        public int AuthStatus { get; set; }
        public int LoginAttempts { get; set; }
        public int TokenState { get; set; }
        public int LoginLevelStatus { get; set; }
        public int TransLevelStatus { get; set; }
        public int RegenCipherCount { get; set; }
        public string PTN { get; set; }
        public SecondLevelAuth()
        {
        }
    }
    /// <summary>
    /// There is no constructor or initializer, so every section starts null and must be checked
    /// before use.
    /// </summary>
    public class UserRedisData
    {
        public WABasicData WABasicData { get; set; }
        public MFData MF { get; set; }
        public BankData Bank { get; set; }
        public DPData DP { get; set; }
        public SecondLevelAuth SecLevAuth { get; set; }
        public MPINData MPIN { get; set; }
        public string TemplateId { get; set; }
        public GenericBL.SITemplate TemplateDetails { get; set; }
        public Preference WavePref { get; set; }
        public string Col178 { get; set; }
        public ECipherData ECipher { get; set; }

    }
    public class ECipherData
    {
        public string CipherCode { get; set; }
        /// <summary>
        /// An int rather than a bool; nothing here gives its values a meaning.
        /// </summary>
        public int Expired { get; set; }
        public Int64 TimeValidity { get; set; }
        public string ModifiedDate { get; set; }
        public string Challenge { get; set; }
    }
}
