/*
 * Row-level checks for bulk uploads. Each private method takes one DataRow of an uploaded file and
 * the uploading AdminUser, tests the row's fields, and returns false if any test fails. Checks on
 * different fields all run, so one row can collect several messages, each ending in " | ", in the
 * class field sbErrorReport. Most methods begin by replacing sbErrorReport with a new builder, so
 * a caller must read the report for one row before it validates the next. Column names come from
 * the class's CSVCol fields, modes come from its sSubUploadCatId, sUploadType and
 * bStartsfromService state, and the second-level-auth check can write a default Status back into
 * the row it is given.
 */
using LORVETRO.GenericBL;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using LORVETRO.GenericDBManipulation;
using Microsoft.Practices.EnterpriseLibrary.Data;
using eBuzzBL;
using System.Text.RegularExpressions;
using LORVETRO.ConstantsBL;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Web;

namespace LORVETRO.UserBL
{
    public  partial class User : BaseUser
    {
        /// <summary>
        /// Reads a branch-upload row by column position (0 to 12), so the uploaded file's column
        /// order must match these indexes. Every check runs regardless of earlier failures, so a
        /// row can collect several messages under the "BranchUpload : " prefix. The method returns
        /// true only when none of the checks fired. objUser isn't read here.
        /// </summary>
        private bool ValidateBranchUploadDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            bool bStatus = true;
            // Replacing the builder drops the messages of any previously validated row, so the
            // caller has to read sbErrorReport after this call returns and before the next one.
            sbErrorReport = new StringBuilder(string.Empty);

            string strBranchId = drUploadDetails[0].ToString();
            string strBranchName = drUploadDetails[1].ToString();
            string strGroupAdmin = drUploadDetails[2].ToString();
            string strStatus = drUploadDetails[3].ToString();
            string strAddress = drUploadDetails[4].ToString();
            string strLongitude = drUploadDetails[5].ToString();
            string strLatitude = drUploadDetails[6].ToString();
            string strCity = drUploadDetails[7].ToString();
            string strPincode = drUploadDetails[8].ToString();
            string strMobile = drUploadDetails[10].ToString();
            string strCategory = drUploadDetails[12].ToString();
            string strLocation = drUploadDetails[9].ToString();
            string strSubBrokerUniqueId = drUploadDetails[11].ToString();

            // The prefix is written even for a valid row, so sbErrorReport is never empty after
            // this method; callers should go by the returned flag, not by an empty report.
            sbErrorReport.Append("BranchUpload : ");
            if (strBranchId.Length > 12)
            {
                sbErrorReport.Append("Branch Id Should not be greater than 12 Chanracters | ");
                bStatus = false;
            }
            if (strBranchName.Length > 50)
            {
                sbErrorReport.Append("Branch Name Should not be greater than 50 Chanracters | ");
                bStatus = false;
            }
            // One letter anywhere is enough to fail this check, so "G12" is refused while "12" and
            // an empty value pass; the id isn't otherwise required here.
            if (Regex.IsMatch(strGroupAdmin, "[a-zA-z]"))
            {
                sbErrorReport.Append("Invalid Group Admin Id | ");
                bStatus = false;
            }
            // Only letters are refused here, so an empty status or any digit string passes this
            // check.
            if (Regex.IsMatch(strStatus, "[a-zA-z]"))
            {
                sbErrorReport.Append("Status Should Be Numeric Only (1 OR 0) | ");
                bStatus = false;
            }
            if (strAddress.Length > 200)
            {
                sbErrorReport.Append("Branch Name Should not be greater than 200 Chanracters | ");
                bStatus = false;
            }
            if (strCity.Length > 20)
            {
                sbErrorReport.Append("Branch Name Should not be greater than 20 Chanracters | ");
                bStatus = false;
            }
            // Category is tested twice. This test rejects letters, and the digit test near the end
            // requires a 1 to 4 somewhere, so a value such as "x" receives both messages.
            if (Regex.IsMatch(strCategory, "[a-zA-z]"))
            {
                sbErrorReport.Append("Category Should Be Numeric Only (1 OR 0) | ");
                bStatus = false;
            }
            // The missing-id message is added after the length checks, so a row's messages follow
            // the order of these if-blocks rather than the column order.
            if (strBranchId.Length <= 0)
            {
                sbErrorReport.Append("Branch Id Not Provided | ");
                bStatus = false;
            }
            // Longitude and latitude are optional; when present they are refused only if they
            // contain a letter, so values like "77.59" or "-12" are accepted with no range check.
            if (strLongitude.Length > 0)
            {
                if (Regex.IsMatch(strLongitude, "[a-zA-z]"))
                {
                    sbErrorReport.Append("Invalid Longitude | ");
                    bStatus = false;
                }
            }
            if (strLatitude.Length > 0)
            {
                if (Regex.IsMatch(strLatitude, "[a-zA-z]"))
                {
                    sbErrorReport.Append("Invalid Latitude | ");
                    bStatus = false;
                }
            }
            // The length test and the letter test exclude each other. "1234567" reports only the
            // length, "56000A" (six characters) reports Invalid Pincode, and an empty pincode
            // passes both.
            if (strPincode.Length > 6)
            {
                sbErrorReport.Append("Pincode Length should not be greater than " + 6 + " characters | ");
                bStatus = false;
            }
            else if (Regex.IsMatch(strPincode, "[a-zA-z]") && strPincode.Length > 0)
            {
                sbErrorReport.Append("Invalid Pincode | ");
                bStatus = false;
            }
            // Mobile is optional and only its length is limited; its characters aren't checked in
            // this method.
            if (strMobile.Length > 100)
            {
                sbErrorReport.Append("Mobile no. should not be more than 50 | ");
                bStatus = false;
            }
            // IsMatch looks for one digit from 1 to 4 anywhere in the value, so "2" and "12" pass,
            // while "5", "0" and an empty category fail with this message.
            if (!Regex.IsMatch(strCategory, "[1-4]"))
            {
                sbErrorReport.Append(strCategory + " is Invalid Category | ");
                bStatus = false;
            }
            return bStatus;

        }

