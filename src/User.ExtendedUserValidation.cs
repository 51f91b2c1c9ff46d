/*
 * Checks one uploaded user row field by field and records every failure rather than stopping at
 * the first. Each failed check appends a message ending in " | " to the shared sbErrorReport
 * builder and clears the result flag. Fields are read from the DataRow through the CSVCol
 * column-name members, with State and Pincode read by literal name. The upload category string
 * decides which columns are read and which rules apply: extended and arbitration categories get
 * products-allowed and mutual-fund rules, and other categories get broker-code rules. Arbitration
 * rows are also passed to ValidateDPDetails and ValidateBankDetails. When anything fails, a row
 * holding the input's first two values and the joined messages is added to dtUploadResult and the
 * method returns false.
 */
#region Namespaces
using System;
using System.Security.Cryptography;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;
using LORVETRO.ConstantsBL;
using System.Linq;
using System.Web.SessionState;
using Newtonsoft.Json;
#endregion

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {


        /// <summary>
        /// Validates one upload row against the rules for category strSubUploadCatId. The category
        /// is compared as a string with the UserCategories values converted to strings, so an id
        /// with spaces or leading zeros matches no named category and falls to the general rules.
        /// objUser supplies the uploader's MappedBranches and the AllowedSpecialPANs that skip PAN
        /// format checks. dcPGProducts is passed unchanged to ValidateBankDetails for arbitration
        /// rows. Returns true only when every check passed; otherwise a result row is written
        /// before returning false.
        /// </summary>
        private bool ValidateUserDetailsExtendedUser(AdminUser objUser, DataRow drUploadDetails, string strSubUploadCatId, Dictionary<int, string> dcPGProducts)
        {

            // Starts true, and the field checks only ever set it to false, so a later passing
            // check cannot undo an earlier failure. The arbitration calls near the end are the one
            // place it is overwritten with a fresh value, which is why blnFinalValidation is kept
            // there.
            bool blnValidation = true;
            // Replaced on every call, so the report holds only this row's messages. It is a class
            // field, not a local, and its text is copied into the ErrorMessage column when the row
            // fails.
            sbErrorReport = new StringBuilder(string.Empty);
            // Convert.ToString turns a DBNull or null cell into an empty string, so the Length
            // checks below treat a blank cell as not provided instead of throwing. A column
            // missing from the table, by contrast, makes the DataRow indexer throw.
            string strClientId = Convert.ToString(drUploadDetails[CSVColClientId]);
            string strGroupId = Convert.ToString(drUploadDetails[CSVColGroupId]);
            // Same value as strSubUploadCatId under a second name. The column reads near the top
            // test strSubUploadCatId and the rule checks below test strUploadCategoryId, so a
            // change to one must be matched in the other.
            string strUploadCategoryId = strSubUploadCatId;

            //Products Allowed
            string strProductsAllowed = string.Empty;
            //Personal Info
            string strFName = Convert.ToString(drUploadDetails[CSVColFirstName]);
            string strLName = Convert.ToString(drUploadDetails[CSVColLastName]);
            string strDOB = Convert.ToString(drUploadDetails[CSVColDateOfBirth]);
            string strGender = Convert.ToString(drUploadDetails[CSVColGender]);
            string strPAN = Convert.ToString(drUploadDetails[CSVColPANCardNo]);
            //Contact Info
            string strAdd1 = Convert.ToString(drUploadDetails[CSVColAddress1]);
            string strAdd2 = Convert.ToString(drUploadDetails[CSVColAddress2]);
            string strAdd3 = Convert.ToString(drUploadDetails[CSVColAddress3]);
            string strCity = Convert.ToString(drUploadDetails[CSVColCity]);
            // State and Pincode are looked up by these literal column names rather than through
            // CSVCol members, so the upload table must contain columns with exactly these names.
            string strState = Convert.ToString(drUploadDetails["State"]);
            string strPinCode = Convert.ToString(drUploadDetails["Pincode"]);
            string strPhone = Convert.ToString(drUploadDetails[CSVColPhone]);
            string strMobile = Convert.ToString(drUploadDetails[CSVColMobile]);
            string strFax = Convert.ToString(drUploadDetails[CSVColFax]);
            string strEmail = Convert.ToString(drUploadDetails[CSVColEmail]);
            string strCommunicationMode = Convert.ToString(drUploadDetails[CSVColCommunicationMode]);

            string strRole = string.Empty;
            // Extended and arbitration rows never read the role column and get the fixed role
            // RETAILS. For those categories the role column need not exist, and the role length
            // check further down is skipped.
            if (strSubUploadCatId != ((int)UserCategories.eBuzzEXTUser).ToString() && strSubUploadCatId != ((int)UserCategories.eBuzzARBUSER).ToString())
            {
                strRole = Convert.ToString(drUploadDetails[CSVColRoleName]);
            }
            else
            {
                strRole = "RETAILS";
            }

            //Dealing Info
            string strBrokerCode = string.Empty;
            // These fields default to empty so that any not read for the row's category pass the
            // later optional-length checks unchanged. For example, an extended row leaves
            // strBrokerCode empty, so it passes the "cannot have Broker Code" rule.
            string strSubBrokerCode = string.Empty;
            string strOccupation = string.Empty;
            string strTaxStatus = string.Empty;
            string strKYCCompleted = string.Empty;
            string strForm60Submitted = string.Empty;
            string strMF2ndAppFirstName = string.Empty;
            string strMF2ndAppLastName = string.Empty;
            string strMF2ndAppPANNo = string.Empty;
            string strMF2ndApplForm60Status = string.Empty;
            string strMF3rdAppFirstName = string.Empty;
            string strMF3rdAppLastName = string.Empty;
            string strMF3rdAppPANNo = string.Empty;
            string strMF3rdApplForm60Status = string.Empty;
            string strMFGuardianFirstName = string.Empty;
            string strMFGuardianLastName = string.Empty;
            string strMFGuardianPANNo = string.Empty;
            string strMFGuardianDOB = string.Empty;
            string strMFGuardianForm60Status = string.Empty;
            string strMFGuardianAddress = string.Empty;
            string strMFNomineeFirstName = string.Empty;
            string strMFNomineeLastName = string.Empty;
            string strMFNomineeDOB = string.Empty;
            string strMFNomineeRelation = string.Empty;
            string strMFNomineeAddress = string.Empty;
            string strMFKarvyPaymentMode = string.Empty;
            string strMFKarvyPaymentCode = string.Empty;
            string strMFPayoutPaymentMode = string.Empty;
            string strClientType = string.Empty;
            string strFatherHusbandName = string.Empty;
            string strMFHoldingMode = string.Empty;
            string strProductType = string.Empty;

            // Extended and arbitration rows read the product, personal-finance and mutual-fund
            // columns, so an upload table for those categories must contain every one of these
            // columns. Their broker-code columns are never read.
            if (strSubUploadCatId != string.Empty &&
                (strSubUploadCatId == ((int)UserCategories.eBuzzEXTUser).ToString() ||
                strSubUploadCatId == ((int)UserCategories.eBuzzARBUSER).ToString()))
            {
                strProductsAllowed = Convert.ToString(drUploadDetails[CSVColProductsAllowed]);
                strFatherHusbandName = Convert.ToString(drUploadDetails[CSVColFatherHusbandName]);
                strOccupation = Convert.ToString(drUploadDetails[CSVColOccupation]);
                strTaxStatus = Convert.ToString(drUploadDetails[CSVColTaxStatus]);
                strKYCCompleted = Convert.ToString(drUploadDetails[CSVColKYCCompleted]);
                strForm60Submitted = Convert.ToString(drUploadDetails[CSVColForm60Submitted]);
                strMF2ndAppFirstName = Convert.ToString(drUploadDetails[CSVColMF2ndAppFirstName]);
                strMF2ndAppLastName = Convert.ToString(drUploadDetails[CSVColMF2ndAppLastName]);
                strMF2ndAppPANNo = Convert.ToString(drUploadDetails[CSVColMF2ndAppPANNo]);
                strMF2ndApplForm60Status = Convert.ToString(drUploadDetails[CSVColMF2ndApplForm60Status]);
                strMF3rdAppFirstName = Convert.ToString(drUploadDetails[CSVColMF3rdAppFirstName]);
                strMF3rdAppLastName = Convert.ToString(drUploadDetails[CSVColMF3rdAppLastName]);
                strMF3rdAppPANNo = Convert.ToString(drUploadDetails[CSVColMF3rdAppPANNo]);
                strMF3rdApplForm60Status = Convert.ToString(drUploadDetails[CSVColMF3rdApplForm60Status]);
                strMFGuardianFirstName = Convert.ToString(drUploadDetails[CSVColMFGuardianFirstName]);
                strMFGuardianLastName = Convert.ToString(drUploadDetails[CSVColMFGuardianLastName]);
                strMFGuardianPANNo = Convert.ToString(drUploadDetails[CSVColMFGuardianPANNo]);
                strMFGuardianDOB = Convert.ToString(drUploadDetails[CSVColMFGuardianDOB]);
                strMFGuardianForm60Status = Convert.ToString(drUploadDetails[CSVColMFGuardianForm60Status]);
                strMFGuardianAddress = Convert.ToString(drUploadDetails[CSVColMFGuardianAddress]);
                strMFNomineeFirstName = Convert.ToString(drUploadDetails[CSVColMFNomineeFirstName]);
                strMFNomineeLastName = Convert.ToString(drUploadDetails[CSVColMFNomineeLastName]);
                strMFNomineeDOB = Convert.ToString(drUploadDetails[CSVColMFNomineeDOB]);
                strMFNomineeRelation = Convert.ToString(drUploadDetails[CSVColMFNomineeRelation]);
                strMFNomineeAddress = Convert.ToString(drUploadDetails[CSVColMFNomineeAddress]);
                strMFKarvyPaymentMode = Convert.ToString(drUploadDetails[CSVColMFKarvyPaymentMode]);
                strMFKarvyPaymentCode = Convert.ToString(drUploadDetails[CSVColMFKarvyPaymentCode]);
                // The value reported as the other RTA's payment mode comes from the
                // CSVColMFCAMSPaymentMode column.
                strMFPayoutPaymentMode = Convert.ToString(drUploadDetails[CSVColMFCAMSPaymentMode]);
                strClientType = Convert.ToString(drUploadDetails[CSVColClientType]);
                strMFHoldingMode = Convert.ToString(drUploadDetails[CSVColMFHoldingMode]);
                strProductType = Convert.ToString(drUploadDetails[CSVColProductType]);

            }
            else
            {
                // Every other category reads only the two broker-code columns. Later checks reject
                // a non-empty broker or sub-broker code unless the category is SubBroker.
                strBrokerCode = Convert.ToString(drUploadDetails[CSVColBrokerCode]);
                strSubBrokerCode = Convert.ToString(drUploadDetails[CSVColSubBrokerCode]);

            }

            //skip User Id check for auto-generated client ids
            bool blnValidateUserId = true;
            // When bStartsfromService is true, blnValidateUserId keeps its initial true, so such
            // rows always need a User Id. Otherwise the User Id check is skipped only when client
            // id auto-generation is not OFF and the row is an extended or arbitration user.
            if (bStartsfromService != true)
            {

                // The comparison with OFF is exact and case-sensitive. Any other value, such as
                // off or an empty string, takes the else branch, and extended and arbitration rows
                // then skip the User Id check.
                if (GenericBL.AdminConfigManager.CLIENTID_AUTOGENERATION_FLAG == "OFF")
                    blnValidateUserId = true;
                else
                {
                    if (strSubUploadCatId == ((int)UserCategories.eBuzzEXTUser).ToString() || strSubUploadCatId == ((int)UserCategories.eBuzzARBUSER).ToString())
                        blnValidateUserId = false;
                    else
                        blnValidateUserId = true;
                }
            }

            if (blnValidateUserId)
            {
                // The three User Id rules are chained, so only the first failure is reported. For
                // example, a 12-character id gets only the length message, even if it also holds
                // non-alphanumeric characters.
                if (strClientId.Length == 0)
                {
                    sbErrorReport.Append("User Id is not provided | ");
                    blnValidation = false;
                }
                else if (strClientId.Length > 10)
                {
                    sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                    blnValidation = false;
                }
                else if (!GenericMethods.IsAlphaAndNumeric(strClientId))
                {
                    sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                    blnValidation = false;
                }
            }
            // An empty Group Id is accepted only for Channel and OperationsTeam rows. Every other
            // category must supply one, and those two categories are refused any non-empty value
            // further down, so Group Id is required for all categories but those two and forbidden
            // for them.
            if (strGroupId.Length == 0)
            {
                if (strUploadCategoryId != System.Convert.ToString((int)UserCategories.Channel)
                    && strUploadCategoryId != System.Convert.ToString((int)UserCategories.OperationsTeam))
                {
                    sbErrorReport.Append("Group Id is not provided | ");
                    blnValidation = false;
                }
            }
            else if (strGroupId.Length > 10)
            {
                sbErrorReport.Append("Group Id cannot be of more than " + 10 + " characters | ");
                blnValidation = false;
            }
            else
            {
                // In this branch Group Id has 1 to 10 characters. The alphanumeric check and the
                // category check below are separate ifs, so one Channel row can receive both
                // messages.
                if (!GenericMethods.IsAlphaAndNumeric(strGroupId))
                {
                    sbErrorReport.Append("Group Id should contain only alphanumeric characters | ");
                    blnValidation = false;
                }
                if ((strUploadCategoryId == System.Convert.ToString((int)UserCategories.Channel)
                    || strUploadCategoryId == System.Convert.ToString((int)UserCategories.OperationsTeam))
                    && strGroupId.Length > 0)
                {
                    sbErrorReport.Append("This category users cannot have group id | ");
                    blnValidation = false;
                }
                // For Ext, arbitration, branch and sub-broker users, the group must be one of the
                // uploader's mapped branches. The check runs when a User Id is present or left to
                // auto-generation, and MappedBranches is not null. When MappedBranches is null,
                // any Group Id is accepted.
                if (strClientId.Length > 0 || !blnValidateUserId)
                {
                    if (strUploadCategoryId == (Convert.ToString((int)UserCategories.eBuzzEXTUser)) ||
                        strUploadCategoryId == (Convert.ToString((int)UserCategories.eBuzzARBUSER))
                        || strUploadCategoryId == (Convert.ToString((int)UserCategories.BranchUser))
                        || strUploadCategoryId == (Convert.ToString((int)UserCategories.SubBroker)))
                    {
                        if (objUser.MappedBranches != null)
                        {
                            // MappedBranches is searched by key using the Group Id text exactly as
                            // read, with no trimming or case change here. The value must therefore
                            // equal a mapped branch key under the dictionary's own key comparison.
                            if (strGroupId.Length != 0 && !objUser.MappedBranches.ContainsKey(strGroupId))
                            {
                                sbErrorReport.Append("Invalid Group Id | ");
                                blnValidation = false;
                            }
                        }
                    }
                }
            }

            if (strUploadCategoryId != ((int)UserCategories.eBuzzEXTUser).ToString() && strUploadCategoryId != ((int)UserCategories.eBuzzARBUSER).ToString())
            {
                // Only an upper limit of 50 is enforced for the role, so an empty role column
                // passes for these categories.
                if (strRole.Length > 50)
                {
                    sbErrorReport.Append("Role cannot be of more than " + 50 + " characters | ");
                    blnValidation = false;
                }
            }


            // Stays 0 for categories other than extended and arbitration, and also when Products
            // Allowed fails to parse. The value is used later to exempt FD rows from the Date Of
            // Birth requirement and to decide, through GetProductsAllowed, which product rules
            // apply.
            int iProductsAllowed = 0;
            if (strUploadCategoryId == ((int)UserCategories.eBuzzEXTUser).ToString() || strUploadCategoryId == ((int)UserCategories.eBuzzARBUSER).ToString())
            {
                // The empty check does not stop the numeric check that follows, so an empty value
                // can collect a second message, depending on what IsNumeric returns for it.
                if (strProductsAllowed.Length == 0)
                {
                    sbErrorReport.Append("Products Allowed is not provided | ");
                    blnValidation = false;
                }

                // IsNumeric only guards the Int32 conversion. A numeric value still has to be one
                // of the six ProductsAllowed codes listed in the switch.
                if (!GenericMethods.IsNumeric(strProductsAllowed))
                {
                    sbErrorReport.Append("Products Allowed should be numeric | ");
                    blnValidation = false;
                }
                else
                {
                    // A number too large for Int32 makes the conversion throw, and the row is
                    // reported with the same message as any other value not accepted.
                    try
                    {

                        iProductsAllowed = Convert.ToInt32(strProductsAllowed);

                        // Only the six listed ProductsAllowed values fall through to break. Any
                        // other integer, such as a negative number that IsNumeric accepted,
                        // reaches default and is reported as invalid.
                        switch (iProductsAllowed)
                        {
                            case (int)ConstantsBL.ProductsAllowed.ALL:
                            case (int)ConstantsBL.ProductsAllowed.EQ:
                            case (int)ConstantsBL.ProductsAllowed.MF:
                            case (int)ConstantsBL.ProductsAllowed.GI:
                            case (int)ConstantsBL.ProductsAllowed.FD:
                            case (int)ConstantsBL.ProductsAllowed.PF:
                                break;
                            default:
                                sbErrorReport.Append("Products Allowed is Invalid | ");
                                blnValidation = false;
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        sbErrorReport.Append("Products Allowed is Invalid | ");
                        blnValidation = false;
                    }
                }
            }
            //Personal Info
            if (strFName.Length == 0)
            {
                // First Name is mandatory, and its four rules are chained, so only the first
                // failure is reported. ContainPipeOrComma is called with "Y", and the message is
                // added when that call returns false.
                sbErrorReport.Append("First Name is not provided | ");
                blnValidation = false;
            }
            else if (strFName.Length > 40)
            {
                sbErrorReport.Append("First Name cannot be of more than " + 40 + " characters | ");
                blnValidation = false;
            }
            else if (!GenericBL.GenericMethods.IsName(strFName))
            {
                sbErrorReport.Append("First Name contains special character | ");
                blnValidation = false;
            }
            else if (!GenericBL.GenericMethods.ContainPipeOrComma(strFName, "Y"))
            {
                sbErrorReport.Append("First Name should not contain pipe or comma | ");
                blnValidation = false;
            }
            // Last Name is optional. When present it follows the same chain as First Name: at most
            // 40 characters, the IsName check, then the pipe-or-comma check.
            if (strLName.Length > 0)
            {
                if (strLName.Length > 40)
                {
                    sbErrorReport.Append("Last Name cannot be of more than " + 40 + " characters | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.IsName(strLName))
                {
                    sbErrorReport.Append("Last Name contains special character | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.ContainPipeOrComma(strLName, "Y"))
                {
                    sbErrorReport.Append("Last Name should not contain pipe or comma | ");
                    blnValidation = false;
                }
            }
            // The two names are joined with no space, so the 40-character limit applies to their
            // combined length. For example, a 25-character first name and a 20-character last name
            // each pass their own check, but the 45-character total gets the FULL Name message.
            string strFullName = strFName + strLName;
            // This is empty only when both names are blank. A blank first name has already been
            // reported, so in that case no FULL Name message is added.
            if (!string.IsNullOrEmpty(strFullName))
            {
                if (strFullName.Length > 40)
                {
                    sbErrorReport.Append("FULL Name cannot be of more than " + 40 + " characters | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.IsName(strFullName))
                {
                    sbErrorReport.Append("FULL Name contains special character | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.ContainPipeOrComma(strFullName, "Y"))
                {
                    sbErrorReport.Append("FULL Name should not contain pipe or comma | ");
                    blnValidation = false;
                }
            }
            // Records whether the investor's Date Of Birth passed its checks. It gates the
            // minor-investor guardian rules in the mutual-fund block. It stays true when the date
            // is blank on an FD row.
            bool blnIsValidDate = true;
            // Date Of Birth is required unless the parsed Products Allowed is FD. iProductsAllowed
            // is set only for extended and arbitration rows, so other rows compare the default 0
            // with the FD value.
            if (strDOB.Length == 0 && iProductsAllowed != (int)ConstantsBL.ProductsAllowed.FD)
            {
                sbErrorReport.Append("Date Of Birth is not provided | ");
                blnIsValidDate = false;
                blnValidation = false;
            }
            else if (strDOB.Length > 20)
            {
                // A value longer than 20 characters is rejected before any parsing and gets the
                // same format message as a date that cannot be parsed.
                sbErrorReport.Append("Date Of Birth is not in DD/MM/YYYY format | ");
                blnIsValidDate = false;
                blnValidation = false;
            }
            else if (strDOB.Length > 0)
            {
                // IsDate and IsLessThanCurrentDate run only on a non-empty value of at most 20
                // characters. The second message reports a date equal to or after today.
                if (!GenericBL.GenericMethods.IsDate(strDOB))
                {
                    sbErrorReport.Append("Date Of Birth is not in DD/MM/YYYY format | ");
                    blnIsValidDate = false;
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.IsLessThanCurrentDate(strDOB))
                {
                    sbErrorReport.Append("Date Of Birth cannot be greater than or equal to current date | ");
                    blnIsValidDate = false;
                    blnValidation = false;
                }
            }
            // blnGenderNotProvided is set to true only when Gender is missing. Its
            // purpose is to stop the "Gender is not provided" message being added a second time in
            // the MF block.
            bool blnGenderNotProvided = false;
            // Gender accepts exactly M, F or NA, with case-sensitive comparison, so m or Na is
            // rejected. Values longer than two characters are rejected without the equality test.
            // Both rejection paths give the same M-or-F message.
            if (strGender.Length == 0)
            {
                sbErrorReport.Append("Gender is not provided | ");
                blnValidation = false;
                blnGenderNotProvided = true;
            }
            else if (strGender.Length > 2)
            {
                sbErrorReport.Append("Gender should be M or F | ");
                blnValidation = false;
            }
            else if (strGender.Length > 0)
            {
                if (!strGender.Equals("M") && !strGender.Equals("F") && !strGender.Equals("NA"))
                {
                    sbErrorReport.Append("Gender should be M or F | ");
                    blnValidation = false;
                }
            }
            // PAN is mandatory and limited to 10 characters. A value in objUser.AllowedSpecialPANs
            // passes both format checks, but not the length check. For example, an 11-character
            // listed value is still reported as too long.
            if (strPAN.Length == 0)
            {
                sbErrorReport.Append("PAN is not provided | ");
                blnValidation = false;
            }
            else if (strPAN.Length > 0)
            {
                if (strPAN.Length > 10)
                {
                    sbErrorReport.Append("PAN cannot be of more than " + 10 + " characters | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.IsValidPANFormat(strPAN))
                {
                    // A PAN that fails IsValidPANFormat is reported only if it is not in the
                    // uploader's AllowedSpecialPANs. The second check, IsValidPAN, applies the
                    // same exemption. Co-applicant, guardian and other applicant PANs below follow
                    // this same pattern.
                    if (!objUser.AllowedSpecialPANs.Contains(strPAN))
                    {
                        sbErrorReport.Append("PAN should be of valid Format | ");
                        blnValidation = false;
                    }
                }
                else if (!GenericBL.GenericMethods.IsValidPAN(strPAN))
                {
                    if (!objUser.AllowedSpecialPANs.Contains(strPAN))
                    {
                        sbErrorReport.Append("PAN should be alphanumeric and should contains 10 characters | ");
                        blnValidation = false;
                    }
                }
            }
            //Contact Info
            if (strAdd1.Length == 0)
            {
                // Address1 and Address2 are mandatory with a 40-character limit. Address3 is
                // optional and only length-checked.
                sbErrorReport.Append("Address1 not provided | ");
                blnValidation = false;
            }
            else if (strAdd1.Length > 40)
            {
                sbErrorReport.Append("Address1 cannot be of more than " + 40 + " characters | ");
                blnValidation = false;
            }
            if (strAdd2.Length == 0)
            {
                sbErrorReport.Append("Address2 not provided | ");
                blnValidation = false;
            }
            else if (strAdd2.Length > 40)
            {
                sbErrorReport.Append("Address2 cannot be of more than " + 40 + " characters | ");
                blnValidation = false;
            }
            if (strAdd3.Length > 40)
            {
                sbErrorReport.Append("Address3 cannot be of more than " + 40 + " characters | ");
                blnValidation = false;
            }
            // City and State follow the same rule: required, with at most 40 characters. No check
            // on their content is made here.
            if (strCity.Length == 0)
            {
                sbErrorReport.Append("City not provided | ");
                blnValidation = false;
            }
            else if (strCity.Length > 40)
            {
                sbErrorReport.Append("City cannot be of more than " + 40 + " characters | ");
                blnValidation = false;
            }
            if (strState.Length == 0)
            {
                sbErrorReport.Append("State not provided | ");
                blnValidation = false;
            }
            else if (strState.Length > 40)
            {
                sbErrorReport.Append("State cannot be of more than " + 40 + " characters | ");
                blnValidation = false;
            }
            // PIN Code must be non-empty, at most 6 characters and accepted by IsNumeric. No
            // minimum length is checked here, so a two-digit value is held only to IsNumeric.
            if (strPinCode.Length == 0)
            {
                sbErrorReport.Append("PIN Code not provided | ");
                blnValidation = false;
            }
            else if (strPinCode.Length > 6)
            {
                sbErrorReport.Append("PIN Code cannot be of more than " + 6 + " characters | ");
                blnValidation = false;
            }
            else if (!GenericBL.GenericMethods.IsNumeric(strPinCode))
            {
                sbErrorReport.Append("PIN Code should be numeric | ");
                blnValidation = false;
            }

            //Email Validation
            if (strEmail.Length == 0)
            {
                // EmailId is mandatory. The three rules are chained, so a value over 50 characters
                // never reaches IsValidEmail.
                sbErrorReport.Append("EmailId is not provided | ");
                blnValidation = false;
            }
            else if (strEmail.Length > 50)
            {
                sbErrorReport.Append("EmailId should not be more than " + 50 + " characters | ");
                blnValidation = false;
            }
            else if (!GenericBL.GenericMethods.IsValidEmail(strEmail))
            {
                sbErrorReport.Append("EmailId is not in proper format | ");
                blnValidation = false;
            }
            // Phone and Fax are optional. When given, each must be at most 20 characters and pass
            // IsNumeric.
            if (strPhone.Length > 0)
            {
                if (strPhone.Length > 20)
                {
                    sbErrorReport.Append("Phone No should not be more than " + 20 + " characters | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.IsNumeric(strPhone))
                {
                    sbErrorReport.Append("Phone No should be numeric | ");
                    blnValidation = false;
                }
            }
            // Mobile is optional, but when given it must be exactly 10 characters and pass
            // IsValidMobileNo. Values longer than 10 get only the length message.
            if (strMobile.Length > 0)
            {
                if (strMobile.Length > 10)
                {
                    sbErrorReport.Append("Mobile No should not be more than " + 10 + " characters | ");
                    blnValidation = false;
                }
                else
                {
                    if (!GenericBL.GenericMethods.IsValidMobileNo(strMobile))
                    {
                        sbErrorReport.Append("Mobile No is not in proper format | ");
                        blnValidation = false;
                    }
                    // This check is a separate if, not part of the chain, so a short value such as
                    // a 5-digit number can get both the format message and this minimum-length
                    // message.
                    if (strMobile.Length < 10)
                    {
                        sbErrorReport.Append("Mobile No should contains atleast " + 10 + " characters | ");
                        blnValidation = false;
                    }
                }
            }
            if (strFax.Length > 0)
            {
                if (strFax.Length > 20)
                {
                    sbErrorReport.Append("Fax No should not be more than " + 20 + " characters | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.IsNumeric(strFax))
                {
                    sbErrorReport.Append("Fax No should be numeric | ");
                    blnValidation = false;
                }
            }

            // Stays 0 unless the mode is a single character accepted by IsNumeric. A blank, long
            // or non-numeric mode skips the SMS-needs-mobile rule entirely.
            int iCommunicationMode = 0;
            if (strCommunicationMode.Length == 0)
            {
                sbErrorReport.Append("Communication Mode is not provided | ");
                blnValidation = false;
            }
            else if (strCommunicationMode.Length > 1)
            {
                sbErrorReport.Append("Communication Mode should not be more than " + 1 + " characters | ");
                blnValidation = false;
            }
            else if (!GenericBL.GenericMethods.IsNumeric(strCommunicationMode))
            {
                sbErrorReport.Append("Communication Mode should be numeric | ");
                blnValidation = false;
            }
            else
            {
                // The value here is one character accepted by IsNumeric, and only 1 to 7 is valid.
                // For example, 0, 8 or 9 gets the Invalid message. GetCommunicationMode is still
                // called with that out-of-range value.
                iCommunicationMode = Convert.ToInt32(strCommunicationMode);
                if (iCommunicationMode < 1 || iCommunicationMode > 7)
                {
                    sbErrorReport.Append("Communication Mode is Invalid | ");
                    blnValidation = false;
                }
                bool blnPost = false;
                bool blnEmail = false;
                bool blnSMS = false;
                // GetCommunicationMode sets the three channel flags from the mode number. Only the
                // SMS flag is used here.
                GenericMethods.GetCommunicationMode(iCommunicationMode, ref blnPost, ref blnEmail, ref blnSMS);
                // Only the presence of a mobile number is tested. A mobile that failed the format
                // or length rules above still satisfies this condition.
                if (blnSMS && strMobile.Length == 0)
                {
                    sbErrorReport.Append("Mobile is not provided | ");
                    blnValidation = false;
                }
            }
            //Dealing Info
            if (strFatherHusbandName.Length > 0)
            {
                // The father or husband name is read only for extended and arbitration rows, so
                // for every other category it is empty and this block is skipped.
                if (strFatherHusbandName.Length > 50)
                {
                    sbErrorReport.Append("Father-Husband Name should not be more than " + 50 + " characters | ");
                    blnValidation = false;
                }
                else if (!GenericBL.GenericMethods.IsName(strFatherHusbandName))
                {
                    sbErrorReport.Append("Father-Husband Name contains special character | ");
                    blnValidation = false;
                }
            }
            // A broker code is allowed only for SubBroker rows, where it is optional and at most
            // 20 characters. Any other category with a non-empty broker code is rejected. Extended
            // and arbitration rows never read that column, so they always pass.
            if (strUploadCategoryId == ((int)UserCategories.SubBroker).ToString())
            {
                if (strBrokerCode.Length > 0)
                {
                    if (strBrokerCode.Length > 20)
                    {
                        sbErrorReport.Append("Sub-Broker Code cannot be of more than " + 20 + " characters | ");
                        blnValidation = false;
                    }
                }
            }
            else
            {
                if (strBrokerCode.Length > 0)
                {
                    sbErrorReport.Append("This category users cannot have Broker Code | ");
                    blnValidation = false;
                }
            }
            // The sub-broker code for MF follows the same category rule as the broker code, with a
            // limit of 15 characters.
            if (strUploadCategoryId == ((int)UserCategories.SubBroker).ToString())
            {
                if (strSubBrokerCode.Length > 0)
                {
                    if (strSubBrokerCode.Length > 15)
                    {
                        sbErrorReport.Append("Sub-Broker Code for MF cannot be of more than " + 15 + " characters | ");
                        blnValidation = false;
                    }
                }
            }
            else
            {
                if (strSubBrokerCode.Length > 0)
                {
                    sbErrorReport.Append("This category users cannot have Sub-Broker Code for MF | ");
                    blnValidation = false;
                }
            }
            // These length and value checks apply to every extended and arbitration row, whatever
            // products are allowed. Whether a field is required is decided later, only for rows
            // whose Products Allowed includes mutual funds or GI.
            if (strUploadCategoryId == ((int)UserCategories.eBuzzEXTUser).ToString()
                || strUploadCategoryId == ((int)UserCategories.eBuzzARBUSER).ToString())
            {
                if (strOccupation.Length > 10)
                {
                    sbErrorReport.Append("Occupation should not be more than " + 10 + " characters | ");
                    blnValidation = false;
                }
                if (strTaxStatus.Length > 10)
                {
                    sbErrorReport.Append("Tax Status should not be more than " + 10 + " characters | ");
                    blnValidation = false;
                }
                // KYC Completed may be blank, 0 or 1. Longer values get only the length message,
                // because the value test is in the else branch.
                if (strKYCCompleted.Length > 1)
                {
                    sbErrorReport.Append("KYC Completed for cannot be of more than " + 1 + " characters | ");
                    blnValidation = false;
                }
                else if (strKYCCompleted.Length > 0 && !strKYCCompleted.Equals("0") && !strKYCCompleted.Equals("1"))
                {
                    sbErrorReport.Append("KYC Completed should be 0 or 1 | ");
                    blnValidation = false;
                }
                if (strForm60Submitted.Length > 1)
                {
                    sbErrorReport.Append("Form60 Submitted for cannot be of more than " + 1 + " characters | ");
                    blnValidation = false;
                }
                else if (strForm60Submitted.Length > 0 && !strForm60Submitted.Equals("0") && !strForm60Submitted.Equals("1"))
                {
                    sbErrorReport.Append("Form60 Submitted should be 0 or 1 | ");
                    blnValidation = false;
                }
                // MF Holding Mode may be blank here. When given, it must be exactly SI, JO or AS.
                // It becomes mandatory in the mutual-fund block, where SI and JO/AS also decide
                // which co-applicant fields are required or forbidden.
                if (strMFHoldingMode.Length > 0)
                {
                    if (strMFHoldingMode.Length > 2)
                    {
                        sbErrorReport.Append("MF Holding Mode for cannot be of more than " + 2 + " characters | ");
                        blnValidation = false;
                    }
                    else if (strMFHoldingMode != "SI" &&
                        strMFHoldingMode != "JO" &&
                        strMFHoldingMode != "AS")
                    {
                        sbErrorReport.Append("MF Holding Mode is invalid | ");
                        blnValidation = false;
                    }
                }
                // Second applicant, third applicant, guardian and nominee names share one pattern.
                // Each is optional, limited to 25 characters and checked by IsName and then
                // ContainPipeOrComma, with only the first failing rule reported.
                if (strMF2ndAppFirstName.Length > 0)
                {
                    if (strMF2ndAppFirstName.Length > 25)
                    {
                        sbErrorReport.Append("2nd Applicant First Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMF2ndAppFirstName))
                    {
                        sbErrorReport.Append("2nd Applicant First Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMF2ndAppFirstName, "Y"))
                    {
                        sbErrorReport.Append("2nd Applicant First Name should not contain pipe or comma | ");
                        blnValidation = false;
                    }
                }
                if (strMF2ndAppLastName.Length > 0)
                {
                    if (strMF2ndAppLastName.Length > 25)
                    {
                        sbErrorReport.Append("2nd Applicant Last Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMF2ndAppLastName))
                    {
                        sbErrorReport.Append("2nd Applicant Last Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMF2ndAppLastName, "Y"))
                    {
                        sbErrorReport.Append("2nd Applicant Last Name should not contain pipe or comma | ");
                        blnValidation = false;
                    }
                }
                // Optional co-applicant PAN: at most 10 characters. The format checks are waived
                // for values in AllowedSpecialPANs, as for the main PAN.
                if (strMF2ndAppPANNo.Length > 0)
                {
                    if (strMF2ndAppPANNo.Length > 10)
                    {
                        sbErrorReport.Append("2nd Applicant PAN cannot be of more than " + 10 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsValidPANFormat(strMF2ndAppPANNo))
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strMF2ndAppPANNo))
                        {
                            sbErrorReport.Append("2nd Applicant PAN should be of valid Format | ");
                            blnValidation = false;
                        }
                    }
                    else if (!GenericBL.GenericMethods.IsValidPAN(strMF2ndAppPANNo))
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strMF2ndAppPANNo))
                        {
                            sbErrorReport.Append("2nd Applicant PAN should be alphanumeric and should contains 10 characters | ");
                            blnValidation = false;
                        }
                    }
                }
                // Each Form60 status, like KYC Completed, may be blank, 0 or 1.
                if (strMF2ndApplForm60Status.Length > 1)
                {
                    sbErrorReport.Append("2nd Applicant Form60 Submitted cannot be of more than " + 1 + " characters | ");
                    blnValidation = false;
                }
                else if (strMF2ndApplForm60Status.Length > 0
                    && !strMF2ndApplForm60Status.Equals("0") && !strMF2ndApplForm60Status.Equals("1"))
                {
                    sbErrorReport.Append("2nd Applicant Form60 Submitted should be 0 or 1 | ");
                    blnValidation = false;
                }
                if (strMF3rdAppFirstName.Length > 0)
                {
                    if (strMF3rdAppFirstName.Length > 25)
                    {
                        sbErrorReport.Append("3rd Applicant First Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMF3rdAppFirstName))
                    {
                        sbErrorReport.Append("3rd Applicant First Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMF3rdAppFirstName, "Y"))
                    {
                        sbErrorReport.Append("3rd Applicant First Name should not contain pipe or comma | ");
                        blnValidation = false;
                    }
                }
                if (strMF3rdAppLastName.Length > 0)
                {
                    if (strMF3rdAppLastName.Length > 25)
                    {
                        sbErrorReport.Append("3rd Applicant Last Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMF3rdAppLastName))
                    {
                        sbErrorReport.Append("3rd Applicant Last Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMF3rdAppLastName, "Y"))
                    {
                        sbErrorReport.Append("3rd Applicant Last Name should not contain pipe or comma | ");
                        blnValidation = false;
                    }
                }
                if (strMF3rdAppPANNo.Length > 0)
                {
                    if (strMF3rdAppPANNo.Length > 10)
                    {
                        sbErrorReport.Append("3rd Applicant PAN cannot be of more than " + 10 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsValidPANFormat(strMF3rdAppPANNo))
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strMF3rdAppPANNo))
                        {
                            sbErrorReport.Append("3rd Applicant PAN should be of valid Format | ");
                            blnValidation = false;
                        }
                    }
                    else if (!GenericBL.GenericMethods.IsValidPAN(strMF3rdAppPANNo))
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strMF3rdAppPANNo))
                        {
                            sbErrorReport.Append("3rd Applicant PAN should be alphanumeric and should contains 10 characters | ");
                            blnValidation = false;
                        }
                    }
                }
                if (strMF3rdApplForm60Status.Length > 1)
                {
                    sbErrorReport.Append("3rd Applicant Form60 Submitted cannot be of more than " + 1 + " characters | ");
                    blnValidation = false;
                }
                else if (strMF3rdApplForm60Status.Length > 0 && !strMF3rdApplForm60Status.Equals("0")
                    && !strMF3rdApplForm60Status.Equals("1"))
                {
                    sbErrorReport.Append("3rd Applicant Form60 Submitted should be 0 or 1 | ");
                    blnValidation = false;
                }
                if (strMFGuardianFirstName.Length > 0)
                {
                    if (strMFGuardianFirstName.Length > 25)
                    {
                        sbErrorReport.Append("MF Guardian First Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMFGuardianFirstName))
                    {
                        sbErrorReport.Append("MF Guardian First Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMFGuardianFirstName, "Y"))
                    {
                        sbErrorReport.Append("MF Guardian First Name should not contain pipe or comma | ");
                        blnValidation = false;
                    }
                }
                if (strMFGuardianLastName.Length > 0)
                {
                    if (strMFGuardianLastName.Length > 25)
                    {
                        sbErrorReport.Append("MF Guardian Last Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMFGuardianLastName))
                    {
                        sbErrorReport.Append("MF Guardian Last Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMFGuardianLastName, "Y"))
                    {
                        sbErrorReport.Append("MF Guardian Last Name should not contain pipe or comma | ");
                        blnValidation = false;
                    }
                }
                if (strMFGuardianPANNo.Length > 0)
                {
                    if (strMFGuardianPANNo.Length > 10)
                    {
                        sbErrorReport.Append("MF Guardian PAN cannot be of more than " + 10 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsValidPANFormat(strMFGuardianPANNo))
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strMFGuardianPANNo))
                        {
                            sbErrorReport.Append("MF Guardian PAN should be of valid Format | ");
                            blnValidation = false;
                        }
                    }
                    else if (!GenericBL.GenericMethods.IsValidPAN(strMFGuardianPANNo))
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strMFGuardianPANNo))
                        {
                            sbErrorReport.Append("MF Guardian PAN should be alphanumeric and should contains 10 characters | ");
                            blnValidation = false;
                        }
                    }
                }
                if (strMFGuardianForm60Status.Length > 1)
                {
                    sbErrorReport.Append("Guardian Form60 Submitted cannot be of more than " + 1 + " characters | ");
                    blnValidation = false;
                }
                else if (strMFGuardianForm60Status.Length > 0 && !strMFGuardianForm60Status.Equals("0")
                    && !strMFGuardianForm60Status.Equals("1"))
                {
                    sbErrorReport.Append("Guardian Form60 Submitted should be 0 or 1 | ");
                    blnValidation = false;
                }
                // The guardian's birth date follows the same date rules as the investor's, but no
                // validity flag is kept for it. The adult-age check further down runs on any
                // non-empty guardian date.
                if (strMFGuardianDOB.Length > 0)
                {
                    if (strMFGuardianDOB.Length > 20)
                    {
                        sbErrorReport.Append("MF Guardian Date Of Birth is not in DD/MM/YYYY format | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsDate(strMFGuardianDOB))
                    {
                        sbErrorReport.Append("MF Guardian Date Of Birth is not in DD/MM/YYYY format | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsLessThanCurrentDate(strMFGuardianDOB))
                    {
                        sbErrorReport.Append("MF Guardian Date Of Birth cannot be greater than or equal to current date | ");
                        blnValidation = false;
                    }
                }
                // The guardian and nominee addresses are limited to 300 characters and are
                // otherwise optional here. The guardian address becomes required when the investor
                // or nominee is a minor.
                if (strMFGuardianAddress.Length > 300)
                {
                    sbErrorReport.Append("MF Guardian Address cannot be of more than " + 300 + " characters | ");
                    blnValidation = false;
                }
                if (strMFNomineeFirstName.Length > 0)
                {
                    if (strMFNomineeFirstName.Length > 25)
                    {
                        sbErrorReport.Append("Nominee First Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMFNomineeFirstName))
                    {
                        sbErrorReport.Append("Nominee First Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMFNomineeFirstName, "Y"))
                    {
                        sbErrorReport.Append("Nominee First Name should not contain pipe or comma |");
                        blnValidation = false;
                    }
                }
                if (strMFNomineeLastName.Length > 0)
                {
                    if (strMFNomineeLastName.Length > 25)
                    {
                        sbErrorReport.Append("Nominee Last Name cannot be of more than " + 25 + " characters | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsName(strMFNomineeLastName))
                    {
                        sbErrorReport.Append("Nominee Last Name contains special character | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.ContainPipeOrComma(strMFNomineeLastName, "Y"))
                    {
                        sbErrorReport.Append("Nominee Last Name should not contain pipe or comma | ");
                        blnValidation = false;
                    }
                }
                // Starts true and is cleared when the nominee date is empty, fails IsDate, or
                // fails the past-date check. When it is false, the rule that a minor nominee needs
                // a guardian is skipped.
                bool blnIsValidNomineeDate = true;
                if (strMFNomineeDOB.Length > 0)
                {
                    if (strMFNomineeDOB.Length > 20)
                    {
                        sbErrorReport.Append("Nominee Date Of Birth is not in DD/MM/YYYY format | ");
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsDate(strMFNomineeDOB))
                    {
                        sbErrorReport.Append("Nominee Date Of Birth is not in DD/MM/YYYY format | ");
                        blnIsValidNomineeDate = false;
                        blnValidation = false;
                    }
                    else if (!GenericBL.GenericMethods.IsLessThanCurrentDate(strMFNomineeDOB))
                    {
                        sbErrorReport.Append("Nominee Date Of Birth cannot be greater than or equal to current date | ");
                        blnIsValidNomineeDate = false;
                        blnValidation = false;
                    }
                }
                else
                {
                    // An empty nominee date is not an error. It only turns off the nominee-minor
                    // check.
                    blnIsValidNomineeDate = false;
                }
                if (strMFNomineeAddress.Length > 0)
                {
                    if (strMFNomineeAddress.Length > 300)
                    {
                        sbErrorReport.Append("Nominee Address cannot be of more than " + 300 + " characters | ");
                        blnValidation = false;
                    }
                }
                // Nominee relation and client type are only length-checked here. Client type
                // becomes mandatory later when GI is among the allowed products.
                if (strMFNomineeRelation.Length > 0)
                {
                    if (strMFNomineeRelation.Length > 20)
                    {
                        sbErrorReport.Append("Nominee Relation cannot be of more than " + 20 + " characters | ");
                        blnValidation = false;
                    }
                }

                if (strClientType.Length > 10)
                {
                    sbErrorReport.Append("Client Type cannot be of more than " + 10 + " characters | ");
                    blnValidation = false;
                }

                // GetProductsAllowed sets these flags from iProductsAllowed, which is still 0 if
                // Products Allowed failed to parse. The EQ/FD flag is filled in but not used in
                // this method.
                bool blnIsAllowedMutualFund = false;
                bool blnIsAllowedEQFD = false;
                bool blnIsAllowedGI = false;
                GenericMethods.GetProductsAllowed(iProductsAllowed, ref blnIsAllowedEQFD, ref blnIsAllowedMutualFund, ref blnIsAllowedGI);
                // When mutual funds are allowed, Occupation, Tax Status and MF Holding Mode become
                // mandatory, and the holding mode decides which co-applicant fields are required.
                if (blnIsAllowedMutualFund)
                {
                    if (strOccupation.Length == 0)
                    {
                        sbErrorReport.Append("Occupation is not provided | ");
                        blnValidation = false;
                    }
                    if (strTaxStatus.Length == 0)
                    {
                        sbErrorReport.Append("Tax Status is not provided | ");
                        blnValidation = false;
                    }
                    if (strMFHoldingMode.Length == 0)
                    {
                        sbErrorReport.Append("MF Holding Mode is not provided | ");
                        blnValidation = false;
                    }
                    // Single holding forbids any second or third applicant name or PAN. A Form60
                    // status of 0 or blank is tolerated, but 1 is not. For example, a
                    // second-applicant Form60 of 0 with no name passes, while 1 gets the message.
                    if (strMFHoldingMode == "SI")
                    {
                        if ((strMF2ndAppFirstName.Length > 0 || strMF2ndAppLastName.Length > 0 ||
                            strMF2ndAppPANNo.Length > 0 || strMF2ndApplForm60Status == "1"))
                        {
                            sbErrorReport.Append("2nd Applicant First Name, Last Name, Pan No and Form60 Submitted" +
                                " should be blank when MF Holding Mode is single | ");
                            blnValidation = false;
                        }
                        if ((strMF3rdAppFirstName.Length > 0 || strMF3rdAppLastName.Length > 0 ||
                            strMF3rdAppPANNo.Length > 0 || strMF3rdApplForm60Status == "1"))
                        {
                            sbErrorReport.Append("3rd Applicant First Name, Last Name, Pan No and Form60 Submitted" +
                                " should be blank when MF Holding Mode is single | ");
                            blnValidation = false;
                        }

                    }
                    else if (strMFHoldingMode == "JO" ||
                        strMFHoldingMode == "AS")
                    {
                        // Joint and anyone-or-survivor holdings require the second applicant's
                        // first name and PAN. The third applicant is optional, but its first name
                        // and PAN must be given together. For example, a third first name with no
                        // PAN gets the PAN message.
                        if (strMF2ndAppFirstName == "")
                        {
                            sbErrorReport.Append("Please enter 2nd Applicant First Name | ");
                            blnValidation = false;
                        }
                        if (strMF2ndAppPANNo == "")
                        {
                            sbErrorReport.Append("Please enter 2nd Applicant PAN No | ");
                            blnValidation = false;
                        }
                        if ((strMF3rdAppFirstName.Length > 0 && strMF3rdAppPANNo == ""))
                        {
                            sbErrorReport.Append("Please enter 3rd Applicant PAN No | ");
                            blnValidation = false;
                        }
                        if ((strMF3rdAppPANNo.Length > 0 && strMF3rdAppFirstName == ""))
                        {
                            sbErrorReport.Append("Please enter 3rd Applicant First Name | ");
                            blnValidation = false;
                        }

                    }
                    // The guardian rules for a minor investor run only when Gender or
                    // Father-Husband Name is non-empty. They are skipped when Gender is NA, and
                    // when the investor's Date Of Birth did not pass its checks.
                    if (strGender.Length > 0 || strFatherHusbandName.Length > 0)
                    {
                        // The Gender value was already checked at the top of this method.
                        // blnGenderNotProvided stops the "not provided" message from being added
                        // twice.
                        if (strGender.Length == 0 && !blnGenderNotProvided)
                        {
                            sbErrorReport.Append("Gender is not provided | ");
                            blnValidation = false;
                            blnGenderNotProvided = true;
                        }
                        if (blnIsValidDate && GenericBL.GenericMethods.IsMinorUser(strDOB)
                            && !strGender.Equals("NA"))
                        {
                            // All four guardian fields are required for a minor. Each missing one
                            // is reported on its own, so up to four messages can be added here.
                            if (strMFGuardianFirstName.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian First Name, as Investor/Nominee is minor | ");
                                blnValidation = false;
                            }
                            if (strMFGuardianPANNo.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian PAN No, as Investor/Nominee is minor | ");
                                blnValidation = false;
                            }
                            if (strMFGuardianDOB.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian DOB, as Investor/Nominee is minor | ");
                                blnValidation = false;
                            }
                            if (strMFGuardianAddress.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian Address, as Investor/Nominee is minor | ");
                                blnValidation = false;
                            }
                        }
                    }
                    // A minor nominee triggers the same four guardian requirements. If both the
                    // investor and the nominee are minors, each missing guardian field is reported
                    // twice.
                    if (blnIsValidNomineeDate && GenericBL.GenericMethods.IsMinorUser(strMFNomineeDOB))
                    {
                        if (strMFGuardianFirstName.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian First Name, as Investor/Nominee is minor | ");
                            blnValidation = false;
                        }
                        if (strMFGuardianPANNo.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian PAN No, as Investor/Nominee is minor | ");
                            blnValidation = false;
                        }
                        if (strMFGuardianDOB.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian DOB, as Investor/Nominee is minor | ");
                            blnValidation = false;
                        }
                        if (strMFGuardianAddress.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian Address, as Investor/Nominee is minor| ");
                            blnValidation = false;
                        }
                    }
                    // The guardian must not be a minor. IsMinorUser is applied to the guardian's
                    // own birth date whenever one is given.
                    if (strMFGuardianDOB.Length != 0 && GenericBL.GenericMethods.IsMinorUser(strMFGuardianDOB))
                    {
                        sbErrorReport.Append("MF Guardian Date of Birth cannot be less than 18 years of age | ");
                        blnValidation = false;
                    }
                    // The Karvy payment mode must be one of AM, C, D, E, R or N. An empty mode
                    // fails this check. RTGS requires a code of up to 11 characters, ECS one of up
                    // to 9, and NEFT any non-empty code. All codes are held to an overall limit of
                    // 15.
                    if (strMFKarvyPaymentCode.Length > 15)
                    {
                        sbErrorReport.Append("Karvy Payment Code cannot be of more than " + 15 + " characters | ");
                        blnValidation = false;
                    }
                    else
                    {
                        // Payment mode codes are compared case-sensitively, so r or am is
                        // rejected. This test runs only when the code is within 15 characters; a
                        // longer code gets only the length message.
                        if (strMFKarvyPaymentMode != "AM" &&
                            strMFKarvyPaymentMode != "C" &&
                            strMFKarvyPaymentMode != "D" &&
                            strMFKarvyPaymentMode != "E" &&
                            strMFKarvyPaymentMode != "R" &&
                            strMFKarvyPaymentMode != "N"
                            )
                        {
                            sbErrorReport.Append("Karvy Payment Code should be from AM -AutoMapping, C - Cheque, D - Direct Credit, E-ECS, R-RTGS, N-NEFT | ");
                            blnValidation = false;
                        }
                        // Example: mode R with a 12-character code passes the 15-character limit
                        // above, then gets the RTGS message because 12 is more than 11. The same
                        // code with mode E would fail the 9-character ECS limit instead.
                        if (strMFKarvyPaymentMode == "R")
                        {
                            if (strMFKarvyPaymentCode.Length == 0)
                            {
                                sbErrorReport.Append("Karvy Payment Code is not provided for RTGS Mode | ");
                                blnValidation = false;
                            }
                            else if (strMFKarvyPaymentCode.Length > 11)
                            {
                                sbErrorReport.Append("Karvy Payment Code for RTGS Mode should be less than or equal to 11 characters | ");
                                blnValidation = false;
                            }
                        }
                        else if (strMFKarvyPaymentMode == "E")
                        {
                            if (strMFKarvyPaymentCode.Length == 0)
                            {
                                sbErrorReport.Append("Karvy Payment Code is not provided for ECS Mode | ");
                                blnValidation = false;
                            }
                            else if (strMFKarvyPaymentCode.Length > 9)
                            {
                                sbErrorReport.Append("Karvy Payment Code for ECS Mode should be less than or equal to 9 characters | ");
                                blnValidation = false;
                            }
                        }
                        else if (strMFKarvyPaymentMode == "N")
                        {
                            // NEFT needs only a non-empty code, within the overall limit of 15.
                            // Modes AM, C and D accept any code, including an empty one.
                            if (strMFKarvyPaymentCode.Length == 0)
                            {
                                sbErrorReport.Append("Karvy Payment Code is not provided for NEFT Mode | ");
                                blnValidation = false;
                            }
                        }
                    }

                    // The other-RTA payout mode must be exactly AM or CHEQUE, so an empty value is
                    // rejected.
                    if (strMFPayoutPaymentMode.Length > 7)
                    {
                        sbErrorReport.Append("Other RTA's Payment Mode cannot be of more than " + 7 + " characters | ");
                        blnValidation = false;
                    }
                    else if (strMFPayoutPaymentMode != "AM" &&
                       strMFPayoutPaymentMode != "CHEQUE")
                    {
                        // Reached for any value of up to 7 characters that is not exactly AM or
                        // CHEQUE. For example, Cheque is rejected because the comparison is
                        // case-sensitive.
                        sbErrorReport.Append("Other RTA's Payment Code should be from AM - AutoMapping,CHEQUE - Cheque | ");
                        blnValidation = false;
                    }
                }
                if (blnIsAllowedGI)
                {
                    // Rows whose Products Allowed includes GI must supply a Client Type. Its
                    // 10-character limit was already checked above for every extended and
                    // arbitration row.
                    if (strClientType.Length == 0)
                    {
                        sbErrorReport.Append("Client Type is not provided | ");
                        blnValidation = false;
                    }
                }
            }
            // Holds the outcome of the field checks, because blnValidation is about to be
            // overwritten with each sub-validator's result. Example: a field failure (false), then
            // DP true and bank true, leaves this false, and the check below turns blnValidation
            // back to false.
            bool blnFinalValidation = blnValidation;
            if (strUploadCategoryId == ((int)UserCategories.eBuzzARBUSER).ToString())
            {
                // For arbitration rows, the DP details and then the bank details are always
                // validated, even after field failures. Each call's result only ever lowers
                // blnFinalValidation, never raises it.
                blnValidation = ValidateDPDetails(objUser, drUploadDetails, ((int)UserCategories.eBuzzARBUSER).ToString());
                if (!blnValidation)
                {
                    blnFinalValidation = blnValidation;
                }
                // dcPGProducts is used only here, passed through to the bank-details check along
                // with the uploader and the same row.
                blnValidation = ValidateBankDetails(objUser, drUploadDetails, dcPGProducts);
                if (!blnValidation)
                {
                    blnFinalValidation = blnValidation;
                }
            }
            // Merges the saved outcome back, so blnValidation is true only if the field checks
            // and, for arbitration rows, both sub-validators all passed.
            if (!blnFinalValidation)
            {
                blnValidation = false;
            }
            if (!blnValidation)
            {
                // Only failing rows are written to dtUploadResult, which must already have
                // ClientId, GroupId and ErrorMessage columns.
                DataRow drUploadResult = dtUploadResult.NewRow();
                // ClientId and GroupId are copied by position from the input row's first two
                // columns, not through CSVColClientId and CSVColGroupId. The result therefore
                // depends on the upload table's column order.
                drUploadResult["ClientId"] = drUploadDetails[0];
                drUploadResult["GroupId"] = drUploadDetails[1];
                drUploadResult["ErrorMessage"] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drUploadResult);
            }
            // The caller receives the combined outcome. Any details of a failure are in the
            // dtUploadResult row and in sbErrorReport, which keeps this row's messages until the
            // next call replaces it.
            return blnValidation;
        }

    }
}
