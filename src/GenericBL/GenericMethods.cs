using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Checks, conversions and small lookups shared by the business classes.
    /// </summary>
    public static class GenericMethods
    {
        /// <summary>
        /// Master-data ids that stp_WAGetAdminMasters serves.
        /// </summary>
        public enum CacheID
        {
            Status = 0,
            Role = 2,
            Bank = 5,
            BankAccountType = 10,
            ClientType = 11,
            DP = 15,
            CityState = 16
        }

        /// <summary>
        /// PANs that may stand for more than one client.
        /// </summary>
        public static List<string> AllowedSpecialPANs { get; set; } = new List<string>();

        #region Checks

        public static bool IsNumeric(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, "^[0-9]+$");
        }

        public static bool IsAlpha(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, "^[a-zA-Z]+$");
        }

        public static bool IsAlphaAndNumeric(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, "^[a-zA-Z0-9]+$");
        }

        /// <summary>
        /// Letters and digits, and spaces too when bAllowSpace is true.
        /// </summary>
        public static bool IsAlphaAndNumeric(string strValue, bool bAllowSpace)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, bAllowSpace ? "^[a-zA-Z0-9 ]+$" : "^[a-zA-Z0-9]+$");
        }

        public static bool IsAlphaAndNumericWithUnderScroll(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, "^[a-zA-Z0-9_]+$");
        }

        public static bool IsAlphaAndNumericForBankBranchName(string strValue, bool bAllowSpace)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, bAllowSpace ? @"^[a-zA-Z0-9 .,&()/\-]+$" : @"^[a-zA-Z0-9.,&()/\-]+$");
        }

        public static bool IsAlphaAndNumericForBankCity(string strValue, bool bAllowSpace)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, bAllowSpace ? @"^[a-zA-Z0-9 .\-]+$" : @"^[a-zA-Z0-9.\-]+$");
        }

        public static bool IsValidBankAccountNo(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, @"^[a-zA-Z0-9/\-]+$");
        }

        /// <summary>
        /// True when the text has no letter and no digit.
        /// </summary>
        public static bool AllSpecial(string strValue)
        {
            return !Regex.IsMatch(strValue ?? string.Empty, "[a-zA-Z0-9]");
        }

        /// <summary>
        /// A person's name: letters, spaces, dots and apostrophes.
        /// </summary>
        public static bool IsName(string strValue)
        {
            return !string.IsNullOrEmpty(strValue) && Regex.IsMatch(strValue, @"^[a-zA-Z][a-zA-Z .']*$");
        }

        /// <summary>
        /// True when the text holds characters other than letters, digits and spaces; with
        /// strAllowSymbols "Y", the symbols _ - . @ / are allowed too.
        /// </summary>
        public static bool ContainSpecialCharacters(string strValue, string strAllowSymbols)
        {
            string strPattern = strAllowSymbols == "Y" ? @"[^a-zA-Z0-9 _\-.@/]" : "[^a-zA-Z0-9 ]";
            return Regex.IsMatch(strValue ?? string.Empty, strPattern);
        }

        /// <summary>
        /// False when the text holds a pipe, or a comma when strCheckComma is "Y".
        /// </summary>
        public static bool ContainPipeOrComma(string strValue, string strCheckComma)
        {
            strValue = strValue ?? string.Empty;
            return !(strValue.Contains("|") || (strCheckComma == "Y" && strValue.Contains(",")));
        }

        /// <summary>
        /// A date written DD/MM/YYYY.
        /// </summary>
        public static bool IsDate(string strValue)
        {
            DateTime dtValue;
            return ParseDate(strValue, out dtValue);
        }

        public static bool IsLessThanCurrentDate(string strValue)
        {
            DateTime dtValue;
            return ParseDate(strValue, out dtValue) && dtValue.Date < DateTime.Today;
        }

        /// <summary>
        /// True for a DD/MM/YYYY date of birth less than 18 years ago; false for anything else.
        /// </summary>
        public static bool IsMinorUser(string strDOB)
        {
            DateTime dtDOB;
            return ParseDate(strDOB, out dtDOB) && dtDOB.AddYears(18) > DateTime.Today;
        }

        public static bool IsValidPAN(string strPAN)
        {
            return !string.IsNullOrEmpty(strPAN) && strPAN.Length == 10 && IsAlphaAndNumeric(strPAN);
        }

        /// <summary>
        /// Five letters, four digits, one letter.
        /// </summary>
        public static bool IsValidPANFormat(string strPAN)
        {
            return !string.IsNullOrEmpty(strPAN) && Regex.IsMatch(strPAN, "^[a-zA-Z]{5}[0-9]{4}[a-zA-Z]$");
        }

        public static bool IsValidEmail(string strEmail)
        {
            return !string.IsNullOrEmpty(strEmail) && Regex.IsMatch(strEmail, @"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}$");
        }

        public static bool IsValidMobileNo(string strMobile)
        {
            return !string.IsNullOrEmpty(strMobile) && Regex.IsMatch(strMobile, @"^\+?[0-9]+$");
        }

        public static bool IsValidMobile(string strMobile)
        {
            return IsValidMobileNo(strMobile) && strMobile.TrimStart('+').Length >= 10;
        }

        public static bool IsDecimalDigits(double dValue, int iMaxDecimals)
        {
            return Math.Round(dValue, iMaxDecimals) == dValue;
        }

        private static bool ParseDate(string strValue, out DateTime dtValue)
        {
            return DateTime.TryParseExact((strValue ?? string.Empty).Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue);
        }

        #endregion

        #region Flags

        /// <summary>
        /// Splits a communication mode (1 to 7) into its three bits: 1, 2 and 4.
        /// </summary>
        public static void GetCommunicationMode(int iMode, ref bool bFirst, ref bool bSecond, ref bool bThird)
        {
            bFirst = (iMode & 1) == 1;
            bSecond = (iMode & 2) == 2;
            bThird = (iMode & 4) == 4;
        }

        /// <summary>
        /// Splits a products mask into its three product flags: bits 2, 4 and 8.
        /// </summary>
        public static void GetProductsAllowed(int iMask, ref bool bFirst, ref bool bSecond, ref bool bThird)
        {
            bFirst = (iMask & 2) == 2;
            bSecond = (iMask & 4) == 4;
            bThird = (iMask & 8) == 8;
        }

        public static double ConvertToPaisa(double dAmount)
        {
            return Math.Round(dAmount * 100, 2);
        }

        /// <summary>
        /// A batch id: the user id and the time to the millisecond.
        /// </summary>
        public static string GenerateBatchId(string strUserId)
        {
            return (strUserId ?? string.Empty).Trim() + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        #endregion

        #region Encoding

        /// <summary>
        /// GZip of the UTF-8 text: the stored form of mobile numbers and e-mail ids.
        /// </summary>
        public static byte[] Compress(string strValue)
        {
            using (MemoryStream msOut = new MemoryStream())
            {
                using (GZipStream gzStream = new GZipStream(msOut, CompressionMode.Compress))
                {
                    byte[] arrData = Encoding.UTF8.GetBytes(strValue ?? string.Empty);
                    gzStream.Write(arrData, 0, arrData.Length);
                }
                return msOut.ToArray();
            }
        }

        /// <summary>
        /// The text that Compress stored.
        /// </summary>
        public static string UnCompress(byte[] arrValue)
        {
            if (arrValue == null || arrValue.Length == 0)
                return string.Empty;
            using (GZipStream gzStream = new GZipStream(new MemoryStream(arrValue), CompressionMode.Decompress))
            using (StreamReader srReader = new StreamReader(gzStream, Encoding.UTF8))
            {
                return srReader.ReadToEnd();
            }
        }

        /// <summary>
        /// The stored mobile or e-mail bytes in Base64, as the cache service keeps them.
        /// </summary>
        public static string Base64MobileEmail(byte[] arrValue)
        {
            return arrValue == null ? string.Empty : Convert.ToBase64String(arrValue);
        }

        /// <summary>
        /// The stored ODIN password bytes in Base64.
        /// </summary>
        public static string ConvertODINPwdToBase64(byte[] arrValue)
        {
            return arrValue == null ? string.Empty : Convert.ToBase64String(arrValue);
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Encrypts a password into the form the database keeps (AES, Base64).
        /// </summary>
        public static string EncryptPassword(string strPassword)
        {
            return Encrypt(strPassword);
        }

        /// <summary>
        /// The plain password from its database form.
        /// </summary>
        public static string DecryptPassword(string strPassword)
        {
            return Decrypt(strPassword);
        }

        /// <summary>
        /// AES with the key that the ENCRYPTION_KEY setting gives, Base64 out.
        /// </summary>
        public static string Encrypt(string strText)
        {
            if (string.IsNullOrEmpty(strText))
                return strText;
            using (Aes objAes = CreateAes())
            using (ICryptoTransform objEncryptor = objAes.CreateEncryptor())
            {
                byte[] arrData = Encoding.UTF8.GetBytes(strText);
                return Convert.ToBase64String(objEncryptor.TransformFinalBlock(arrData, 0, arrData.Length));
            }
        }

        /// <summary>
        /// The text that Encrypt gave.
        /// </summary>
        public static string Decrypt(string strText)
        {
            if (string.IsNullOrEmpty(strText))
                return strText;
            using (Aes objAes = CreateAes())
            using (ICryptoTransform objDecryptor = objAes.CreateDecryptor())
            {
                byte[] arrData = Convert.FromBase64String(strText);
                return Encoding.UTF8.GetString(objDecryptor.TransformFinalBlock(arrData, 0, arrData.Length));
            }
        }

        /// <summary>
        /// Triple DES with the key that the TDES_KEY setting gives, Base64 out.
        /// </summary>
        public static string EncryptPasswordToTDES(string strText)
        {
            using (TripleDES objTDES = CreateTDES())
            using (ICryptoTransform objEncryptor = objTDES.CreateEncryptor())
            {
                byte[] arrData = Encoding.UTF8.GetBytes(strText ?? string.Empty);
                return Convert.ToBase64String(objEncryptor.TransformFinalBlock(arrData, 0, arrData.Length));
            }
        }

        /// <summary>
        /// The text that EncryptPasswordToTDES gave.
        /// </summary>
        public static string DecryptPasswordFromTDES(string strText)
        {
            if (string.IsNullOrEmpty(strText))
                return string.Empty;
            using (TripleDES objTDES = CreateTDES())
            using (ICryptoTransform objDecryptor = objTDES.CreateDecryptor())
            {
                byte[] arrData = Convert.FromBase64String(strText);
                return Encoding.UTF8.GetString(objDecryptor.TransformFinalBlock(arrData, 0, arrData.Length));
            }
        }

        private static Aes CreateAes()
        {
            Aes objAes = Aes.Create();
            using (SHA256 objSha = SHA256.Create())
            {
                byte[] arrHash = objSha.ComputeHash(Encoding.UTF8.GetBytes(Settings.Get("ENCRYPTION_KEY") ?? string.Empty));
                objAes.Key = arrHash;
                objAes.IV = arrHash.Take(16).ToArray();
            }
            return objAes;
        }

        private static TripleDES CreateTDES()
        {
            TripleDES objTDES = TripleDES.Create();
            using (MD5 objMd5 = MD5.Create())
            {
                objTDES.Key = objMd5.ComputeHash(Encoding.UTF8.GetBytes(Settings.Get("TDES_KEY") ?? string.Empty));
            }
            objTDES.Mode = CipherMode.ECB;
            objTDES.Padding = PaddingMode.PKCS7;
            return objTDES;
        }

        #endregion

        #region Lookups

        /// <summary>
        /// Leaves out the premium recommendation tags (bPremium set) unless premium
        /// recommendations are allowed (PREMIUM_RECO_ALLOWED ON).
        /// </summary>
        public static DataSet BlockPremiumReco(DataSet dsTags)
        {
            if (dsTags == null || dsTags.Tables.Count == 0 || !dsTags.Tables[0].Columns.Contains("bPremium") || Settings.GetBool("PREMIUM_RECO_ALLOWED"))
                return dsTags;
            DataTable dtTags = dsTags.Tables[0];
            foreach (DataRow drTag in dtTags.Select("bPremium = true"))
                dtTags.Rows.Remove(drTag);
            dtTags.AcceptChanges();
            return dsTags;
        }

        /// <summary>
        /// The product's name from the payment gateway's product master.
        /// </summary>
        public static string GetProductName(string strProductId, string strDefault)
        {
            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.PG_CONN_STRING, true);
            DataSet dsProducts = objDB.ExecuteDataSet("stp_GetProducts", strProductId);
            if (dsProducts != null && dsProducts.Tables.Count > 0)
            {
                foreach (DataRow drProduct in dsProducts.Tables[0].Rows)
                {
                    if (Convert.ToString(drProduct["sProductId"]) == strProductId)
                        return Convert.ToString(drProduct["sProductName"]);
                }
            }
            return strDefault;
        }

        /// <summary>
        /// Saves (mode "A") the country of a new-user registration and returns it; mode "D" returns
        /// it and removes it.
        /// </summary>
        public static DataSet SaveCountryForUser(string strRegistrationId, string strCountry, string strMode)
        {
            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            return objDB.ExecuteDataSet("stp_WASaveCountryForUser", strRegistrationId, strCountry, strMode);
        }

        /// <summary>
        /// The message template (sSubject, sText) of a template code.
        /// </summary>
        public static DataTable GetWATemplateMasterDetails(string strTemplateCode)
        {
            Database objDB = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsTemplate = objDB.ExecuteDataSet("stp_WAGetTemplateMasterDetails", strTemplateCode);
            return dsTemplate != null && dsTemplate.Tables.Count > 0 ? dsTemplate.Tables[0] : null;
        }

        #endregion
    }
}
