/*
 * Checks one uploaded row at a time for several bulk-upload kinds (password/PTN reset, user
 * status, user mapping, MF additional details), plus a guardian check that works on plain strings.
 * Each row validator reads cells from a DataRow by the class's column-name constants and starts a
 * fresh sbErrorReport. It runs every field check without stopping early, appending one "message |
 * " entry per failure and clearing a local flag. The reset, status and mapping validators then add
 * one row to the class's dtUploadResult table holding ClientId, GroupId and the joined messages,
 * so that table must already have those columns. The MF validator leaves its messages in
 * sbErrorReport only, and ValidateGuardianDetails stops at the first failure and returns one
 * message through an out parameter.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using System.Text;
using Newtonsoft.Json.Converters;
using Microsoft.Practices.EnterpriseLibrary.Data;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        /// <summary>
        /// To validate reset pwd and ptn details.
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="drUploadDetails"></param>
        /// <returns></returns>
        private bool ValidateResetPwdPTNDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            // bValid starts true and is only ever set to false, so a row passes only if no check
            // below fires. Checks keep running after a failure, so one row reports all its
            // problems at once.
            bool bValid = true;
            String strMessage = string.Empty;
            // A new builder per call keeps the previous row's messages out of this row's report.
            // The field is shared by every validator in the class, so two calls running at once on
            // one instance would mix their messages.
            sbErrorReport = new StringBuilder(string.Empty);

            // Convert.ToString turns a DBNull cell into an empty string, so a missing value falls
            // into the "not provided" branches below instead of throwing.
            String strClientId = Convert.ToString(drUploadDetails[CSVColClientId]);
            String strGroupId = Convert.ToString(drUploadDetails[CSVColGroupId]);
            String strOperationType = Convert.ToString(drUploadDetails[CSVColOperationType]);
            string strSendingMode = Convert.ToString(drUploadDetails[CSVColSendingMode]);

            bool bBroking = true;

            if (bBroking)
            {
                // User Id must be present, at most 10 characters, and pass
                // GenericMethods.IsAlphaAndNumeric. The else-if chain reports only the first rule
                // that fails: for example, an 11-character id gets the length message alone.
                if (strClientId.Length == 0)
                {
                    sbErrorReport.Append("User Id is not provided | ");
                    bValid = false;
                }
                else if (strClientId.Length > 10)
                {
                    sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                    bValid = false;
                }
                else if (!GenericMethods.IsAlphaAndNumeric(strClientId))
                {
                    sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                    bValid = false;
                }
            }

            // Group Id follows the same three rules. Here, though, the alphanumeric test and the
            // branch lookup share the final else, so a 1 to 10 character id can collect both the
            // alphanumeric message and "Invalid Group Id".
            if (strGroupId.Length == 0)
            {
                sbErrorReport.Append("Group Id is not provided | ");
                bValid = false;
            }
            else if (strGroupId.Length > 10)
            {
                sbErrorReport.Append("Group Id cannot be of more than " + 10 + " characters | ");
                bValid = false;
            }
            else
            {
                if (!GenericMethods.IsAlphaAndNumeric(strGroupId))
                {
                    sbErrorReport.Append("Group Id should contain only alphanumeric characters | ");
                    bValid = false;
                }

                // When the admin has a MappedBranches collection, the group id must be one of its
                // keys. With a null collection, any well-formed group id is accepted.
                if (objUser.MappedBranches != null)
                {
                    if (strGroupId.Length > 0 && !objUser.MappedBranches.ContainsKey(strGroupId))
                    {
                        sbErrorReport.Append("Invalid Group Id | ");
                        bValid = false;
                    }
                }
            }

            // Operation Type must be exactly one character that passes IsNumeric and lies in 1..3.
            // For example, "2" passes, "0" and "5" fail the range check, and "12" fails on length
            // before any number is read.
            if (strOperationType.Length == 0)
            {
                sbErrorReport.Append("Opeartion Type is not provided | ");
                bValid = false;
            }
            else if (strOperationType.Length > 1)
            {
                sbErrorReport.Append("Opeartion Type cannot be of more than " + 1 + " characters | ");
                bValid = false;
            }
            else
            {
                // The IsNumeric test comes before the conversion, so a value such as "A" gets its
                // own message and never reaches Convert.ToInt32.
                if (!GenericMethods.IsNumeric(strOperationType))
                {
                    sbErrorReport.Append("Opeartion Type should contain only numeric characters | ");
                    bValid = false;
                }
                else
                {
                    // Only a single-character string that passed IsNumeric gets here, e.g. "3"
                    // converts to 3 and passes the range test.
                    int iOperationType = Convert.ToInt32(strOperationType);
                    if (iOperationType < 1 || iOperationType > 3)
                    {
                        sbErrorReport.Append("Opeartion Type can have values between 1 to 3 | ");
                        bValid = false;
                    }
                }
            }
            // Sending Mode uses the same one-character numeric rule with a wider range, 1..7: "7"
            // passes, while "8" and "0" get the range message.
            if (strSendingMode.Length == 0)
            {
                sbErrorReport.Append("Sending Mode is not provided | ");
                bValid = false;
            }
            else if (strSendingMode.Length > 1)
            {
                sbErrorReport.Append("Sending Mode cannot be of more than " + 1 + " characters | ");
                bValid = false;
            }
            else
            {
                if (!GenericMethods.IsNumeric(strSendingMode))
                {
                    sbErrorReport.Append("Sending Mode should contain only numeric characters | ");
                    bValid = false;
                }
                else
                {
                    Int32 iModeType = Convert.ToInt32(strSendingMode);
                    if (iModeType < 1 || iModeType > 7)
                    {
                        sbErrorReport.Append("Sending Mode can have values between 1 to 7 | ");
                        bValid = false;
                    }
                }
            }

            // Only failing rows are written to dtUploadResult. A valid row adds nothing and is
            // signalled by the true return alone.
            if (!bValid)
            {
                // NewRow builds a row with dtUploadResult's schema. Assigning a column name the
                // table lacks throws, and the row joins the table only at Rows.Add.
                DataRow drUploadResult = dtUploadResult.NewRow();

                // This result row takes ClientId and GroupId from the first two input columns by
                // position, not from the named columns read above, so it depends on the upload's
                // column order.
                drUploadResult["ClientId"] = drUploadDetails[0];
                drUploadResult["GroupId"] = drUploadDetails[1];
                // The stored text is the pipe-separated list built above. For example, an empty
                // user id plus an 11-character group id gives "User Id is not provided | Group Id
                // cannot be of more than 10 characters | ".
                drUploadResult["ErrorMessage"] = sbErrorReport.ToString();

                dtUploadResult.Rows.Add(drUploadResult);
            }

            return bValid;
        }

        /// <summary>
        /// Validate user status details.
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="drUploadDetails"></param>
        /// <returns></returns>
        private bool ValidateUserStatusDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            // Validate Data
            sbErrorReport = new StringBuilder(string.Empty);

            // As in the reset validator, the flag only moves from true to false, and every check
            // runs regardless of earlier failures.
            bool bValid = true;

            // Calling ToString on a DBNull cell gives an empty string, so blank cells reach the
            // "not provided" checks. A column missing from the table would make the indexer throw
            // instead.
            String strClientId = drUploadDetails[CSVColClientId].ToString();
            // Group Id is read only so it can be copied into a failure row; this validator applies
            // no rule to it.
            String strGroupId = drUploadDetails[CSVColGroupId].ToString();
            String strStatus = drUploadDetails["Status"].ToString();

            // User Id uses the same required, max-10 and alphanumeric chain as the reset
            // validator, reporting just the first rule that fails.
            if (strClientId.Length == 0)
            {
                sbErrorReport.Append("User Id is not provided | ");
                bValid = false;
            }
            else if (strClientId.Length > 10)
            {
                sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                bValid = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strClientId))
            {
                sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                bValid = false;
            }

            // Status must be exactly "1" or "2" by ordinal string comparison, so values such as "
            // 1", "01" or "1.0" are rejected even though they look numeric.
            if (strStatus.Length == 0)
            {
                sbErrorReport.Append("Status is not provided | ");
                bValid = false;
            }
            else if (strStatus.Length > 0 && !strStatus.Equals("1") && !strStatus.Equals("2"))
            {
                sbErrorReport.Append("Status should be 1 or 2");
                bValid = false;
            }

            if (!bValid)
            {
                // The failure row uses the values read from the named columns, so blank cells
                // appear as empty strings in the report.
                DataRow drUploadResult = dtUploadResult.NewRow();

                drUploadResult["ClientId"] = strClientId;
                drUploadResult["GroupId"] = strGroupId;
                drUploadResult["ErrorMessage"] = sbErrorReport.ToString();

                dtUploadResult.Rows.Add(drUploadResult);
            }

            return bValid;
        }

        /// <summary>
        /// This method validates Guardian details.
        /// </summary>
        /// <param name="strH1DOB"></param>
        /// <param name="strGuardian_Name"></param>
        /// <param name="strGuardian_PAN"></param>
        /// <param name="strGuardian_DOB"></param>
        /// <param name="_strMsg"></param>
        /// <returns></returns>
        private static bool ValidateGuardianDetails(string strH1DOB, string strGuardian_Name, string strGuardian_PAN, string strGuardian_DOB, out string _strMsg)
        {
            // The message is cleared first so every return path leaves a defined value; on success
            // it stays empty.
            _strMsg = string.Empty;

            // The try wraps all checks, so any exception ends in false with _strMsg still empty.
            // For example, a null argument makes the .Length access throw, and the catch returns
            // false.
            try
            {
                // When all three guardian fields are blank, one combined message is returned
                // instead of the name message alone, telling the user the whole guardian block is
                // missing.
                if (strGuardian_Name.Length == 0 && strGuardian_PAN.Length == 0 && strGuardian_DOB.Length == 0)
                {
                    _strMsg = "Guardian's Details are mandatory, since First Holder is a minor | ";
                    return false;
                }
                else
                {
                    // From here each rule returns at once, in the order name, PAN, date of birth.
                    // At most one problem is reported per call, even if all three fields are
                    // wrong.
                    if (strGuardian_Name.Length == 0)
                    {
                        _strMsg = "Guardian's Name is not provided | ";
                        return false;
                    }
                    else if (!GenericMethods.IsName(strGuardian_Name))
                    {
                        _strMsg = "Guardian's Name " + strGuardian_Name + " should not contain invalid characters | ";
                        return false;
                    }

                    // PAN must be present, exactly 10 characters and alphanumeric. A 9- or
                    // 11-character value fails on length before the alphanumeric test is reached.
                    if (strGuardian_PAN.Length == 0)
                    {
                        _strMsg = "Guardian's PAN No is not provided | ";
                        return false;
                    }
                    if (strGuardian_PAN != "")
                    {
                        if (strGuardian_PAN.Length != 10)
                        {
                            _strMsg = "Guardian's PAN No " + strGuardian_PAN + " should be of 10 characters | ";
                            return false;
                        }
                        else if (!GenericMethods.IsAlphaAndNumeric(strGuardian_PAN))
                        {
                            _strMsg = "Guardian's PAN No " + strGuardian_PAN + " is not alphanumeric | ";
                            return false;
                        }
                    }

                    // Date of birth must be non-empty and pass GenericMethods.IsDate; the message
                    // asks the user for DD/MM/YYYY.
                    if (strGuardian_DOB.Length == 0)
                    {
                        _strMsg = "Guardian's Date Of Birth is not provided";
                        return false;
                    }
                    else if (!GenericMethods.IsDate(strGuardian_DOB))
                    {
                        _strMsg = "Guardian's Date Of Birth is not in DD/MM/YYYY format | ";
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            // Reached only when every check passed and nothing threw.
            return true;
        }
        /// <summary>
        /// Checks one user-mapping row (retail user, dealer or sub-broker, group, MF and IPO
        /// defaults, action). If any rule fails, it records one result row keyed by the retail user
        /// id and group id.
        /// </summary>
        private bool ValidateUserMappingDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            //  Validate Data
            sbErrorReport = new StringBuilder(string.Empty);

            bool bValid = true;

            // The retail user id column, not the client id column, supplies the User Id here. It
            // is also what goes into the ClientId cell of a failure row.
            String strRetailUserId = drUploadDetails[CSVColRetailUserId].ToString();
            String strDealerID = drUploadDetails[CSVColDealerId].ToString();
            String strGroupId = drUploadDetails[CSVColGroupId].ToString();
            String strMFDefault = drUploadDetails[CSVColMFDefault].ToString();
            String strIPODefault = drUploadDetails[CSVColIPODefault].ToString();
            String strAction = drUploadDetails["Action"].ToString();

            // Retail user, dealer and group ids each get the same chain: required, at most 10
            // characters, alphanumeric. Only the first failed rule per field is reported, but all
            // three fields are always checked.
            if (strRetailUserId.Length == 0)
            {
                sbErrorReport.Append("User Id is not provided | ");
                bValid = false;
            }
            else if (strRetailUserId.Length > 10)
            {
                sbErrorReport.Append("User Id cannot be of more than " + 10 + " characters | ");
                bValid = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strRetailUserId))
            {
                sbErrorReport.Append("User Id should contain only alphanumeric characters | ");
                bValid = false;
            }

            if (strDealerID.Length == 0)
            {
                sbErrorReport.Append("Dealer/SubBroker Id is not provided | ");
                bValid = false;
            }
            else if (strDealerID.Length > 10)
            {
                sbErrorReport.Append("Dealer/SubBroker Id cannot be of more than " + 10 + " characters | ");
                bValid = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strDealerID))
            {
                sbErrorReport.Append("Dealer/SubBroker Id should contain only alphanumeric characters | ");
                bValid = false;
            }

            if (strGroupId.Length == 0)
            {
                sbErrorReport.Append("Group Id is not provided | ");
                bValid = false;
            }
            else if (strGroupId.Length > 10)
            {
                sbErrorReport.Append("Group Id cannot be of more than " + 10 + " characters | ");
                bValid = false;
            }
            else if (!GenericMethods.IsAlphaAndNumeric(strGroupId))
            {
                sbErrorReport.Append("Group Id should contain only alphanumeric characters | ");
                bValid = false;
            }

            // MF Default is trimmed before comparison, so " Y " and a blank cell both pass. The
            // comparison is case-sensitive, so "y" or "Yes" are rejected.
            if (strMFDefault.Trim() != "Y" && strMFDefault.Trim() != "N" && strMFDefault.Trim() != "")
            {
                sbErrorReport.Append("MF Default should be either 'Y' or 'N' | ");
                bValid = false;
            }

            // IPO Default follows the same trimmed, case-sensitive Y/N/blank rule.
            if (strIPODefault.Trim() != "Y" && strIPODefault.Trim() != "N" && strIPODefault.Trim() != "")
            {
                sbErrorReport.Append("IPO Default should be either 'Y' or 'N' | ");
                bValid = false;
            }
            // Action is optional, and when present only its length is checked. Any single
            // character, including a space, is accepted.
            if (!String.IsNullOrEmpty(strAction))
            {
                if (strAction.Length > 1)
                {
                    sbErrorReport.Append("Action cannot be of more than " + 1 + " character | ");
                    bValid = false;
                }
            }
            // Failures go to dtUploadResult with the same three columns the other validators use.
            if (!bValid)
            {
                DataRow drUploadResult = dtUploadResult.NewRow();

                drUploadResult["ClientId"] = strRetailUserId;
                drUploadResult["GroupId"] = strGroupId;
                drUploadResult["ErrorMessage"] = sbErrorReport.ToString();

                dtUploadResult.Rows.Add(drUploadResult);
            }
            return bValid;
        }




        /// <summary>
        /// To validate MF Additional details.
        /// </summary>
        /// <param name="objUser"></param>
        /// <param name="drUploadDetails"></param>
        /// <returns></returns>
        private bool ValidateMFAdditionalDetails(AdminUser objUser, DataRow drUploadDetails)
        {
            // Validate Data
            sbErrorReport = new StringBuilder(string.Empty);

            // The flag only moves from true to false, so every rule below runs and each adds its
            // own message.
            bool bValid = true;

            // ToString on the cell and Convert.ToString below both give an empty string for a
            // DBNull cell, so blanks are caught by the length tests.
            String strUserId = drUploadDetails[CSVColUserId].ToString();
            String strGroupId = drUploadDetails[CSVColGroupId].ToString();
            String strAlternateAddress1 = Convert.ToString(drUploadDetails[CSVColAlternateAddress1]);
            String strAlternateAddress2 = Convert.ToString(drUploadDetails[CSVColAlternateAddress2]);
            String strAlternateAddress3 = Convert.ToString(drUploadDetails[CSVColAlternateAddress3]);
            String strAlternateCity = Convert.ToString(drUploadDetails[CSVColAlternateCity]);
            String strState = Convert.ToString(drUploadDetails["State"]);
            String strAlternateCountry = Convert.ToString(drUploadDetails[CSVColAlternateCountry]);
            String strPincode = Convert.ToString(drUploadDetails["Pincode"]);
            string strReserved1 = Convert.ToString(drUploadDetails[CSVColReserved1]);
            string strReserved2 = Convert.ToString(drUploadDetails[CSVColReserved2]);
            string strReserved3 = Convert.ToString(drUploadDetails[CSVColReserved3]);
            string strReserved4 = Convert.ToString(drUploadDetails[CSVColReserved4]);
            string strReserved5 = Convert.ToString(drUploadDetails[CSVColReserved5]);

            // Birth and tax-residence fields come in three sets (J1, J2, G) that the messages call
            // 1, 2 and 3.
            string strPLACENAME_OF_BIRTH_J1 = Convert.ToString(drUploadDetails[CSVColPlaceBirth1]);
            string strCOUNTRY_OF_BIRTH_J1 = Convert.ToString(drUploadDetails[CSVColCountryBirth1]);
            string strTAX_RESIDENCE_J1 = Convert.ToString(drUploadDetails[CSVColTaxRes1]);
            string strTAX_RESIDENCEID_J1 = Convert.ToString(drUploadDetails[CSVColTaxResID1]);

            string strPLACENAME_OF_BIRTH_J2 = Convert.ToString(drUploadDetails[CSVColPlaceBirth2]);
            string strCOUNTRY_OF_BIRTH_J2 = Convert.ToString(drUploadDetails[CSVColCountryBirth2]);
            string strTAX_RESIDENCE_J2 = Convert.ToString(drUploadDetails[CSVColTaxRes2]);
            string strTAX_RESIDENCEID_J2 = Convert.ToString(drUploadDetails[CSVColTaxResID2]);

            string strPLACENAME_OF_BIRTH_G = Convert.ToString(drUploadDetails[CSVColPlaceBirth3]);
            string strCOUNTRY_OF_BIRTH_G = Convert.ToString(drUploadDetails[CSVColCountryBirth3]);
            string strTAX_RESIDENCE_G = Convert.ToString(drUploadDetails[CSVColTaxRes3]);
            string strTAX_RESIDENCEID_G = Convert.ToString(drUploadDetails[CSVColTaxResID3]);

            string strFORM_TYPE = Convert.ToString(drUploadDetails[CSVColFormType]);
            string strCHEQUE_ACC_STATEMENT_ADD = Convert.ToString(drUploadDetails[CSVColCHA4STA]);
            string strSC_FLAG = Convert.ToString(drUploadDetails[CSVColSCFlag]);
            string strNIGO_FLAG = Convert.ToString(drUploadDetails[CSVColNIGOFlag]);

            // Financial fields come in four sets (J1, J2, J3, G). Each has a status, net worth,
            // net date and PEP flag, and the J2, J3 and G sets also carry an occupation code.
            string strFINANCIAL_STATUS_J1 = Convert.ToString(drUploadDetails[CSVColFinStatus1]);
            string strNET_WORTH_J1 = Convert.ToString(drUploadDetails[CSVColNetWorth1]);
            string strNET_DATE_J1 = Convert.ToString(drUploadDetails[CSVColNetDateJ1]);
            string strPEP_FLAG_J1 = Convert.ToString(drUploadDetails[CSVColPEP1]);

            string strFINANCIAL_STATUS_J2 = Convert.ToString(drUploadDetails[CSVColFinStatus2]);
            string strNET_WORTH_J2 = Convert.ToString(drUploadDetails[CSVColNetWorth2]);
            string strNET_DATE_J2 = Convert.ToString(drUploadDetails[CSVColNetDateJ2]);
            string strPEP_FLAG_J2 = Convert.ToString(drUploadDetails[CSVColPEP2]);
            string strOCC_CODE_J2 = Convert.ToString(drUploadDetails[CSVColOCCCOD2]);

            string strFINANCIAL_STATUS_J3 = Convert.ToString(drUploadDetails[CSVColFinStatus3]);
            string strNET_WORTH_J3 = Convert.ToString(drUploadDetails[CSVColNetWorth3]);
            string strNET_DATE_J3 = Convert.ToString(drUploadDetails[CSVColNetDateJ3]);
            string strPEP_FLAG_J3 = Convert.ToString(drUploadDetails[CSVColPEP3]);
            string strOCC_CODE_J3 = Convert.ToString(drUploadDetails[CSVColOCCCOD3]);

            string strFINANCIAL_STATUS_G = Convert.ToString(drUploadDetails[CSVColFinStatusG]);
            string strNET_WORTH_G = Convert.ToString(drUploadDetails[CSVColNetWorthG]);
            string strNET_DATE_G = Convert.ToString(drUploadDetails[CSVColNetDateG]);
            string strPEP_FLAG_G = Convert.ToString(drUploadDetails[CSVColPEPg]);
            string strOCC_CODE_G = Convert.ToString(drUploadDetails[CSVColOCCCODG]);

            string strFOREX_MCS = Convert.ToString(drUploadDetails[CSVColForexMCS]);
            string strGAME_GABLE = Convert.ToString(drUploadDetails[CSVColGameGable]);
            string strLS_ML_PA = Convert.ToString(drUploadDetails[CSVColLSMLPA]);

            string strFH_Exemp_Cat = Convert.ToString(drUploadDetails[CSVColFHExemptCat]);
            string strFH_KRA_Exempt_Number = Convert.ToString(drUploadDetails[CSVColFHKRAExemptNo]);
            string strJH1_Exemp_Cat = Convert.ToString(drUploadDetails[CSVColJH1ExemptCat]);
            string strJH1_KRA_Exempt_Number = Convert.ToString(drUploadDetails[CSVColJH1KRAExemptNo]);
            string strJH2_Exemp_Cat = Convert.ToString(drUploadDetails[CSVColJH2ExemptCat]);
            string strJH2_KRA_Exempt_Number = Convert.ToString(drUploadDetails[CSVColJH2KRAExemptNo]);
            string strG_Exemp_Cat = Convert.ToString(drUploadDetails[CSVColGExemptCat]);
            string strG_KRA_Exempt_Number = Convert.ToString(drUploadDetails[CSVColGKRAExemptNo]);

            string strFHCKycReferenceNO = Convert.ToString(drUploadDetails[CSVColFHCKYCRefNo]);
            string strJH1CKycReferenceNO = Convert.ToString(drUploadDetails[CSVColJH1CKYCRefNo]);
            string strJH2CKycReferenceNO = Convert.ToString(drUploadDetails[CSVColJH2CKYCRefNo]);
            string strGCKycReferenceNO = Convert.ToString(drUploadDetails[CSVColGCKYCRefNo]);

            string strH1Dob = Convert.ToString(drUploadDetails[CSVColJH1DOB]);
            string strH2Dob = Convert.ToString(drUploadDetails[CSVColJH2DOB]);

            // User id and group id are only required here; this validator applies no length or
            // character rule to them.
            if (strUserId.Length == 0)
            {
                sbErrorReport.Append("User id is not provided | ");
                bValid = false;
            }
            if (strGroupId.Length == 0)
            {
                sbErrorReport.Append("Group id is not provided | ");
                bValid = false;
            }
            // Each alternate address line must be 1 to 40 characters. The empty test and the
            // too-long test are separate ifs, but both cannot fire for the same value.
            if (strAlternateAddress1.Length == 0)
            {
                sbErrorReport.Append("Alternate address 1 is not provided | ");
                bValid = false;
            }
            if (strAlternateAddress1.Length > 40)
            {
                sbErrorReport.Append("Alternate Address 1 cannot be of more than " + 40 + " characters | ");
                bValid = false;
            }
            if (strAlternateAddress2.Length == 0)
            {
                sbErrorReport.Append("Alternate address 2 is not provided | ");
                bValid = false;
            }
            if (strAlternateAddress2.Length > 40)
            {
                sbErrorReport.Append("Alternate Address 2 cannot be of more than " + 40 + " characters | ");
                bValid = false;
            }
            if (strAlternateAddress3.Length == 0)
            {
                sbErrorReport.Append("Alternate address 3 is not provided | ");
                bValid = false;
            }
            if (strAlternateAddress3.Length > 40)
            {
                sbErrorReport.Append("Alternate Address 3 cannot be of more than " + 40 + " characters | ");
                bValid = false;
            }
            // City, State and Country must each be present and at most 35 characters.
            if (strAlternateCity.Length == 0)
            {
                sbErrorReport.Append("City is not provided | ");
                bValid = false;
            }
            if (strAlternateCity.Length > 35)
            {
                sbErrorReport.Append("City cannot be of more than " + 35 + " characters | ");
                bValid = false;
            }
            if (strState.Length == 0)
            {
                sbErrorReport.Append("State is not provided | ");
                bValid = false;
            }
            if (strState.Length > 35)
            {
                sbErrorReport.Append("State cannot be of more than " + 35 + " characters | ");
                bValid = false;
            }
            if (strAlternateCountry.Length == 0)
            {
                sbErrorReport.Append("Country is not provided | ");
                bValid = false;
            }
            if (strAlternateCountry.Length > 35)
            {
                sbErrorReport.Append("Country cannot be of more than " + 35 + " characters | ");
                bValid = false;
            }
            // Pin code must be present and at most 35 characters. Only a value within that length
            // goes on to the GenericMethods.IsNumeric test, so an over-long pin code gets the
            // length message alone.
            if (strPincode.Length == 0)
            {
                sbErrorReport.Append("Pin code is not provided | ");
                bValid = false;
            }
            if (strPincode.Length > 35)
            {
                sbErrorReport.Append("PIN Code cannot be of more than " + 35 + " characters | ");
                bValid = false;
            }
            else if (!GenericMethods.IsNumeric(strPincode))
            {
                sbErrorReport.Append("PIN Code should be numeric | ");
                bValid = false;
            }
            // Reserved1 to Reserved5 are optional: a blank value is skipped, and otherwise it may
            // be at most 10 characters.
            if (!strReserved1.Equals(string.Empty))
                if (strReserved1.Length > 10)
                {
                    sbErrorReport.Append("Reserved1 cannot be of more than " + 10 + " characters | ");
                    bValid = false;
                }
            if (!strReserved2.Equals(string.Empty))
                if (strReserved2.Length > 10)
                {
                    sbErrorReport.Append("Reserved2 cannot be of more than " + 10 + " characters | ");
                    bValid = false;
                }
            if (!strReserved3.Equals(string.Empty))
                if (strReserved3.Length > 10)
                {
                    sbErrorReport.Append("Reserved3 cannot be of more than " + 10 + " characters | ");
                    bValid = false;
                }
            if (!strReserved4.Equals(string.Empty))
                if (strReserved4.Length > 10)
                {
                    sbErrorReport.Append("Reserved4 cannot be of more than " + 10 + " characters | ");
                    bValid = false;
                }
            if (!strReserved5.Equals(string.Empty))
                if (strReserved5.Length > 10)
                {
                    sbErrorReport.Append("Reserved5 cannot be of more than " + 10 + " characters | ");
                    bValid = false;
                }

            // Birth and tax fields are optional, with per-field caps: place 60, country 50, tax
            // residence 50, tax residence id 20. The same caps repeat for the J2 and G sets below.
            if (!strPLACENAME_OF_BIRTH_J1.Equals(string.Empty))
                if (strPLACENAME_OF_BIRTH_J1.Length > 60)
                {
                    sbErrorReport.Append("PLACE_BIRTH1 cannot be of more than " + 60 + " characters | ");
                    bValid = false;
                }
            if (!strCOUNTRY_OF_BIRTH_J1.Equals(string.Empty))
                if (strCOUNTRY_OF_BIRTH_J1.Length > 50)
                {
                    sbErrorReport.Append("COUNTRY_BIRTH1 cannot be of more than " + 50 + " characters | ");
                    bValid = false;
                }

            if (!strTAX_RESIDENCE_J1.Equals(string.Empty))
                if (strTAX_RESIDENCE_J1.Length > 50)
                {
                    sbErrorReport.Append("TAX_RES1 cannot be of more than " + 50 + " characters | ");
                    bValid = false;
                }
            if (!strTAX_RESIDENCEID_J1.Equals(string.Empty))
                if (strTAX_RESIDENCEID_J1.Length > 20)
                {
                    sbErrorReport.Append("TAX_RESID1 cannot be of more than " + 20 + " characters | ");
                    bValid = false;
                }

            if (!strPLACENAME_OF_BIRTH_J2.Equals(string.Empty))
                if (strPLACENAME_OF_BIRTH_J2.Length > 60)
                {
                    sbErrorReport.Append("PLACE_BIRTH2 cannot be of more than " + 60 + " characters | ");
                    bValid = false;
                }
            if (!strCOUNTRY_OF_BIRTH_J2.Equals(string.Empty))
                if (strCOUNTRY_OF_BIRTH_J2.Length > 50)
                {
                    sbErrorReport.Append("COUNTRY_BIRTH2 cannot be of more than " + 50 + " characters | ");
                    bValid = false;
                }

            if (!strTAX_RESIDENCE_J2.Equals(string.Empty))
                if (strTAX_RESIDENCE_J2.Length > 50)
                {
                    sbErrorReport.Append("TAX_RES2 cannot be of more than " + 50 + " characters | ");
                    bValid = false;
                }
            if (!strTAX_RESIDENCEID_J2.Equals(string.Empty))
                if (strTAX_RESIDENCEID_J2.Length > 20)
                {
                    sbErrorReport.Append("TAX_RESID2 cannot be of more than " + 20 + " characters | ");
                    bValid = false;
                }

            if (!strPLACENAME_OF_BIRTH_G.Equals(string.Empty))
                if (strPLACENAME_OF_BIRTH_G.Length > 60)
                {
                    sbErrorReport.Append("PLACE_BIRTH3 cannot be of more than " + 60 + " characters | ");
                    bValid = false;
                }
            if (!strCOUNTRY_OF_BIRTH_G.Equals(string.Empty))
                if (strCOUNTRY_OF_BIRTH_G.Length > 50)
                {
                    sbErrorReport.Append("COUNTRY_BIRTH3 cannot be of more than " + 50 + " characters | ");
                    bValid = false;
                }

            if (!strTAX_RESIDENCE_G.Equals(string.Empty))
                if (strTAX_RESIDENCE_G.Length > 50)
                {
                    sbErrorReport.Append("TAX_RES3 cannot be of more than " + 50 + " characters | ");
                    bValid = false;
                }
            if (!strTAX_RESIDENCEID_G.Equals(string.Empty))
                if (strTAX_RESIDENCEID_G.Length > 20)
                {
                    sbErrorReport.Append("TAX_RESID3 cannot be of more than " + 20 + " characters | ");
                    bValid = false;
                }

            // Form type (up to 20) and the CHA_4_STA value (up to 60) are optional and checked
            // only for length.
            if (!strFORM_TYPE.Equals(string.Empty))
                if (strFORM_TYPE.Length > 20)
                {
                    sbErrorReport.Append("FORM_TYPE cannot be of more than " + 20 + " characters | ");
                    bValid = false;
                }
            if (!strCHEQUE_ACC_STATEMENT_ADD.Equals(string.Empty))
                if (strCHEQUE_ACC_STATEMENT_ADD.Length > 60)
                {
                    sbErrorReport.Append("CHA_4_STA cannot be of more than " + 60 + " characters | ");
                    bValid = false;
                }

            // When given, SC and NIGO flags must be exactly "Y" or "N". Unlike the defaults in the
            // mapping validator, nothing is trimmed, so "Y " or "y" fails.
            if (strSC_FLAG.Length > 0)
            {
                if (strSC_FLAG != "Y" && strSC_FLAG != "N")
                {
                    sbErrorReport.Append("SC Flag should be 'Y' or 'N' | ");
                    bValid = false;
                }
            }

            if (strNIGO_FLAG.Length > 0)
            {
                if (strNIGO_FLAG != "Y" && strNIGO_FLAG != "N")
                {
                    sbErrorReport.Append("NIGO Flag should be 'Y' or 'N' | ");
                    bValid = false;
                }
            }

            // Financial status is optional and capped at 30 characters.
            if (strFINANCIAL_STATUS_J1.Length > 0)
            {
                if (strFINANCIAL_STATUS_J1.Length > 30)
                {
                    sbErrorReport.Append("Fin_status1 cannot be of more than " + 30 + " characters | ");
                    bValid = false;
                }
            }

            // Net worth is checked only for length (max 25), not for being a number.
            if (strNET_WORTH_J1.Length > 0)
            {
                if (strNET_WORTH_J1.Length > 25)
                {
                    sbErrorReport.Append("Net_worth1 cannot be of more than " + 25 + " characters | ");
                    bValid = false;
                }
            }

            // TryParseExact with "MM/dd/yyyy" and the invariant culture needs month first, with
            // two digits each for month and day. "03/15/2020" parses, while "15/03/2020" (no month
            // 15) and "3/15/2020" fail.
            if (strNET_DATE_J1.Length > 0)
            {
                DateTime dtNET_DATE_J1;
                bool isValidDate = DateTime.TryParseExact(strNET_DATE_J1, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtNET_DATE_J1);
                if (!isValidDate)
                {
                    sbErrorReport.Append("NETDATE_J1 is not in MM/dd/YYYY format | ");
                    bValid = false;
                }
                else if (dtNET_DATE_J1 > DateTime.Now.Date)
                {
                    sbErrorReport.Append("NETDATE_J1 cannot be greater than or equal to current date | ");
                    bValid = false;
                }
            }

            // The PEP flag is optional; when given it must be exactly "Y", "N" or "R",
            // case-sensitive.
            if (strPEP_FLAG_J1.Length > 0)
            {
                if (strPEP_FLAG_J1 != "Y" && strPEP_FLAG_J1 != "N" && strPEP_FLAG_J1 != "R")
                {
                    sbErrorReport.Append("PEP1 Flag should be 'Y' or 'N' or 'R' | ");
                    bValid = false;
                }
            }

            if (strFINANCIAL_STATUS_J2.Length > 0)
            {
                if (strFINANCIAL_STATUS_J2.Length > 30)
                {
                    sbErrorReport.Append("Fin_status2 cannot be of more than " + 30 + " characters | ");
                    bValid = false;
                }
            }

            if (strNET_WORTH_J2.Length > 0)
            {
                if (strNET_WORTH_J2.Length > 25)
                {
                    sbErrorReport.Append("Net_worth2 cannot be of more than " + 25 + " characters | ");
                    bValid = false;
                }
            }

            // The J2 net date follows the same exact-format and no-future-date rule as J1.
            if (strNET_DATE_J2.Length > 0)
            {
                DateTime dtNET_DATE_J2;
                bool isValidDate = DateTime.TryParseExact(strNET_DATE_J2, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtNET_DATE_J2);
                if (!isValidDate)
                {
                    sbErrorReport.Append("NETDATE_J2 is not in MM/dd/YYYY format | ");
                    bValid = false;
                }
                else if (dtNET_DATE_J2 > DateTime.Now.Date)
                {
                    sbErrorReport.Append("NETDATE_J2 cannot be greater than or equal to current date | ");
                    bValid = false;
                }
            }

            if (strPEP_FLAG_J2.Length > 0)
            {
                if (strPEP_FLAG_J2 != "Y" && strPEP_FLAG_J2 != "N" && strPEP_FLAG_J2 != "R")
                {
                    sbErrorReport.Append("PEP2 Flag should be 'Y' or 'N' or 'R' | ");
                    bValid = false;
                }
            }

            // A nonblank occupation code is passed to ValidateOccupation, and a false result adds
            // a message; blank codes skip the call.
            if (strOCC_CODE_J2.Length > 0)
            {

                if (!ValidateOccupation(strOCC_CODE_J2))
                {
                    sbErrorReport.Append("OCC_COD2 is not valid");
                    bValid = false;
                }

            }

            if (strFINANCIAL_STATUS_J3.Length > 0)
            {
                if (strFINANCIAL_STATUS_J3.Length > 30)
                {
                    sbErrorReport.Append("Fin_status3 cannot be of more than " + 30 + " characters | ");
                    bValid = false;
                }
            }

            if (strNET_WORTH_J3.Length > 0)
            {
                if (strNET_WORTH_J3.Length > 25)
                {
                    sbErrorReport.Append("Net_worth3 cannot be of more than " + 25 + " characters | ");
                    bValid = false;
                }
            }

            // The J3 net date uses the same parse format and future-date test.
            if (strNET_DATE_J3.Length > 0)
            {
                DateTime dtNET_DATE_J3;
                bool isValidDate = DateTime.TryParseExact(strNET_DATE_J3, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtNET_DATE_J3);
                if (!isValidDate)
                {
                    sbErrorReport.Append("NETDATE_J3 is not in MM/dd/YYYY format | ");
                    bValid = false;
                }
                else if (dtNET_DATE_J3 > DateTime.Now.Date)
                {
                    sbErrorReport.Append("NETDATE_J3 cannot be greater than or equal to current date | ");
                    bValid = false;
                }
            }

            if (strPEP_FLAG_J3.Length > 0)
            {
                if (strPEP_FLAG_J3 != "Y" && strPEP_FLAG_J3 != "N" && strPEP_FLAG_J3 != "R")
                {
                    sbErrorReport.Append("PEP3 Flag should be 'Y' or 'N' or 'R' | ");
                    bValid = false;
                }
            }

            if (strOCC_CODE_J3.Length > 0)
            {
                if (!ValidateOccupation(strOCC_CODE_J3))
                {
                    sbErrorReport.Append("OCC_COD3 is not valid");
                    bValid = false;
                }
            }

            if (strFINANCIAL_STATUS_G.Length > 0)
            {
                if (strFINANCIAL_STATUS_G.Length > 30)
                {
                    sbErrorReport.Append("Fin_statusG cannot be of more than " + 30 + " characters | ");
                    bValid = false;
                }
            }

            if (strNET_WORTH_G.Length > 0)
            {
                if (strNET_WORTH_G.Length > 25)
                {
                    sbErrorReport.Append("Net_worthG cannot be of more than " + 25 + " characters | ");
                    bValid = false;
                }
            }

            // The G net date uses the same parse format and future-date test.
            if (strNET_DATE_G.Length > 0)
            {
                DateTime dtNET_DATE_G;
                bool isValidDate = DateTime.TryParseExact(strNET_DATE_G, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtNET_DATE_G);
                if (!isValidDate)
                {
                    sbErrorReport.Append("NETDATE_G is not in MM/dd/YYYY format | ");
                    bValid = false;
                }
                else if (dtNET_DATE_G > DateTime.Now.Date)
                {
                    sbErrorReport.Append("NETDATE_G cannot be greater than or equal to current date | ");
                    bValid = false;
                }
            }

            if (strPEP_FLAG_G.Length > 0)
            {
                if (strPEP_FLAG_G != "Y" && strPEP_FLAG_G != "N" && strPEP_FLAG_G != "R")
                {
                    sbErrorReport.Append("PEPg Flag should be 'Y' or 'N' or 'R' | ");
                    bValid = false;
                }
            }

            if (strOCC_CODE_G.Length > 0)
            {
                if (!ValidateOccupation(strOCC_CODE_G))
                {
                    sbErrorReport.Append("OCC_CODG is not valid");
                    bValid = false;
                }
            }

            // Forex_MCS, GAME_GABLE and LS_ML_PA are optional flags that, when given, must be
            // exactly "Y" or "N".
            if (strFOREX_MCS.Length > 0)
            {
                if (strFOREX_MCS != "Y" && strFOREX_MCS != "N")
                {
                    sbErrorReport.Append("Forex_MCS Flag should be 'Y' or 'N' | ");
                    bValid = false;
                }
            }

            if (strGAME_GABLE.Length > 0)
            {
                if (strGAME_GABLE != "Y" && strGAME_GABLE != "N")
                {
                    sbErrorReport.Append("GAME_GABLE value should be 'Y' or 'N' | ");
                    bValid = false;
                }
            }

            if (strLS_ML_PA.Length > 0)
            {
                if (strLS_ML_PA != "Y" && strLS_ML_PA != "N")
                {
                    sbErrorReport.Append("LS_ML_PA value should be 'Y' or 'N' | ");
                    bValid = false;
                }
            }

            // Exemption categories are matched as whole strings with Enumerable.Contains, so only
            // the two-digit forms "01" to "08" pass; "1", "09" or " 01" fail. Blank values never
            // reach this list, because each check below first requires a nonblank value.
            string[] arrExemp_Cat = new string[]
            {
                string.Empty, "01", "02", "03",
                "04", "05", "06", "07",
                "08"
            };
            // The FH, JH1, JH2 and G exemption categories are each checked against the same list,
            // each adding its own message on failure.
            if (strFH_Exemp_Cat.Length > 0)
            {
                if (!arrExemp_Cat.Contains(strFH_Exemp_Cat))
                {
                    sbErrorReport.Append("FHExemptCat value should be '01', '02', '03', '04', '05', '06', '07' and '08'");
                    bValid = false;
                }
            }
            if (strJH1_Exemp_Cat.Length > 0)
            {
                if (!arrExemp_Cat.Contains(strJH1_Exemp_Cat))
                {
                    sbErrorReport.Append("JH1ExemptCat value should be '01', '02', '03', '04', '05', '06', '07' and '08'");
                    bValid = false;
                }
            }
            if (strJH2_Exemp_Cat.Length > 0)
            {
                if (!arrExemp_Cat.Contains(strJH2_Exemp_Cat))
                {
                    sbErrorReport.Append("JH2ExemptCat value should be '01', '02', '03', '04', '05', '06', '07' and '08'");

                    bValid = false;
                }
            }
            if (strG_Exemp_Cat.Length > 0)
            {
                if (!arrExemp_Cat.Contains(strG_Exemp_Cat))
                {
                    sbErrorReport.Append("GExemptCat value should be '01', '02', '03', '04', '05', '06', '07' and '08'");

                    bValid = false;
                }
            }

            // This validator only returns the flag: it adds no row to dtUploadResult. Its messages
            // stay in sbErrorReport until the next validator call replaces the builder.
            return bValid;
        }

    }
}