        #region Add/Modify/Delete/Lock/Unlock - UserMCTChannelMapping
        /// <summary>
        /// Validates one user-to-channel mapping row, with columns found through the CSVCol names
        /// and the literal "Status" and "Action" headers. Each field is checked by an if/else-if
        /// chain, so one field adds at most one message, for the first rule it breaks. Different
        /// fields are all checked, and their messages accumulate.
        /// </summary>
        private bool ValidateUserMCTChannelMappingDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            Boolean bStatus = true;

            #region Variable Declaration
            // Convert.ToString yields an empty string for null and for DBNull, so blank cells
            // reach the not-provided checks below instead of throwing on Trim.
            string strUserId = Convert.ToString(drUploadDetails[CSVColUserId]);
            string strGroupId = Convert.ToString(drUploadDetails[CSVColGroupId]);
            string strTemplateName = Convert.ToString(drUploadDetails[CSVColMsgCatTemplateName]);
            // Status and Action are looked up by fixed header text, so a file without these
            // columns makes the DataRow indexer throw before any check runs.
            string strStatus = Convert.ToString(drUploadDetails["Status"]);
            string strAction = Convert.ToString(drUploadDetails["Action"]);
            // Emptiness is tested on the trimmed value, so a cell of only spaces counts as
            // missing. The length limits use the untrimmed value, so padding counts toward them.
            string strChannel = Convert.ToString(drUploadDetails[CSVColChannelName]);
            #endregion Variable Declaration

