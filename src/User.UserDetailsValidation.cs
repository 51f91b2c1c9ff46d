/*
 * Checks one row of a bulk user upload against length, format and category rules, and returns
 * whether the row may be accepted. The category id decides which columns are read.
 * CorporateAndRetail and OldATMTrader rows read products-allowed and the MF applicant, guardian,
 * nominee and payment columns, while every other category reads role and the broker codes. Each
 * failed rule appends a pipe-terminated message to the shared sbErrorReport field, which is
 * replaced with a new builder on every call. OldATMTrader rows then run ValidateDPDetails and
 * ValidateBankDetails, whose results are merged with the field outcome, and a rejected row adds
 * one line to the shared dtUploadResult table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LORVETRO.GenericBL;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static LORVETRO.GenericBL.GenericEnums;
using Newtonsoft.Json;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        /// <summary>
        /// Returns true only when no rule below fails. objUser supplies the MappedBranches
        /// dictionary used for the Group Id match and the AllowedSpecialPANs collection that
        /// exempts listed PANs from format errors. strSubUploadCatId is an AdminUserCategory value
        /// written as its decimal integer text. dcPGProducts is only passed on to
        /// ValidateBankDetails. The category id is also copied into strUploadCatId, so the two
        /// names hold one value and the checks below use them interchangeably.
        /// </summary>
        private bool ValidateUserDetails(AdminUser objUser, DataRow drUploadDetails, string strSubUploadCatId, Dictionary<int, string> dcPGProducts)
        {
            // Starts true and is only cleared by the field checks. The one place it can turn true
            // again is the assignment from the helper validations for OldATMTrader rows, which is
            // why the earlier outcome is saved before those calls.
            bool isUserValidated = true;
            // sbErrorReport to be used for validations, making sure that correct value is set to it, where ever it is used
            sbErrorReport = new StringBuilder(string.Empty);
            // Convert.ToString turns a DBNull cell into an empty string, so a blank CSV cell
            // reaches the checks as length 0 rather than null, and every Length test below works
            // on it. A column name missing from the row's table makes the DataRow indexer throw
            // instead of producing a message.
            string strUserId = Convert.ToString(drUploadDetails[CSVColClientId]);
            string strGroupId = Convert.ToString(drUploadDetails[CSVColGroupId]);
            string strUploadCatId = strSubUploadCatId;
            string strProductsAllowed = string.Empty;
            string strFirstName = Convert.ToString(drUploadDetails[CSVColFirstName]);
            string strLastName = Convert.ToString(drUploadDetails[CSVColLastName]);
            string strDateOfBirth = Convert.ToString(drUploadDetails[CSVColDateOfBirth]);
            string strGender = Convert.ToString(drUploadDetails[CSVColGender]);
            string strPANNo = Convert.ToString(drUploadDetails[CSVColPANCardNo]);
            string strAddress1 = Convert.ToString(drUploadDetails[CSVColAddress1]);
            string strAddress2 = Convert.ToString(drUploadDetails[CSVColAddress2]);
            string strAddress3 = Convert.ToString(drUploadDetails[CSVColAddress3]);
            string strCity = Convert.ToString(drUploadDetails[CSVColCity]);
            // State and Pincode are looked up by literal column names rather than CSVCol
            // constants, so these two strings must match the upload table's column names exactly.
            string strState = Convert.ToString(drUploadDetails["State"]);
            string strPinCode = Convert.ToString(drUploadDetails["Pincode"]);
            string strPhone = Convert.ToString(drUploadDetails[CSVColPhone]);
            string strMobile = Convert.ToString(drUploadDetails[CSVColMobile]);
            string strFax = Convert.ToString(drUploadDetails[CSVColFax]);
            string strEmailId = Convert.ToString(drUploadDetails[CSVColEmail]);
            string strCommMode = Convert.ToString(drUploadDetails[CSVColCommunicationMode]);
            string strUploadRole = string.Empty;
            // Category tests compare text, so strSubUploadCatId must be exactly the enum's integer
            // as written by Convert.ToString. A padded value, such as one with a leading space or
            // zero, matches no category and is handled as a non-retail row. The two retail
            // categories never read the role column and get the fixed role text instead.
            if (strSubUploadCatId != Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail) && strSubUploadCatId != Convert.ToString((Int32)AdminUserCategory.OldATMTrader))
            {
                strUploadRole = Convert.ToString(drUploadDetails[CSVColRoleName]);
            }
            else //User Category: Corporate And Retail or ATM / Old Trader
            {
                strUploadRole = "RETAILS";
            }
            // variable declaration for uploading MF applications from user management interface in eAdmin
            string strBrokerCode = string.Empty;
            // Every MF and broker field starts empty, so for a category that does not read a
            // column the matching checks below see length 0 and stay silent. For example, a retail
            // row can never trigger the Broker Code rejection, because its broker code is never
            // read.
            string strSubBrokerCode = string.Empty;
            string strSecondAppFirstName = string.Empty;
            string strSecondAppLastName = string.Empty;
            string strSecondAppPANNo = string.Empty;
            string strSecondAppForm60Status = string.Empty;
            string strThirdAppFirstName = string.Empty;
            string strThirdAppLastName = string.Empty;
            string strThirdAppPANNo = string.Empty;
            string strThirdAppForm60Status = string.Empty;
            string strGuardianFirstName = string.Empty;
            string strGuardianLastName = string.Empty;
            string strGuardianPANNo = string.Empty;
            string strGuardianDOB = string.Empty;
            string strGuardianForm60Status = string.Empty;
            string strGuardianAddress = string.Empty;
            string strNomineeFirstName = string.Empty;
            string strNomineeLastName = string.Empty;
            string strNomineeDOB = string.Empty;
            string strNomineeRelation = string.Empty;
            string strNomineeAddress = string.Empty;
            string strKarvyPaymentMode = string.Empty;
            string strKarvyPaymentCode = string.Empty;
            string strOtherRTAPaymentMode = string.Empty;
            string strFatherHusbandName = string.Empty;
            string strOccupation = string.Empty;
            string strTaxStatus = string.Empty;
            string strKYCCompleted = string.Empty;
            string strForm60Submitted = string.Empty;
            string strClientType = string.Empty;
            string strMFHoldingMode = string.Empty;

            // Only the two retail categories read the products, tax, KYC, applicant, guardian,
            // nominee, payment and client type columns, and every other category reads only the
            // broker and sub-broker codes. Because a missing column name makes the lookup throw, a
            // retail upload table must contain all of these columns and a non-retail one must
            // contain both broker columns.
            if (!strSubUploadCatId.Equals(string.Empty) && (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail) || strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader)))
            {
                strProductsAllowed = Convert.ToString(drUploadDetails[CSVColProductsAllowed]);
                strFatherHusbandName = Convert.ToString(drUploadDetails[CSVColFatherHusbandName]);
                strOccupation = Convert.ToString(drUploadDetails[CSVColOccupation]);
                strTaxStatus = Convert.ToString(drUploadDetails[CSVColTaxStatus]);
                strKYCCompleted = Convert.ToString(drUploadDetails[CSVColKYCCompleted]);
                strForm60Submitted = Convert.ToString(drUploadDetails[CSVColForm60Submitted]);
                strSecondAppFirstName = Convert.ToString(drUploadDetails[CSVColMF2ndAppFirstName]);
                strSecondAppLastName = Convert.ToString(drUploadDetails[CSVColMF2ndAppLastName]);
                strSecondAppPANNo = Convert.ToString(drUploadDetails[CSVColMF2ndAppPANNo]);
                strSecondAppForm60Status = Convert.ToString(drUploadDetails[CSVColMF2ndApplForm60Status]);
                strThirdAppFirstName = Convert.ToString(drUploadDetails[CSVColMF3rdAppFirstName]);
                strThirdAppLastName = Convert.ToString(drUploadDetails[CSVColMF3rdAppLastName]);
                strThirdAppPANNo = Convert.ToString(drUploadDetails[CSVColMF3rdAppPANNo]);
                strThirdAppForm60Status = Convert.ToString(drUploadDetails[CSVColMF3rdApplForm60Status]);
                strGuardianFirstName = Convert.ToString(drUploadDetails[CSVColMFGuardianFirstName]);
                strGuardianLastName = Convert.ToString(drUploadDetails[CSVColMFGuardianLastName]);
                strGuardianPANNo = Convert.ToString(drUploadDetails[CSVColMFGuardianPANNo]);
                strGuardianDOB = Convert.ToString(drUploadDetails[CSVColMFGuardianDOB]);
                strGuardianForm60Status = Convert.ToString(drUploadDetails[CSVColMFGuardianForm60Status]);
                strGuardianAddress = Convert.ToString(drUploadDetails[CSVColMFGuardianAddress]);
                strNomineeFirstName = Convert.ToString(drUploadDetails[CSVColMFNomineeFirstName]);
                strNomineeLastName = Convert.ToString(drUploadDetails[CSVColMFNomineeLastName]);
                strNomineeDOB = Convert.ToString(drUploadDetails[CSVColMFNomineeDOB]);
                strNomineeRelation = Convert.ToString(drUploadDetails[CSVColMFNomineeRelation]);
                strNomineeAddress = Convert.ToString(drUploadDetails[CSVColMFNomineeAddress]);
                strKarvyPaymentMode = Convert.ToString(drUploadDetails[CSVColMFKarvyPaymentMode]);
                strKarvyPaymentCode = Convert.ToString(drUploadDetails[CSVColMFKarvyPaymentCode]);
                strOtherRTAPaymentMode = Convert.ToString(drUploadDetails[CSVColMFCAMSPaymentMode]);
                strClientType = Convert.ToString(drUploadDetails[CSVColClientType]);
                strMFHoldingMode = Convert.ToString(drUploadDetails[CSVColMFHoldingMode]);
            }
            else
            {
                strBrokerCode = Convert.ToString(drUploadDetails[CSVColBrokerCode]);
                strSubBrokerCode = Convert.ToString(drUploadDetails[CSVColSubBrokerCode]);
            }

            //Validation for UserId
            bool blnValidateUserId = true;
            // The flag is compared to "OFF" exactly, so any other text, including lower case or an
            // empty value, counts as auto-generation switched on. With the flag off every category
            // needs a valid User Id. With it on, only the two retail categories skip the User Id
            // checks.
            if (GenericBL.AdminConfigManager.CLIENTID_AUTOGENERATION_FLAG == "OFF")
                blnValidateUserId = true;
            else
            {
                if (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader) || strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail))
                    blnValidateUserId = false;
                else
                    blnValidateUserId = true;
            }

            if (blnValidateUserId)
            {
                // Each field uses an else-if chain, so at most one message is produced per field
                // and the first failing rule wins. An empty id reports only that it is missing, an
                // id of 12 characters reports only the length, and the alphanumeric test runs only
                // on ids of 1 to 10 characters.
                if (strUserId.Length == 0)
                {
                    sbErrorReport.Append("User Id is not provided | ");
                    isUserValidated = false;
                }
                else if (strUserId.Length > 10)
                {
                    sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                    isUserValidated = false;
                }
                else if (!GenericMethods.IsAlphaAndNumeric(strUserId))
                {
                    sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                    isUserValidated = false;
                }
            }

            //Validation for GroupId
            if (strGroupId.Length == 0)
            {
                // A blank Group Id is allowed only for Broker and RIABranch, and every other
                // category must supply one.
                if (strUploadCatId != Convert.ToString((Int32)AdminUserCategory.Broker) && strUploadCatId != Convert.ToString((Int32)AdminUserCategory.RIABranch))
                {
                    sbErrorReport.Append("Group Id is not provided | ");
                    isUserValidated = false;
                }
            }
            else if (strGroupId.Length > 10)
            {
                sbErrorReport.Append("Group Id cannot be of more than " + 10 + " characters | ");
                isUserValidated = false;
            }
            else
            {
                // These are separate ifs rather than a chain, so a Broker row whose group id also
                // contains a hyphen collects both the alphanumeric message and the category
                // message.
                if (!GenericMethods.IsAlphaAndNumeric(strGroupId))
                {
                    sbErrorReport.Append("Group Id should contain only alphanumeric characters | ");
                    isUserValidated = false;
                }
                // Broker and RIABranch rows must leave Group Id blank, the mirror of the rule
                // above that lets them omit it. The length test always holds here because the
                // empty case was handled in the first branch.
                if ((strUploadCatId == Convert.ToString((Int32)AdminUserCategory.Broker) || strUploadCatId == Convert.ToString((Int32)AdminUserCategory.RIABranch)) && strGroupId.Length > 0)
                {
                    sbErrorReport.Append("This category users cannot have group id | ");
                    isUserValidated = false;
                }
                // Group Id is matched against the uploader's mapped branches when a User Id is
                // given or left to auto-generation, and the category is one of the four listed. A
                // null MappedBranches skips the match.
                if (strUserId.Length > 0 || !blnValidateUserId)
                {
                    if (strUploadCatId == Convert.ToString((Int32)AdminUserCategory.Level1) || strUploadCatId == Convert.ToString((Int32)AdminUserCategory.BrokerTrader)
                        || strUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail) || strUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader))
                    {
                        if (objUser.MappedBranches != null)
                        {
                            // A group id of up to 10 alphanumeric characters still fails when it
                            // is not a key of the uploader's mapped branches. A well-formed id
                            // outside that dictionary is therefore rejected for these categories.
                            if ((strGroupId.Length > 0) && (!objUser.MappedBranches.ContainsKey(strGroupId)))
                            {
                                sbErrorReport.Append("Invalid Group Id | ");
                                isUserValidated = false;
                            }
                        }
                    }
                }
            }

            //Validation for Role
            Int32 intProductsAllowed = 0;
            // Non-retail rows only have the role length limited to 50, and an empty role passes.
            // Retail rows instead must carry a products-allowed value, which feeds the product
            // flags used further down.
            if (strSubUploadCatId != Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail) && strSubUploadCatId != Convert.ToString((Int32)AdminUserCategory.OldATMTrader))
            {
                if (strUploadRole.Length > 50)
                {
                    sbErrorReport.Append("Role cannot be of more than " + 50 + " characters | ");
                    isUserValidated = false;
                }
            }
            else
            {
                // GenericMethods.IsNumeric decides what counts as numeric, and only values it
                // accepts reach the conversion below. On failure, intProductsAllowed stays 0.
                if (!GenericMethods.IsNumeric(strProductsAllowed))
                {
                    sbErrorReport.Append("Products Allowed should be numeric | ");
                    isUserValidated = false;
                }
                else
                {
                    // A number too large for Int32 makes the conversion throw, and the row is
                    // reported with the same message as any other value not accepted.
                    try
                    {
                        // Only 0, 2, 4, 6, 12, 14 and 30 are accepted. A numeric value outside
                        // that set, such as 5, is reported but still left in intProductsAllowed
                        // and later passed to GetProductsAllowed. A value that fails conversion
                        // leaves it at 0, and a zero value also switches off the retail Date Of
                        // Birth requirement below.
                        intProductsAllowed = Convert.ToInt32(strProductsAllowed);
                        if (intProductsAllowed != 0 && intProductsAllowed != 2 && intProductsAllowed != 4 && intProductsAllowed != 6
                            && intProductsAllowed != 12 && intProductsAllowed != 14 && intProductsAllowed != 30)
                        {
                            sbErrorReport.Append("Products Allowed is Invalid | ");
                            isUserValidated = false;
                        }
                    }
                    catch (Exception)
                    {
                        sbErrorReport.Append("Products Allowed is Invalid | ");
                        isUserValidated = false;
                    }
                }
            }

            //Validation for FirstName
            if (strFirstName.Length == 0)
            {
                // First Name is required for every category. The chain checks length up to 40,
                // then IsName, then ContainPipeOrComma with "Y", which returns false for a value
                // it does not accept. A name that passes IsName can therefore still be rejected
                // for a pipe or comma.
                sbErrorReport.Append("First Name is not provided | ");
                isUserValidated = false;
            }
            else if (strFirstName.Length > 40)
            {
                sbErrorReport.Append("First Name cannot be of more than " + 40 + " characters | ");
                isUserValidated = false;
            }
            else if (!GenericMethods.IsName(strFirstName))
            {
                sbErrorReport.Append("First Name contains special character | ");
                isUserValidated = false;
            }
            else if (GenericMethods.ContainPipeOrComma(strFirstName, "Y") == false)
            {
                sbErrorReport.Append("First Name should not contain pipe or comma | ");
                isUserValidated = false;
            }

            //Validation for LastName
            if (strLastName.Length > 0)
            {
                // Last Name is optional. When present, it faces the same three rules as First
                // Name, in the same order.
                if (strLastName.Length > 40)
                {
                    sbErrorReport.Append("Last Name cannot be of more than " + 40 + " characters | ");
                    isUserValidated = false;
                }
                else if (!GenericMethods.IsName(strLastName))
                {
                    sbErrorReport.Append("Last Name contains special character | ");
                    isUserValidated = false;
                }
                else if (GenericMethods.ContainPipeOrComma(strLastName, "Y") == false)
                {
                    sbErrorReport.Append("Last Name should not contain pipe or comma | ");
                    isUserValidated = false;
                }
            }

            //Validation for Date Of Birth
            bool blnIsValidDate = true;
            // blnIsValidDate ends false after any Date Of Birth error and gates the minor-investor
            // check later, so IsMinorUser is not asked about a date rejected here.
            // blnIsDateOfBirth records that the missing-date message was already written, so the
            // later product checks do not repeat it.
            bool blnIsDateOfBirth = false;
            // A missing date is an error only for retail rows with a nonzero products-allowed
            // value. For other rows an empty date passes every branch here, because the later
            // branches need a nonempty value.
            if (strDateOfBirth.Length == 0 && (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader) || strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail)) && intProductsAllowed != 0)
            {
                sbErrorReport.Append("Date Of Birth is not provided | ");
                blnIsValidDate = false;
                isUserValidated = false;
                blnIsDateOfBirth = true;
            }
            else if (strDateOfBirth.Length > 20)
            {
                // Values longer than 20 characters are rejected before the format test and get the
                // same message as a badly formatted date.
                sbErrorReport.Append("Date Of Birth is not in DD/MM/YYYY format | ");
                blnIsValidDate = false;
                isUserValidated = false;
            }
            else if (strDateOfBirth.Length > 0 && GenericMethods.IsDate(strDateOfBirth) == false)
            {
                sbErrorReport.Append("Date Of Birth is not in DD/MM/YYYY format | ");
                blnIsValidDate = false;
                isUserValidated = false;
            }
            else if (strDateOfBirth.Length > 0 && GenericMethods.IsLessThanCurrentDate(strDateOfBirth) == false)
            {
                // IsLessThanCurrentDate makes the comparison, and the message describes the
                // rejected case as a date on or after today.
                sbErrorReport.Append("Date Of Birth cannot be greater than or equal to current date | ");
                blnIsValidDate = false;
                isUserValidated = false;
            }

            //Validation for  Gender
            bool blnIsGender = false;
            // Gender is required only for retail rows. Accepted values are exactly M, F and NA,
            // compared with case-sensitive Equals, so lower case m is rejected. Anything longer
            // than two characters is rejected first with the same message. blnIsGender marks that
            // the missing-gender message was written.
            if (strGender.Length == 0 && (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader) || strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail)))
            {
                sbErrorReport.Append("Gender is not provided | ");
                isUserValidated = false;
                blnIsGender = true;
            }
            else if (strGender.Length > 2)
            {
                sbErrorReport.Append("Gender should be M or F | ");
                isUserValidated = false;
            }
            else if (strGender.Length > 0 && (!strGender.Equals("M") && !strGender.Equals("F") && !strGender.Equals("NA")))//changes made to enable it to upload NA 
            {
                sbErrorReport.Append("Gender should be M or F | ");
                isUserValidated = false;
            }

            //Validation for PAN
            bool blnIsPAN = false;
            // PAN is required only for retail rows. blnIsPAN stops the later retail and product
            // checks from writing the same missing message again.
            if (strPANNo.Length == 0 && (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader) || strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail)))
            {
                sbErrorReport.Append("PAN is not provided | ");
                isUserValidated = false;
                blnIsPAN = true;
            }
            else if (strPANNo.Length > 0)
            {
                if (strPANNo.Length > 10)
                {
                    // The 10-character limit is checked first and has no exemption, so even a PAN
                    // listed in AllowedSpecialPANs fails when it is longer. Only the two format
                    // tests that follow consult that list, and a listed value passes either of
                    // them.
                    sbErrorReport.Append("PAN cannot be of more than " + 10 + " characters | ");
                    isUserValidated = false;
                }
                else if (GenericMethods.IsValidPANFormat(strPANNo) == false)
                {
                    if (!objUser.AllowedSpecialPANs.Contains(strPANNo))
                    {
                        sbErrorReport.Append("PAN should be of valid Format | ");
                        isUserValidated = false;
                    }
                }
                else if (GenericMethods.IsValidPAN(strPANNo) == false)
                {
                    if (!objUser.AllowedSpecialPANs.Contains(strPANNo))
                    {
                        sbErrorReport.Append("PAN should be alphanumeric and should contains 10 characters | ");
                        isUserValidated = false;
                    }
                }
            }
            //Validation for Address1
            bool blnIsAddress1 = false;
            // Address1 is required for retail rows and capped at 40 characters for all rows.
            // Address2 and Address3 are separate checks, each capped at 40, and can add their own
            // messages to the same row.
            if (strAddress1.Length == 0 && (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader) || strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail)))
            {
                sbErrorReport.Append("Address1 not provided | ");
                isUserValidated = false;
                blnIsAddress1 = true;
            }
            else if (strAddress1.Length > 40)
            {
                sbErrorReport.Append("Address1 cannot be of more than " + 40 + " characters | ");
                isUserValidated = false;
            }

            if (strAddress2.Length > 40)
            {
                sbErrorReport.Append("Address2 cannot be of more than " + 40 + " characters | ");
                isUserValidated = false;
            }

            if (strAddress3.Length > 40)
            {
                sbErrorReport.Append("Address3 cannot be of more than " + 40 + " characters | ");
                isUserValidated = false;
            }

            //Validation for City
            if (strCity.Length > 40)
            {
                // City and State are optional here for all categories. The checks under
                // isPMSProductAllowed or isRIAProductAllowed further down make them mandatory for
                // retail rows.
                sbErrorReport.Append("City cannot be of more than " + 40 + " characters | ");
                isUserValidated = false;
            }

            //Validation for State
            if (strState.Length > 40)
            {
                sbErrorReport.Append("State cannot be of more than " + 40 + " characters | ");
                isUserValidated = false;
            }

            //Validation for Pin Code			
            if (strPinCode.Length > 6)
            {
                // The length test runs first, so a 7-digit PIN gets only the length message, and a
                // shorter value must pass IsNumeric. An empty PIN passes here.
                sbErrorReport.Append("PIN Code cannot be of more than " + 6 + " characters | ");
                isUserValidated = false;
            }
            else if (strPinCode.Length > 0 && GenericMethods.IsNumeric(strPinCode) == false)
            {
                sbErrorReport.Append("PIN Code should be numeric | ");
                isUserValidated = false;
            }

            //Validation for EmailId
            if (strEmailId.Length == 0)
            {
                // EmailId is required for every category, capped at 50 characters, and then
                // checked by IsValidEmail.
                sbErrorReport.Append("EmailId is not provided | ");
                isUserValidated = false;
            }
            else if (strEmailId.Length > 50)
            {
                sbErrorReport.Append("EmailId should not be more than " + 50 + " characters | ");
                isUserValidated = false;
            }
            else if (GenericMethods.IsValidEmail(strEmailId) == false)
            {
                sbErrorReport.Append("EmailId is not in proper format | ");
                isUserValidated = false;
            }

            //Validation for Phone No
            if (strPhone.Length > 0)
            {
                // Phone is optional. When given, it is capped at 20 characters and must pass
                // IsNumeric.
                if (strPhone.Length > 20)
                {
                    sbErrorReport.Append("Phone No should not be more than " + 20 + " characters | ");
                    isUserValidated = false;
                }
                else if (GenericMethods.IsNumeric(strPhone) == false)
                {
                    sbErrorReport.Append("Phone No should be numeric | ");
                    isUserValidated = false;
                }
            }

            //Validation for Mobile No
            if (strMobile.Length > 0)
            {

                if (strMobile.Length > 20)
                {
                    sbErrorReport.Append("Mobile No should not be more than " + 20 + " characters | ");
                    isUserValidated = false;
                }
                else
                {
                    // The format and minimum-length checks are independent ifs, so a value of up
                    // to 20 characters can collect both messages. A 9-digit value always gets the
                    // minimum-length message, whatever IsValidMobileNo returns.
                    if (GenericMethods.IsValidMobileNo(strMobile) == false)
                    {
                        sbErrorReport.Append("Mobile No is not in proper format | ");
                        isUserValidated = false;
                    }

                    if (strMobile.Length < 10)
                    {
                        sbErrorReport.Append("Mobile No should contains atleast 10 characters | ");
                        isUserValidated = false;
                    }
                }
            }

            //Validation for Fax No
            if (strFax.Length > 0)
            {
                // Fax follows the same rules as Phone: optional, at most 20 characters, and
                // numeric.
                if (strFax.Length > 20)
                {
                    sbErrorReport.Append("Fax No should not be more than " + 20 + " characters | ");
                    isUserValidated = false;
                }
                else if (GenericMethods.IsNumeric(strFax) == false)
                {
                    sbErrorReport.Append("Fax No should be numeric | ");
                    isUserValidated = false;
                }
            }

            //Validation for Communication Mode
            int intCommMode = 0;
            // The three flags start false and are set only by GetCommunicationMode. When the mode
            // is missing or is not a single numeric character they stay false, and the mobile
            // requirement below cannot fire.
            bool isCommModeHomeSelected = false, isCommModeOfficeSelected = false, isCommModeMobileSelected = false;
            if (strCommMode.Length == 0)
            {
                sbErrorReport.Append("Communication Mode is not provided | ");
                isUserValidated = false;
            }
            else if (strCommMode.Length > 1)
            {
                // Communication Mode must be one character, numeric, and between 1 and 7. A value
                // such as 12 is caught by the length test, not the range test.
                sbErrorReport.Append("Communication Mode should not be more than " + 1 + " characters | ");
                isUserValidated = false;
            }
            else if (GenericMethods.IsNumeric(strCommMode) == false)
            {
                sbErrorReport.Append("Communication Mode should be numeric | ");
                isUserValidated = false;
            }
            else
            {
                intCommMode = Convert.ToInt32(strCommMode);
                if (intCommMode < 1 || intCommMode > 7)
                {
                    sbErrorReport.Append("Communication Mode is Invalid | ");
                    isUserValidated = false;
                }
                // GetCommunicationMode runs for every single numeric character that reaches this
                // branch, including one just reported as out of range. It reports through its ref
                // flags which channels the mode selects.
                GenericMethods.GetCommunicationMode(intCommMode, ref isCommModeHomeSelected, ref isCommModeOfficeSelected, ref isCommModeMobileSelected);
                // When the selected mode includes mobile, the Mobile column becomes mandatory even
                // though it is otherwise optional.
                if (isCommModeMobileSelected && strMobile.Length == 0)
                {
                    sbErrorReport.Append("Mobile is not provided | ");
                    isUserValidated = false;
                }
            }

            //Validate FatherHusbandName
            if (strFatherHusbandName.Length > 0)
            {
                // Father-Husband Name is read only for retail rows, so for other rows it is empty
                // and skipped. When present, it is capped at 50 characters and must pass IsName.
                if (strFatherHusbandName.Length > 50)
                {
                    sbErrorReport.Append("Father-Husband Name should not be more than " + 50 + " characters | ");
                    isUserValidated = false;
                }
                else if (!GenericMethods.IsName(strFatherHusbandName))
                {
                    sbErrorReport.Append("Father-Husband Name contains special character | ");
                    isUserValidated = false;
                }
            }

            //Validations for Broker Code
            if (strUploadCatId == Convert.ToString((Int32)AdminUserCategory.BrokerTrader))
            {
                // Only BrokerTrader rows may carry a broker code, capped at 20 characters. Any
                // other non-retail category that supplies a broker code is rejected.
                if (strBrokerCode.Length > 0)
                {
                    if (strBrokerCode.Length > 20)
                    {
                        sbErrorReport.Append("Sub-Broker Code cannot be of more than " + 20 + " characters | ");
                        isUserValidated = false;
                    }
                }
            }
            else
            {
                if (strBrokerCode.Length > 0)
                {
                    sbErrorReport.Append("This category users cannot have Broker Code | ");
                    isUserValidated = false;
                }
            }
            //Validations for Sub-Broker Code for MF Operations
            if (strUploadCatId == Convert.ToString((Int32)AdminUserCategory.BrokerTrader))
            {
                // The sub-broker code follows the same category rule as the broker code, with a
                // 15-character cap.
                if (strSubBrokerCode.Length > 0)
                {
                    if (strSubBrokerCode.Length > 15)
                    {
                        sbErrorReport.Append("Sub-Broker Code for MF cannot be of more than " + 15 + " characters | ");
                        isUserValidated = false;
                    }
                }
            }
            else
            {
                if (strSubBrokerCode.Length > 0)
                {
                    sbErrorReport.Append("This category users cannot have Sub-Broker Code for MF | ");
                    isUserValidated = false;
                }
            }

            // Everything in the block below applies only to CorporateAndRetail and OldATMTrader.
            // This is the only place the MF fields hold read values.
            if (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.CorporateAndRetail) || strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader))
            {
                //Validation for PAN
                if (strPANNo.Length == 0 && blnIsPAN == false)
                {
                    // For these categories the earlier PAN check has already written the missing
                    // message and set blnIsPAN, and the flag keeps the message from appearing
                    // twice.
                    sbErrorReport.Append("PAN is not provided | ");
                    isUserValidated = false;
                    blnIsPAN = true;
                }
                //Validation for Occupation
                if (strOccupation.Length > 10)
                {
                    // Occupation and Tax Status are optional here and capped at 10 characters
                    // each. The isRIAProductAllowed block below makes both mandatory.
                    sbErrorReport.Append("Occupation should not be more than " + 10 + " characters | ");
                    isUserValidated = false;
                }
                //Validation for Tax Status
                if (strTaxStatus.Length > 10)
                {
                    sbErrorReport.Append("Tax Status should not be more than " + 10 + " characters | ");
                    isUserValidated = false;
                }
                //Validation for KYC Completed
                if (strKYCCompleted.Length > 1)
                {
                    // KYC Completed and Form60 Submitted may be empty; otherwise each must be the
                    // single character 0 or 1.
                    sbErrorReport.Append("KYC Completed for cannot be of more than " + 1 + " characters | ");
                    isUserValidated = false;
                }
                else if (strKYCCompleted.Length > 0 && (!strKYCCompleted.Equals("0") && !strKYCCompleted.Equals("1")))
                {
                    sbErrorReport.Append("KYC Completed should be 0 or 1 | ");
                    isUserValidated = false;
                }
                //Validation for Form60Submitted
                if (strForm60Submitted.Length > 1)
                {
                    sbErrorReport.Append("Form60 Submitted for cannot be of more than " + 1 + " characters | ");
                    isUserValidated = false;
                }
                else if (strForm60Submitted.Length > 0 && (!strForm60Submitted.Equals("0") && !strForm60Submitted.Equals("1")))
                {
                    sbErrorReport.Append("Form60 Submitted should be 0 or 1 | ");
                    isUserValidated = false;
                }
                //Validate the Holding mode
                if (strMFHoldingMode.Length > 0)
                {
                    // MF Holding Mode may be empty; otherwise it must be exactly SI, JO or AS in
                    // upper case. The value also decides the applicant rules in the
                    // isRIAProductAllowed block.
                    if (strMFHoldingMode.Length > 2)
                    {
                        sbErrorReport.Append("MF Holding Mode for cannot be of more than 2 characters | ");
                        isUserValidated = false;
                    }
                    else if (strMFHoldingMode != "SI" && strMFHoldingMode != "JO" && strMFHoldingMode != "AS")
                    {
                        sbErrorReport.Append("MF Holding Mode is invalid | ");
                        isUserValidated = false;
                    }
                }


                //Validate the First Name of 2nd Applicant
                if (strSecondAppFirstName.Length > 0)
                {
                    // Second and third applicant, guardian and nominee names are optional, capped
                    // at 25 characters, and checked only for pipes and commas. Unlike the main
                    // names, they do not go through IsName.
                    if (strSecondAppFirstName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("2nd Applicant First Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strSecondAppFirstName, "Y") == false)
                    {
                        sbErrorReport.Append("2nd Applicant First Name should not contain pipe or comma | ");
                        isUserValidated = false;
                    }
                }
                //Validate the Last Name of 2nd Applicant
                if (strSecondAppLastName.Length > 0)
                {
                    if (strSecondAppLastName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("2nd Applicant Last Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strSecondAppLastName, "Y") == false)
                    {
                        sbErrorReport.Append("2nd Applicant Last Name should not contain pipe or comma | ");
                        isUserValidated = false;
                    }
                }
                //Validate the PAN of 2nd Applicant
                if (strSecondAppPANNo.Length > 0)
                {
                    // Applicant and guardian PANs are checked only with IsValidPAN, without the
                    // separate length and format tests used for the main PAN. A value in
                    // AllowedSpecialPANs still passes.
                    if (GenericMethods.IsValidPAN(strSecondAppPANNo) == false)
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strSecondAppPANNo))
                        {
                            sbErrorReport.Append("2nd Applicant PAN should be alphanumeric and should contains 10 characters | ");
                            isUserValidated = false;
                        }
                    }
                }
                //Validate the Form60Submitted of 2nd Applicant
                if (strSecondAppForm60Status.Length > 0 && (!strSecondAppForm60Status.Equals("0") && !strSecondAppForm60Status.Equals("1")))
                {
                    // An applicant's Form60 status may be empty or exactly 0 or 1.
                    sbErrorReport.Append("2nd Applicant Form60 Submitted should be 0 or 1 | ");
                    isUserValidated = false;
                }
                //Validate the First Name of 3rd Applicant
                if (strThirdAppFirstName.Length > 0)
                {
                    if (strThirdAppFirstName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("3rd Applicant First Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strThirdAppFirstName, "Y") == false)
                    {
                        sbErrorReport.Append("3rd Applicant First Name should not contain pipe or comma | ");
                        isUserValidated = false;
                    }
                }
                //Validate the Last Name of 3rd Applicant
                if (strThirdAppLastName.Length > 0)
                {
                    if (strThirdAppLastName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("3rd Applicant Last Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strThirdAppLastName, "Y") == false)
                    {
                        sbErrorReport.Append("3rd Applicant Last Name should not contain pipe or comma | ");
                        isUserValidated = false;
                    }
                }
                //Validate the PAN of 3rd Applicant
                if (strThirdAppPANNo.Length > 0)
                {
                    if (GenericMethods.IsValidPAN(strThirdAppPANNo) == false)
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strThirdAppPANNo))
                        {
                            sbErrorReport.Append("3rd Applicant PAN should be alphanumeric and should contains 10 characters | ");
                            isUserValidated = false;
                        }
                    }
                }
                //Validate the Form60Submitted of 3rd Applicant
                if (strThirdAppForm60Status.Length > 0 && (!strThirdAppForm60Status.Equals("0") && !strThirdAppForm60Status.Equals("1")))
                {
                    sbErrorReport.Append("3rd Applicant Form60 Submitted should be 0 or 1 | ");
                    isUserValidated = false;
                }
                //Validate the First Name of Guardian
                if (strGuardianFirstName.Length > 0)
                {
                    if (strGuardianFirstName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("MF Guardian First Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strGuardianFirstName, "Y") == false)
                    {
                        sbErrorReport.Append("MF Guardian First Name should not contain pipe or comma | ");
                        isUserValidated = false;
                    }
                }
                //Validate the Last Name of Guardian
                if (strGuardianLastName.Length > 0)
                {
                    if (strGuardianLastName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("MF Guardian Last Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strGuardianLastName, "Y") == false)
                    {
                        sbErrorReport.Append("MF Guardian Last Name should not contain pipe or comma | ");
                        isUserValidated = false;
                    }
                }
                //Validate the PAN of Guardian
                if (strGuardianPANNo.Length > 0)
                {
                    if (GenericMethods.IsValidPAN(strGuardianPANNo) == false)
                    {
                        if (!objUser.AllowedSpecialPANs.Contains(strGuardianPANNo))
                        {
                            sbErrorReport.Append("MF Guardian PAN should be alphanumeric and should contains 10 characters | ");
                            isUserValidated = false;
                        }
                    }
                }
                //Validate the Form60Submitted of Guardian
                if (strGuardianForm60Status.Length > 0 && (!strGuardianForm60Status.Equals("0") && !strGuardianForm60Status.Equals("1")))
                {
                    sbErrorReport.Append("Guardian Form60 Submitted should be 0 or 1 | ");
                    isUserValidated = false;
                }
                //Validate the DOB of Guardian
                if (strGuardianDOB.Length > 0)
                {
                    // Guardian Date Of Birth is optional here; when present it must pass IsDate
                    // and be before today. Its age is checked separately in the
                    // isRIAProductAllowed block.
                    if (GenericMethods.IsDate(strGuardianDOB) == false)
                    {
                        sbErrorReport.Append("MF Guardian Date Of Birth is not in DD/MM/YYYY format | ");
                        isUserValidated = false;
                    }
                    else if (GenericMethods.IsLessThanCurrentDate(strGuardianDOB) == false)
                    {
                        sbErrorReport.Append("MF Guardian Date Of Birth cannot be greater than or equal to current date | ");
                        isUserValidated = false;
                    }
                }
                //Validate the Address Of Guardian
                if (strGuardianAddress.Length > 300)
                {
                    // Guardian and nominee addresses allow up to 300 characters, far more than the
                    // 40 allowed for each main address line.
                    sbErrorReport.Append("MF Guardian Address cannot be of more than " + 300 + " characters | ");
                    isUserValidated = false;
                }

                //Validate the First Name of Nominee
                if (strNomineeFirstName.Length > 0)
                {
                    if (strNomineeFirstName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("Nominee First Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strNomineeFirstName, "Y") == false)
                    {
                        sbErrorReport.Append("Nominee First Name should not contain pipe or comma |");
                        isUserValidated = false;
                    }
                }
                //Validate the Last Name of Nominee
                if (strNomineeLastName.Length > 0)
                {
                    if (strNomineeLastName.Length > 25)
                    {
                        sbErrorReport.Append(string.Format("Nominee Last Name cannot be of more than {0} characters | ", 25));
                        isUserValidated = false;
                    }
                    else if (GenericMethods.ContainPipeOrComma(strNomineeLastName, "Y") == false)
                    {
                        sbErrorReport.Append("Nominee Last Name should not contain pipe or comma | ");
                        isUserValidated = false;
                    }
                }
                //Validate the DOB of Nominee
                bool blnIsValidNomineeDate = true;
                // blnIsValidNomineeDate is true only when a nominee date is present and passes
                // both checks. An empty date sets it false, so the later minor-nominee check never
                // runs on an empty or rejected date.
                if (strNomineeDOB.Length > 0)
                {
                    if (GenericMethods.IsDate(strNomineeDOB) == false)
                    {
                        sbErrorReport.Append("Nominee Date Of Birth is not in DD/MM/YYYY format | ");
                        blnIsValidNomineeDate = false;
                        isUserValidated = false;
                    }
                    else if (GenericMethods.IsLessThanCurrentDate(strNomineeDOB) == false)
                    {
                        sbErrorReport.Append("Nominee Date Of Birth cannot be greater than or equal to current date | ");
                        blnIsValidNomineeDate = false;
                        isUserValidated = false;
                    }
                }
                else
                {
                    blnIsValidNomineeDate = false;
                }
                //Validate the Address Of Nominee
                if (strNomineeAddress.Length > 300)
                {
                    sbErrorReport.Append("Nominee Address cannot be of more than " + 300 + " characters | ");
                    isUserValidated = false;
                }
                //Validate the Relation Of Nominee
                if (strNomineeRelation.Length > 20)
                {
                    // Nominee Relation and Client Type are only length-capped here, at 20 and 10
                    // characters. The isPMSProductAllowed block makes Client Type mandatory.
                    sbErrorReport.Append("Nominee Relation cannot be of more than " + 20 + " characters | ");
                    isUserValidated = false;
                }

                //Validate the Client Type
                if (strClientType.Length > 10)
                {
                    sbErrorReport.Append("Client Type cannot be of more than " + 10 + " characters | ");
                    isUserValidated = false;
                }

                //Get Product allowed details
                bool isRangerProductAllowed = false, isRIAProductAllowed = false, isPMSProductAllowed = false;
                // GetProductsAllowed sets the three flags from intProductsAllowed through ref
                // parameters. All three start false, so only the flags it sets switch on the
                // product-specific checks below.
                GenericMethods.GetProductsAllowed(intProductsAllowed, ref isRangerProductAllowed, ref isRIAProductAllowed, ref isPMSProductAllowed);

                //Check mandatory fields for RIA and PMS

                if (isPMSProductAllowed || isRIAProductAllowed)
                {
                    bool blnIsEnteredFields = false;
                    if (strDateOfBirth.Length > 0 || strAddress1.Length > 0 || strAddress2.Length > 0 || strCity.Length > 0
                        || strState.Length > 0 || strPinCode.Length > 0 || strPANNo.Length > 0)
                        blnIsEnteredFields = true;

                    //Validation for Date Of Birth
                    if (strDateOfBirth.Length == 0 && blnIsDateOfBirth == false)
                    {
                        // When isPMSProductAllowed or isRIAProductAllowed is set, Date of Birth,
                        // Address1, Address2, City, State, PIN Code and PAN become mandatory. The
                        // blnIsDateOfBirth, blnIsAddress1 and blnIsPAN flags skip a missing
                        // message already written earlier. Address2, City, State and PIN Code have
                        // no such flag because no earlier check requires them.
                        sbErrorReport.Append("Date of Birth is not provided | ");
                        isUserValidated = false;
                        blnIsDateOfBirth = true;
                    }
                    //Validation for Address1
                    if (strAddress1.Length == 0 && blnIsAddress1 == false)
                    {
                        sbErrorReport.Append("Address1 is not provided | ");
                        isUserValidated = false;
                        blnIsAddress1 = true;
                    }
                    //Validation for Address2
                    if (strAddress2.Length == 0)
                    {
                        sbErrorReport.Append("Address2 is not provided | ");
                        isUserValidated = false;
                    }

                    //Validation for City
                    if (strCity.Length == 0)
                    {
                        sbErrorReport.Append("City is not provided | ");
                        isUserValidated = false;
                    }
                    //Validation for State
                    if (strState.Length == 0)
                    {
                        sbErrorReport.Append("State is not provided | ");
                        isUserValidated = false;

                    }
                    //Validation for Pin Code
                    if (strPinCode.Length == 0)
                    {
                        sbErrorReport.Append("PIN Code is not provided | ");
                        isUserValidated = false;
                    }
                    //Validation for PAN
                    if (strPANNo.Length == 0 && blnIsPAN == false)
                    {
                        sbErrorReport.Append("PAN is not provided | ");
                        isUserValidated = false;
                        blnIsPAN = true;
                    }

                }


                if (isRIAProductAllowed)
                {
                    //Validation for Date Of Birth
                    if (strDateOfBirth.Length == 0 && blnIsDateOfBirth == false)
                    {
                        sbErrorReport.Append("Date Of Birth is not provided | ");
                        isUserValidated = false;
                        blnIsDateOfBirth = true;
                        blnIsValidDate = false;

                    }

                    //Validation for Occupation
                    if (strOccupation.Length == 0)
                    {
                        // Occupation and Tax Status become mandatory when isRIAProductAllowed is
                        // set.
                        sbErrorReport.Append("Occupation is not provided | ");
                        isUserValidated = false;
                    }
                    //Validation for Tax Status
                    if (strTaxStatus.Length == 0)
                    {
                        sbErrorReport.Append("Tax Status is not provided | ");
                        isUserValidated = false;
                    }
                    //To validate SI,AS,JO versus the 2nd and 3rd Applicants
                    if (strMFHoldingMode == "SI")
                    {
                        // With holding mode SI, both other applicants must be blank, though a
                        // Form60 status of 0 is still allowed and only 1 is rejected. Each
                        // applicant gets a single message, however many of its fields are filled.
                        if (strSecondAppFirstName.Length > 0 || strSecondAppLastName.Length > 0 || strSecondAppPANNo.Length > 0 || strSecondAppForm60Status == "1")
                        {
                            sbErrorReport.Append("2nd Applicant First Name, Last Name, Pan No and Form60 Submitted should be blank when MF Holding Mode is single | ");
                            isUserValidated = false;
                        }
                        if (strThirdAppFirstName.Length > 0 || strThirdAppLastName.Length > 0 || strThirdAppPANNo.Length > 0 || strThirdAppForm60Status == "1")
                        {
                            sbErrorReport.Append("3rd Applicant First Name, Last Name, Pan No and Form60 Submitted should be blank when MF Holding Mode is single | ");
                            isUserValidated = false;
                        }
                    }
                    else if (strMFHoldingMode == "JO" || strMFHoldingMode == "AS")
                    {
                        // With JO or AS, the second applicant needs at least a first name and a
                        // PAN. A third applicant is optional, but its first name and PAN must be
                        // given together. An empty holding mode matches neither branch, so no
                        // applicant rule applies.
                        if (strSecondAppFirstName == "")
                        {
                            sbErrorReport.Append("Please enter 2nd Applicant First Name | ");
                            isUserValidated = false;
                        }
                        if (strSecondAppPANNo == "")
                        {
                            sbErrorReport.Append("Please enter 2nd Applicant PAN No | ");
                            isUserValidated = false;
                        }
                        if (strThirdAppFirstName.Length > 0)
                        {
                            if (strThirdAppPANNo == "")
                            {
                                sbErrorReport.Append("Please enter 3rd Applicant PAN No | ");
                                isUserValidated = false;
                            }
                        }
                        if (strThirdAppPANNo.Length > 0)
                        {
                            if (strThirdAppFirstName == "")
                            {
                                sbErrorReport.Append("Please enter 3rd Applicant First Name | ");
                                isUserValidated = false;
                            }
                        }
                    }

                    // The gender and minor-investor checks run only when Gender or Father-Husband
                    // Name is filled. blnIsValidDate keeps IsMinorUser away from a date rejected
                    // above. For example, a row with gender M, a valid date for which IsMinorUser
                    // is true, and no guardian columns gets four guardian messages, while gender
                    // NA skips the guardian requirement.
                    if (strGender.Length > 0 || strFatherHusbandName.Length > 0)
                    {
                        if (strGender.Length == 0 && blnIsGender == false)
                        {
                            sbErrorReport.Append("Gender is not provided | ");
                            isUserValidated = false;
                            blnIsGender = true;
                        }
                        if (blnIsValidDate && GenericMethods.IsMinorUser(strDateOfBirth) && !strGender.Equals("NA"))
                        {
                            if (strGuardianFirstName.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian First Name, as Investor/Nominee is minor | ");
                                isUserValidated = false;
                            }
                            if (strGuardianPANNo.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian PAN No, as Investor/Nominee is minor | ");
                                isUserValidated = false;
                            }
                            if (strGuardianDOB.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian DOB, as Investor/Nominee is minor | ");
                                isUserValidated = false;
                            }
                            if (strGuardianAddress.Length == 0)
                            {
                                sbErrorReport.Append("Please enter MF Guardian Address, as Investor/Nominee is minor | ");
                                isUserValidated = false;
                            }
                        }
                    }
                    // A minor nominee requires the same guardian fields. When both the investor
                    // block and this block apply and a guardian field is missing, that field is
                    // reported once by each, so its message appears twice.
                    if (blnIsValidNomineeDate && GenericMethods.IsMinorUser(strNomineeDOB))
                    {
                        if (strGuardianFirstName.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian First Name, as Investor/Nominee is minor | ");
                            isUserValidated = false;
                        }
                        if (strGuardianPANNo.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian PAN No, as Investor/Nominee is minor | ");
                            isUserValidated = false;
                        }
                        if (strGuardianDOB.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian DOB, as Investor/Nominee is minor | ");
                            isUserValidated = false;
                        }
                        if (strGuardianAddress.Length == 0)
                        {
                            sbErrorReport.Append("Please enter MF Guardian Address, as Investor/Nominee is minor| ");
                            isUserValidated = false;
                        }
                    }
                    //Validate the Guardian DOB
                    if (strGuardianDOB.Length != 0 && GenericMethods.IsMinorUser(strGuardianDOB))
                    {
                        // Within this block a guardian must not be a minor: any guardian date for
                        // which IsMinorUser is true is rejected, even when neither investor nor
                        // nominee needs a guardian.
                        sbErrorReport.Append("MF Guardian Date of Birth cannot be less than 18 years of age | ");
                        isUserValidated = false;
                    }

                    //Validate the Karvy Payment Mode
                    if (strKarvyPaymentCode.Length > 15)
                    {
                        // A payment code longer than 15 characters reports only that error and
                        // skips every mode check in the else branch. Traced: mode R with a
                        // 12-character code gets the 11-character message, while the same mode
                        // with a 16-character code gets only the 15-character message.
                        sbErrorReport.Append("Karvy Payment Code cannot be of more than 15 characters | ");
                        isUserValidated = false;
                    }
                    else
                    {
                        // The payment mode must be one of AM, C, D, E, R or N, so an empty mode
                        // fails.
                        if (strKarvyPaymentMode != "AM" && strKarvyPaymentMode != "C" && strKarvyPaymentMode != "D" && strKarvyPaymentMode != "E"
                            && strKarvyPaymentMode != "R" && strKarvyPaymentMode != "N")
                        {
                            sbErrorReport.Append("Karvy Payment Code should be from AM -AutoMapping, C - Cheque, D - Direct Credit, E-ECS, R-RTGS, N-NEFT | ");
                            isUserValidated = false;
                        }
                        // Each mode limits the code differently: R needs 1 to 11 characters, E
                        // needs 1 to 9, N needs at least one, and AM, C and D accept any code up
                        // to 15, including an empty one.
                        if (strKarvyPaymentMode == "R")
                        {
                            if (strKarvyPaymentCode.Length == 0)
                            {
                                sbErrorReport.Append("Karvy Payment Code is not provided for RTGS Mode | ");
                                isUserValidated = false;
                            }
                            else if (strKarvyPaymentCode.Length > 11)
                            {
                                sbErrorReport.Append("Karvy Payment Code for RTGS Mode should be less than or equal to 11 characters | ");
                                isUserValidated = false;
                            }
                        }
                        else if (strKarvyPaymentMode == "E")
                        {
                            if (strKarvyPaymentCode.Length == 0)
                            {
                                sbErrorReport.Append("Karvy Payment Code is not provided for ECS Mode | ");
                                isUserValidated = false;
                            }
                            else if (strKarvyPaymentCode.Length > 9)
                            {
                                sbErrorReport.Append("Karvy Payment Code for ECS Mode should be less than or equal to 9 characters | ");
                                isUserValidated = false;
                            }
                        }
                        else if (strKarvyPaymentMode == "N")
                        {
                            if (strKarvyPaymentCode.Length == 0)
                            {
                                sbErrorReport.Append("Karvy Payment Code is not provided for NEFT Mode | ");
                                isUserValidated = false;
                            }
                        }
                    }
                    //Validate the Other RTA's Payment Mode
                    if (strOtherRTAPaymentMode.Length > 7)
                    {
                        // The other payment mode must be exactly AM or CHEQUE, so an empty value
                        // fails. A value over 7 characters gets only the length message.
                        sbErrorReport.Append("Other RTA's Payment Mode cannot be of more than 7 characters | ");
                        isUserValidated = false;
                    }
                    else
                    {
                        if (strOtherRTAPaymentMode != "AM" && strOtherRTAPaymentMode != "CHEQUE")
                        {
                            sbErrorReport.Append("Other RTA's Payment Code should be from AM - AutoMapping,CHEQUE - Cheque | ");
                            isUserValidated = false;
                        }
                    }

                }


                if (isPMSProductAllowed)
                {
                    // When isPMSProductAllowed is set, Client Type is mandatory, and Gender
                    // becomes mandatory once Father-Husband Name is given. blnIsGender keeps a
                    // gender message already written from repeating.
                    if (strClientType.Length == 0)
                    {
                        sbErrorReport.Append("Client Type is not provided | ");
                        isUserValidated = false;
                    }
                    if (strGender.Length > 0 || strFatherHusbandName.Length > 0)
                    {
                        if (strGender.Length == 0 && blnIsGender == false)
                        {
                            sbErrorReport.Append("Gender is not provided | ");
                            isUserValidated = false;
                            blnIsGender = true;
                        }

                    }
                }

            }

            // The field-level outcome is saved before the OldATMTrader helpers run, because each
            // helper's result overwrites isUserValidated. Traced: the fields pass,
            // ValidateDPDetails returns false and ValidateBankDetails returns true.
            // isUserValidated ends true, but the saved value was cleared by the demat failure, so
            // the check after this block forces the result back to false.
            bool isUserValidatedBeforeUploadCategoryCheck = isUserValidated;
            // Only OldATMTrader rows go through demat and bank validation; CorporateAndRetail rows
            // stop after the field checks.
            if (strSubUploadCatId == Convert.ToString((Int32)AdminUserCategory.OldATMTrader))
            {
                // Validate Demat credentials if available in Bulk User Upload
                isUserValidated = ValidateDPDetails(objUser, drUploadDetails, Convert.ToString((int)AdminUserCategory.OldATMTrader));

                // A helper failure clears the saved outcome, and a helper success never sets it
                // back to true, so a field error found earlier still stands.
                if (!isUserValidated)
                {
                    isUserValidatedBeforeUploadCategoryCheck = isUserValidated;
                }

                //Validate bank details
                isUserValidated = ValidateBankDetails(objUser, drUploadDetails, dcPGProducts);
                if (!isUserValidated)
                {
                    isUserValidatedBeforeUploadCategoryCheck = isUserValidated;
                }
            }
            // For rows of any other category, the saved value equals isUserValidated, so this only
            // changes the result after the helpers have run.
            if (!isUserValidatedBeforeUploadCategoryCheck)
            {
                isUserValidated = false;
            }


            if (isUserValidated == false)
            {
                // Only rejected rows are written to dtUploadResult, and accepted rows leave no
                // record here. The table must already exist with ClientId, GroupId and
                // ErrorMessage columns.
                DataRow drRow = dtUploadResult.NewRow();
                // ClientId and GroupId are copied from the first two cells of the upload row by
                // position, not through the CSVCol names used above, so the upload table's column
                // order matters here.
                drRow["ClientId"] = drUploadDetails[0];
                drRow["GroupId"] = drUploadDetails[1];
                // The message holds everything appended to sbErrorReport during this call, in the
                // order the checks ran.
                drRow["ErrorMessage"] = sbErrorReport.ToString();
                dtUploadResult.Rows.Add(drRow);
            }

            // The return value and the result table agree: false is returned exactly when a result
            // row was added above.
            return isUserValidated;



        }


    }
}