            #region Validations
            // UserId
            if (strUserId.Trim().Length == 0)
            {
                sbErrorReport.Append("User id is not provided | ");
                bStatus = false;
            }
            else if (strUserId.Length > 10)
            {
                sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                bStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strUserId))
            {
                sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                bStatus = false;
            }

            // GroupId
            if (strGroupId.Trim().Length == 0)
            {
                sbErrorReport.Append("Group id is not provided | ");
                bStatus = false;
            }
            else if (strGroupId.Length > 10)
            {
                sbErrorReport.Append("Group Id cannot be of more than " + 10 + " characters | ");
                bStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strGroupId))
            {
                sbErrorReport.Append("Group Id should contain only alphanumeric characters | ");
                bStatus = false;
            }
            else if (objUser.MappedBranches != null)
            {
                // Reached only when MappedBranches isn't null, so a null map skips this membership
                // test and any well-formed group id is accepted. The key lookup uses the untrimmed
                // id.
                if (!objUser.MappedBranches.ContainsKey(strGroupId))
                {
                    sbErrorReport.Append("Invalid Group Id | ");
                    bStatus = false;
                }
            }

            // TemplateName
            if (strTemplateName.Trim().Length == 0)
            {
                sbErrorReport.Append("Message Category Template Name is not provided | ");
                bStatus = false;
            }
            else if (strTemplateName.Length > 20)
            {
                sbErrorReport.Append("Message Category Template Name cannot be of more than " + 20 + " characters | ");
                bStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumericWithUnderScroll(strTemplateName))
            {
                sbErrorReport.Append("Message Category Template Name contains invalid characters | ");
                bStatus = false;
            }

            // Channel
            if (strChannel.Trim().Length == 0)
            {
                sbErrorReport.Append("Channel Name is not provided | ");
                bStatus = false;
            }
            else if (strChannel.Length > 20)
            {
                sbErrorReport.Append("Channel Name cannot be of more than " + 20 + " characters | ");
                bStatus = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strChannel, true))
            {
                sbErrorReport.Append("Channel Name contains invalid characters | ");
                bStatus = false;
            }

            // Status
            if (strStatus.Trim().Length == 0)
            {
                sbErrorReport.Append("Status is not provided | ");
                bStatus = false;
            }
            else if (strStatus != "0" && strStatus != "1")
            {
                // Status and Action are compared without trimming, so " 1" passes the emptiness
                // test but is reported as invalid. Only the exact strings "0" and "1" pass.
                sbErrorReport.Append("Status is Invalid | ");
                bStatus = false;
            }

            // Action
            if (strAction.Trim().Length == 0)
            {
                sbErrorReport.Append("Action is not provided | ");
                bStatus = false;
            }
            else if (strAction != "0" && strAction != "1")
            {
                sbErrorReport.Append("Action is Invalid | ");
                bStatus = false;
            }
            #endregion Validations

            return bStatus;
        }
        #endregion Add/Modify/Delete/Lock/Unlock - UserMCTChannelMapping

        #region DP Details
        /// <summary>
        /// Validates depository details for one row in two modes, chosen by the class field
        /// sSubUploadCatId. For the AddDP sub-category the client, group and default-DP columns
        /// aren't read and the report isn't reset, so messages are appended to whatever
        /// sbErrorReport already holds. strUploadType decides whether date of birth and gender are
        /// read. The products-allowed value and the holding type decide which account and
        /// joint-holder rules apply.
        /// </summary>
        private bool ValidateDPDetails(AdminUser objUser, DataRow drUploadDetails, string strUploadType)
        {
            bool bStatus = true;
            string strUserId = string.Empty;
            string strGroupId = string.Empty;
            string strDefaultDp = string.Empty;
            string strClientId = string.Empty;
            // The same sub-category test recurs below. For AddDP these three values stay empty and
            // the checks that use them are skipped, so those columns are never accessed in that
            // upload.
            if (sSubUploadCatId != Convert.ToString((int)SubUploadCategory.AddDP))
            {
                sbErrorReport = new StringBuilder(string.Empty);
                strClientId = drUploadDetails[CSVColClientId].ToString();
                strGroupId = drUploadDetails[CSVColGroupId].ToString();
                strDefaultDp = drUploadDetails[CSVColDPDefault].ToString();
            }            
            string strDateOfBirth = string.Empty;
            string strGender = string.Empty;
            // For NRI uploads the date-of-birth and gender columns aren't accessed, and both
            // values stay empty.
            if (strUploadType != Convert.ToString((int)EnumUploadUserType.NRI))
            {
                strDateOfBirth = Convert.ToString(drUploadDetails[CSVColDateOfBirth]);
                strGender = Convert.ToString(drUploadDetails[CSVColGender]);
            }
            string strProductsAllowed = string.Empty;
            // This test reads the class field sUploadType. When the column isn't read,
            // strProductsAllowed stays empty, and since an empty value differs from "0", the
            // account and holding-type checks below still apply.
            if(sUploadType != Convert.ToString((int)EnumUploadUserType.NRI)) strProductsAllowed = drUploadDetails[CSVColProductsAllowed].ToString();
            string strDPId = drUploadDetails[CSVColDPId].ToString();
            string strDPClientBeneId = drUploadDetails[CSVColDPClientBeneId].ToString();
            string strDPHoldingType = drUploadDetails[CSVColDPHoldingType].ToString();
            string strGuardianFName = drUploadDetails[CSVColDPGuardianFName].ToString();
            string strGuardLName = drUploadDetails[CSVColDPGuardianLName].ToString();
            string strGuardDOB = drUploadDetails[CSVColDPGuardianDOB].ToString();
            string strGuardPANNo = drUploadDetails[CSVColDPGuardianPAN].ToString();
            string strSecHldrFName = drUploadDetails[CSVColDP2ndHolderFName].ToString();
            string strSecHldrLName = drUploadDetails[CSVColDP2ndHolderLName].ToString();
            string strSecHldrDOB = drUploadDetails[CSVColDP2ndHolderDOB].ToString();
            string strSecHldrPANNo = drUploadDetails[CSVColDP2ndHolderPAN].ToString();
            string strThirdHldrFName = drUploadDetails[CSVColDP3rdHolderFName].ToString();
            string strThirdHldrLName = drUploadDetails[CSVColDP3rdHolderLName].ToString();
            string strThirdHldrDOB = drUploadDetails[CSVColDP3rdHolderDOB].ToString();
            string strThirdHldrPANNo = drUploadDetails[CSVColDP3rdHolderPAN].ToString();
            string strRemark = drUploadDetails[CSVColDPRemark].ToString();

            if (sSubUploadCatId != Convert.ToString((int)SubUploadCategory.AddDP))
            {
                if (strClientId.Length == 0)
                {
                    sbErrorReport.Append("User Id  is not Provided | ");
                    bStatus = false;
                }
                if (strGroupId.Length == 0)
                {
                    sbErrorReport.Append("GroupId is not provided | ");
                    bStatus = false;
                }
            }            
            // A products-allowed value of exactly "0" skips all beneficiary-id and holding-type
            // checks; any other value, including an empty one, enforces them.
            if (strProductsAllowed != "0")
            {
                // The DP id is demanded only with an 8-character beneficiary id. A 16-character id
                // carries its own prefix, so the DP id may then be blank.
                if (strDPId.Length == 0 && strDPClientBeneId.Length == 8)
                {
                    sbErrorReport.Append("DP Id is not provided | ");
                    bStatus = false;
                }
                if (strDPClientBeneId.Length == 0)
                {
                    sbErrorReport.Append("Client Beneficiary Id is not provided | ");
                    bStatus = false;
                }
                else if (strDPClientBeneId.Length != 8 && strDPClientBeneId.Length != 16)
                {
                    sbErrorReport.Append("Client Beneficiary Id should contains 8 or 16 characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsNumeric(strDPClientBeneId))
                {
                    sbErrorReport.Append("Client Beneficiary Id " + strDPClientBeneId + " contains invalid characters | ");
                    bStatus = false;
                }
                else if (strDPClientBeneId.Length == 16 && strDPId.Length == 8 && strDPId != strDPClientBeneId.Substring(0, 8))
                {
                    // Reached only for a numeric 16-character id with an 8-character DP id. For id
                    // "1234567812345678", DP id "12345678" passes and "87654321" ends up here. A
                    // DP id of any other length skips the comparison.
                    sbErrorReport.Append("First 8 characters of Client Beneficiary Id should match DP Id | ");
                    bStatus = false;
                }
            }

            // Stays 0 unless a valid holding type is parsed below. A value of 0 skips the
            // joint-holder requirements near the end of the method.
            int iDPHoldingType = 0;
            if (strProductsAllowed != "0")
            {
                if (strDPHoldingType.Length == 0)
                {
                    sbErrorReport.Append("Holding Type is not provided | ");
                    bStatus = false;
                }
                else
                {
                    // Only the exact strings "1", "2" and "3" are accepted, so the Convert.ToInt32
                    // below always gets one of these; " 2" or "02" is reported as invalid.
                    if (strDPHoldingType != "1" && strDPHoldingType != "2" && strDPHoldingType != "3")
                    {
                        sbErrorReport.Append("Invalid Holding Type | ");
                        bStatus = false;
                    }
                    else
                    {
                        iDPHoldingType = Convert.ToInt32(strDPHoldingType);
                    }
                }
            }
            if (sSubUploadCatId != Convert.ToString((int)SubUploadCategory.AddDP))
            {
                // Default DP is optional. When given, it must be an uppercase Y or N, with no
                // trimming or case folding.
                if (strDefaultDp.Length > 0)
                {
                    if (strDefaultDp != "Y" && strDefaultDp != "N")
                    {
                        sbErrorReport.Append("Default DP should be 'Y' or 'N' | ");
                        bStatus = false;
                    }
                }
            }
            if (strRemark.Length > 10)
            {
                sbErrorReport.Append("Remark should not be more than " + 10 + " characters | ");
                bStatus = false;
            }
            #region Second Holder Validations

            // Each holder's name parts are optional here and checked only when present. Whether
            // they are required is decided by the holding-type checks after the guardian section.
            if (strSecHldrFName.Length > 0)
            {
                if (strSecHldrFName.Length > 25)
                {
                    sbErrorReport.Append("Second Holder First Name should not be more than " + 25 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsName(strSecHldrFName))
                {
                    sbErrorReport.Append("Second Holder First Name contains invalid characters | ");
                    bStatus = false;
                }
            }
            if (strSecHldrLName.Length > 0)
            {
                if (strSecHldrLName.Length > 25)
                {
                    sbErrorReport.Append("Second Holder Last Name should not be more than " + 25 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsName(strSecHldrLName))
                {
                    sbErrorReport.Append("Second Holder Last Name contains invalid characters | ");
                    bStatus = false;
                }
            }
            // PAN is checked in two passes. This pass applies when IsValidPAN fails, and a value
            // in the uploader's AllowedSpecialPANs list is exempt. The next pass applies to any
            // 10-character value. A 10-character PAN that fails both helpers and isn't in the list
            // therefore gets both messages.
            if (strSecHldrPANNo.Length > 0 && !GenericMethods.IsValidPAN(strSecHldrPANNo))
            {
                if (!objUser.AllowedSpecialPANs.Contains(strSecHldrPANNo))
                {
                    sbErrorReport.Append("Second Holder's PAN No should be alphanumeric and should contains 10 characters | ");
                    bStatus = false;
                }
            }
            if (strSecHldrPANNo.Length == 10)
            {
                if (!objUser.AllowedSpecialPANs.Contains(strSecHldrPANNo))
                {
                    if (!GenericMethods.IsValidPANFormat(strSecHldrPANNo))
                    {
                        sbErrorReport.Append("Second Holder's PAN No is Invalid | ");
                        bStatus = false;
                    }
                }
            }
            // Optional; when present, the DOB must be accepted by IsDate and then fall before the
            // current date. The tests run in that order, so an unparsable value reports only the
            // format message.
            if (strSecHldrDOB.Length > 0)
            {
                if (!GenericMethods.IsDate(strSecHldrDOB))
                {
                    sbErrorReport.Append("Second Holder's Date Of Birth is not in DD/MM/YYYY format | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsLessThanCurrentDate(strSecHldrDOB))
                {
                    sbErrorReport.Append("Second Holder's Date Of Birth cannot be greater than or equal to current date | ");
                    bStatus = false;
                }
            }
            #endregion Second Holder  Validations

            #region Third Holder Validations
            // Third-holder rules repeat the second-holder block above, field for field.
            if (strThirdHldrFName.Length > 0)
            {
                if (strThirdHldrFName.Length > 25)
                {
                    sbErrorReport.Append("Third Holder First Name should not be more than " + 25 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsName(strThirdHldrFName))
                {
                    sbErrorReport.Append("Third Holder First Name contains invalid characters | ");
                    bStatus = false;
                }
            }
            if (strThirdHldrLName.Length > 0)
            {
                if (strThirdHldrLName.Length > 25)
                {
                    sbErrorReport.Append("Third Holder Last Name should not be more than " + 25 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsName(strThirdHldrLName))
                {
                    sbErrorReport.Append("Third Holder Last Name contains invalid characters | ");
                    bStatus = false;
                }
            }
            if (strThirdHldrPANNo.Length > 0 && !GenericMethods.IsValidPAN(strThirdHldrPANNo))
            {
                if (!objUser.AllowedSpecialPANs.Contains(strThirdHldrPANNo))
                {
                    sbErrorReport.Append("Third Holder's PAN No should be alphanumeric and should contains 10 characters | ");
                    bStatus = false;
                }
            }
            // The format helper and the special-PAN list are consulted in the opposite order from
            // the second-holder block. The outcome is the same, since a message needs both a
            // failed format and a PAN missing from the list.
            if (strThirdHldrPANNo.Length == 10)
            {
                if (!GenericMethods.IsValidPANFormat(strThirdHldrPANNo))
                {
                    if (!objUser.AllowedSpecialPANs.Contains(strThirdHldrPANNo))
                    {
                        sbErrorReport.Append("Third Holder's PAN No is Invalid | ");
                        bStatus = false;
                    }
                }
            }
            if (strThirdHldrDOB.Length > 0)
            {
                if (!GenericMethods.IsDate(strThirdHldrDOB))
                {
                    sbErrorReport.Append("Third Holder's Date Of Birth is not in DD/MM/YYYY format | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsLessThanCurrentDate(strThirdHldrDOB))
                {
                    sbErrorReport.Append("Third Holder's Date Of Birth cannot be greater than or equal to current date | ");
                    bStatus = false;
                }
            }
            #endregion Third Holder Validations
            #region Guardian Validations

            // Guardian rules match the holders' rules, with one more DOB check: a guardian whom
            // IsMinorUser reports as a minor is refused.
            if (strGuardianFName.Length > 0)
            {
                if (strGuardianFName.Length > 25)
                {
                    sbErrorReport.Append("Guardian First Name should not be more than " + 25 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsName(strGuardianFName))
                {
                    sbErrorReport.Append("Guardian First Name contains invalid characters | ");
                    bStatus = false;
                }
            }
            if (strGuardLName.Length > 0)
            {
                if (strGuardLName.Length > 25)
                {
                    sbErrorReport.Append("Gaurdian Last Name should not be more than " + 25 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsName(strGuardLName))
                {
                    sbErrorReport.Append("Guardian Last Name contains invalid characters | ");
                    bStatus = false;
                }
            }
            if (strGuardPANNo.Length > 0 && !GenericMethods.IsValidPAN(strGuardPANNo))
            {
                if (!objUser.AllowedSpecialPANs.Contains(strGuardPANNo))
                {
                    sbErrorReport.Append("Guardian's PAN No should be alphanumeric and should contains 10 characters | ");
                    bStatus = false;
                }
            }
            if (strGuardPANNo.Length == 10)
            {
                if (!GenericMethods.IsValidPANFormat(strGuardPANNo))
                {
                    if (!objUser.AllowedSpecialPANs.Contains(strGuardPANNo))
                    {
                        sbErrorReport.Append("Guardian's PAN No is Invalid | ");
                        bStatus = false;
                    }
                }
            }
            if (strGuardDOB.Length > 0)
            {
                if (!GenericMethods.IsDate(strGuardDOB))
                {
                    sbErrorReport.Append("Guardian's Date Of Birth is not in DD/MM/YYYY format | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsLessThanCurrentDate(strGuardDOB))
                {
                    sbErrorReport.Append("Guardian's Date Of Birth cannot be greater than or equal to current date | ");
                    bStatus = false;
                }
                else if (GenericMethods.IsMinorUser(strGuardDOB))
                {
                    sbErrorReport.Append("Guardian DOB should not be less than 18 years | ");
                    bStatus = false;
                }
            }
            #endregion Guardian Validations
            // Investor DOB rules run only for the AddDP sub-category and only when gender isn't
            // the literal "NA". For NRI uploads strGender is empty, so this outer test passes, but
            // the inner upload-type test then skips the checks.
            if (sSubUploadCatId == Convert.ToString((int)SubUploadCategory.AddDP) && !strGender.Equals("NA"))
            {

                if (strUploadType != Convert.ToString((int)EnumUploadUserType.NRI))
                {
                    if (!GenericMethods.IsDate(strDateOfBirth))
                    {
                        // With bStartsfromService set, an unparsable investor DOB passes silently.
                        // The later branches are else-ifs, so nothing else is checked for that DOB
                        // either.
                        if (!bStartsfromService)
                        {
                            sbErrorReport.Append("Date Of Birth is not in DD/MM/YYYY format | ");
                            bStatus = false;
                        }
                    }
                    else if (!GenericMethods.IsLessThanCurrentDate(strDateOfBirth))
                    {
                        sbErrorReport.Append("Date Of Birth cannot be greater than or equal to current date | ");
                        bStatus = false;
                    }
                    else if (GenericMethods.IsMinorUser(strDateOfBirth))
                    {
                        // A minor investor makes the guardian's first name, PAN and DOB mandatory.
                        // The formats of these guardian fields were already checked above when
                        // present.
                        if (strGuardianFName.Length == 0)
                        {
                            sbErrorReport.Append("Guardian First Name is not provided, as Investor/Nominee is minor | ");
                            bStatus = false;
                        }
                        if (strGuardPANNo.Length == 0)
                        {
                            sbErrorReport.Append("Guardian PAN No is not provided, as Investor/Nominee is minor | ");
                            bStatus = false;
                        }
                        if (strGuardDOB.Length == 0)
                        {
                            sbErrorReport.Append("Guardian DOB is not provided, as Investor/Nominee is minor | ");
                            bStatus = false;
                        }
                    }
                }
            }
            // Holding type 2 requires a complete second holder. Type 3 also passes this test, so
            // it requires both the second and the third holder. Type 1, or a skipped holding-type
            // check (iDPHoldingType 0), requires neither.
            if (iDPHoldingType == 2 || iDPHoldingType == 3)
            {
                if (strSecHldrFName.Length == 0)
                {
                    sbErrorReport.Append("Second Holder First Name is not provided | ");
                    bStatus = false;
                }
                if (strSecHldrPANNo.Length == 0)
                {
                    sbErrorReport.Append("Second Holder PAN No is not provided | ");
                    bStatus = false;
                }
                if (strSecHldrDOB.Length == 0)
                {
                    sbErrorReport.Append("Second Holder Date Of Birth is not provided | ");
                    bStatus = false;
                }
            }
            if (iDPHoldingType == 3)
            {
                if (strThirdHldrFName.Length == 0)
                {
                    sbErrorReport.Append("Third Holder First Name is not provided | ");
                    bStatus = false;
                }
                if (strThirdHldrPANNo.Length == 0)
                {
                    sbErrorReport.Append("Third Holder PAN No is not provided | ");
                    bStatus = false;
                }
                if (strThirdHldrDOB.Length == 0)
                {
                    sbErrorReport.Append("Third Holder Date Of Birth is not provided | ");
                    bStatus = false;
                }
            }
            // Second and third PANs are compared after trimming, so values that differ only in
            // padding count as the same. Only the second holder's untrimmed PAN is looked up in
            // AllowedSpecialPANs to waive the rule.
            if (strSecHldrPANNo.Length > 0)
            {
                if (strThirdHldrPANNo.Length > 0 && strSecHldrPANNo.Trim() == strThirdHldrPANNo.Trim())
                {
                    if (!objUser.AllowedSpecialPANs.Contains(strSecHldrPANNo))
                    {
                        sbErrorReport.Append("Second Holder PAN No & Third Holder PAN No cannot be same | ");
                        bStatus = false;
                    }
                }
            }
            return bStatus;
        }
        #endregion DP Details

        #region Contact Details
        /// <summary>
        /// Validates one contact-update row. User and group ids are required, while email and
        /// mobile are optional and checked only when non-empty. The required-id tests use the
        /// untrimmed length, so an id of spaces counts as provided. objUser isn't read.
        /// </summary>
        private bool ValidateContactDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool bStatus = true;

            string sClientId = drUploadDetails[CSVColUserId].ToString();
            string sGroupId = drUploadDetails[CSVColGroupId].ToString();
            string sEmailId = drUploadDetails[CSVColContactEmailId].ToString();
            string sMobileNo = drUploadDetails[CSVColContactMobileId].ToString();

            if (sClientId.Length == 0)
            {
                sbErrorReport.Append("User id is not provided | ");
                bStatus = false;
            }
            if (sGroupId.Length == 0)
            {
                sbErrorReport.Append("Group id is not provided | ");
                bStatus = false;
            }

            // Length is checked before format, so an overlong email reports only the length
            // message and IsValidEmail isn't called for it.
            if (sEmailId.Length > 0)
            {
                if (sEmailId.Length > 50)
                {
                    sbErrorReport.Append("Email Id should not be more than " + 50 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsValidEmail(sEmailId))
                {
                    sbErrorReport.Append("Invalid Email id | ");
                    bStatus = false;
                }
            }
            // Mobile follows the same pattern: a value over 20 characters skips IsValidMobile, and
            // an empty mobile raises nothing.
            if (sMobileNo.Length > 0)
            {
                if (sMobileNo.Length > 20)
                {
                    sbErrorReport.Append("Mobile no. should not be more than " + 20 + " characters | ");
                    bStatus = false;
                }
                else if (!GenericMethods.IsValidMobile(sMobileNo))
                {
                    sbErrorReport.Append("Invalid Mobile Number | ");
                    bStatus = false;
                }
            }
            return bStatus;
        }

        #endregion Contact Details

        #region Products Allowed

        /// <summary>
        /// Validates one products-allowed row. Each of the three flags must be Y or N, in either
        /// case. A blank flag gets only the not-provided message, because the Y/N test needs a
        /// non-empty value, so each flag yields at most one message. objUser isn't read.
        /// </summary>
        private bool ValidateProductsAllowedDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool bStatus = true;

            string sClientId = drUploadDetails[CSVColUserId].ToString();
            string sGroupId = drUploadDetails[CSVColGroupId].ToString();
            // Unlike the id columns, these flags are found by fixed header text, so a file lacking
            // one of these headers makes the DataRow indexer throw.
            string sMFAllowed = drUploadDetails["MF Allowed"].ToString();
            string sIPOAllowed = drUploadDetails["IPO Allowed"].ToString();
            string sBondAllowed = drUploadDetails["Bond Allowed"].ToString();

            if (sClientId.Length == 0)
            {
                sbErrorReport.Append("User id is not provided | ");
                bStatus = false;
            }
            if (sGroupId.Length == 0)
            {
                sbErrorReport.Append("Group id is not provided | ");
                bStatus = false;
            }
            if (sMFAllowed.Length == 0)
            {
                sbErrorReport.Append("MF Allowed is not provided | ");
                bStatus = false;
            }
            if (sMFAllowed.Length > 0 && sMFAllowed.ToUpper() != "N" && sMFAllowed.ToUpper() != "Y")
            {
                sbErrorReport.Append("MF Allowed should be Y or N | ");
                bStatus = false;
            }
            if (sIPOAllowed.Length == 0)
            {
                sbErrorReport.Append("IPO Allowed is not provided | ");
                bStatus = false;
            }
            if (sIPOAllowed.Length > 0 && sIPOAllowed.ToUpper() != "N" && sIPOAllowed.ToUpper() != "Y")
            {
                sbErrorReport.Append("IPO Allowed should be Y or N | ");
                bStatus = false;
            }
            if (sBondAllowed.Length == 0)
            {
                sbErrorReport.Append("Bond Allowed is not provided | ");
                bStatus = false;
            }
            if (sBondAllowed.Length > 0 && sBondAllowed.ToUpper() != "N" && sBondAllowed.ToUpper() != "Y")
            {
                sbErrorReport.Append("Bond Allowed should be Y or N | ");
                bStatus = false;
            }
            // This cross-field rule runs after the per-flag checks. Bond "y" with IPO "n" is
            // refused, since both are upper-cased first. A blank or invalid IPO value doesn't
            // trigger it, because only an explicit N counts. MF has no dependency.
            if (sBondAllowed.ToUpper() == "Y" && sIPOAllowed.ToUpper() == "N")
            {
                sbErrorReport.Append("Bond is allowed only if IPO is allowed | ");
                bStatus = false;
            }
            return bStatus;
        }
        #endregion Products Allowed

        #region Second Level Auth

        /// <summary>
        /// Validates one second-level authentication row. The vendor code, "1" to "4", decides the
        /// token rule and the allowed login and transaction levels. An optional Status column is
        /// read only when the row's table has exactly 8 columns. For vendors 3 and 4 a blank status
        /// is written back into the row as "1", so this method changes its input as well as
        /// reporting on it.
        /// </summary>
        private bool ValidateSecondLevelAuthDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            sbErrorReport = new StringBuilder(string.Empty);
            bool bStatus = true;
            // Convert.ToString turns a DBNull cell into an empty string, so blank cells reach the
            // not-provided checks below.
            string userId = Convert.ToString(drUploadDetails[CSVColUserId]);
            string groupId = Convert.ToString(drUploadDetails[CSVColGroupId]);
            string vendor = Convert.ToString(drUploadDetails[CSVColVendor]);
            string token = Convert.ToString(drUploadDetails[CSVColToken]);
            string LoginLevel = Convert.ToString(drUploadDetails[CSVColLoginLevelStatus]);
            string TransLevel = Convert.ToString(drUploadDetails[CSVColTransLevelStatus]);
            string applicationAllowed = Convert.ToString(drUploadDetails[CSVColApplicationAllowed]);
            string status="";
            bool statusFlag= false;
            // The column count is the only signal that a Status column is present; a table with
            // any other count skips the Status reads and rules entirely.
            if (drUploadDetails.Table.Columns.Count == 8)
            {
                statusFlag = true;
                status = Convert.ToString(drUploadDetails["Status"]);
            }

            // UserId
            if (userId.Trim().Length == 0)
            {
                sbErrorReport.Append("User Id is not provided | ");
                bStatus = false;
            }

            //GroupId
            if (groupId.Trim().Length == 0)
            {
                sbErrorReport.Append("Group Id is not provided | ");
                bStatus = false;
            }

            // Vendor
            if (vendor.Trim().Length == 0)
            {
                sbErrorReport.Append("Vendor is not provided | ");
                bStatus = false;
            }
            else if (vendor != "2" && vendor != "1" && vendor != "3" && vendor!="4")
            {
                // Vendor must be exactly one of the strings "1" to "4", without trimming, so " 2"
                // ends up here.
                sbErrorReport.Append("Invalid Vendor | ");
                bStatus = false;
            }
            else if (vendor == "2" || vendor == "1")
            {
                // Vendors 1 and 2 need a token, vendor 4 must have none, and vendor 3 has no token
                // rule. A missing or invalid vendor stops this chain, so its token isn't checked.
                if (token.Trim().Length == 0)
                {
                    sbErrorReport.Append("Token is not provided for the Vendor | ");
                    bStatus = false;
                }
            }
            else if (vendor == "4")
            {
                if (token.Trim().Length != 0)
                {
                    sbErrorReport.Append("Token should be blank for the Vendor 4 | ");
                    bStatus = false;
                }
            }

            // Login and Transaction level

            if (vendor == "4")
            {
                // Vendor 4 allows only level "0" for both login and transaction.
                if (LoginLevel!="0")
                {
                    sbErrorReport.Append("Login Level should be 0 for the vendor | ");
                    bStatus = false;
                }
                if (TransLevel!="0")
                {
                    sbErrorReport.Append("Transaction Level should be 0 for the vendor | ");
                    bStatus = false;
                }
            }
            else
            {
                // Every other vendor value, including a missing or invalid one, ends up here and
                // allows "0" or "1".
                if (LoginLevel != "1" && LoginLevel!="0")
                {
                    sbErrorReport.Append("Login Level should be 0 or 1 | ");
                    bStatus = false;
                }
                if (TransLevel != "1" && TransLevel!="0")
                {
                    sbErrorReport.Append("Transaction Level should be 0 or 1 | ");
                    bStatus = false;
                }
            }


            // Application Allowed
            if (applicationAllowed.Trim().Length == 0)
            {
                sbErrorReport.Append("Application Allowed is not provided | ");
                bStatus = false;
            }
            else if (!GenericMethods.IsNumeric(applicationAllowed))
            {
                sbErrorReport.Append("Application Allowed should be numeric | ");
                bStatus = false;
            }
            else
            {
                // Reached only after IsNumeric accepts the value; 15 passes and 16 is refused.
                if (Convert.ToInt32(applicationAllowed) > 15)
                {
                    sbErrorReport.Append("Application allowed can not be greater than 15 | ");
                    bStatus = false;
                }
            }
            // Status
            if (statusFlag)
            {
                // A blank or whitespace-only status is accepted, since values are compared after
                // trimming.
                if (status.Trim() != "1" && status.Trim() != "2" && status.Trim() != "3" && status.Trim() != "")
                {
                    sbErrorReport.Append("Valid values as 1 for Activate, 2 for deactivate and 3 for unlock | ");
                    bStatus = false;
                }
                // Status is compared trimmed, as above, so " 1" is refused for vendors 1 and 2 too.
                if ((status.Trim() == "1" || status.Trim() == "2" || status.Trim() == "3") && (vendor == "1" || vendor == "2"))
                {
                    sbErrorReport.Append("Status field should be blank for 3rd Party Vendors | ");
                    bStatus = false;
                }
                if (status.Trim() == "" && (vendor == "3" || vendor=="4"))
                {
                    // The default is written into the row even when other checks on this row have
                    // failed, so a later reader of the row sees "1" instead of blank for vendors 3
                    // and 4. Vendors 1 and 2 keep their blank status.
                    drUploadDetails["Status"] = "1";
                }
                
            }
            return bStatus;
        }
        #endregion
    }
}
