/*
 * Checks a user's mutual fund order details and single rows of bulk upload files.
 * ValidateUserMFDetails reads the user's own state (name, address, PAN, guardian, bank list, DP
 * list, exchange permissions and the first row of dtAdditionalMFDetails). It returns a
 * GenericResponse that gathers one message per failed check instead of stopping at the first
 * failure. ValidateDetails picks a per-type row validator from the upload type string. When a row
 * fails, it copies key columns and the text in sbErrorReport into a new row of dtUploadResult.
 * ValidateBankDetails is one of those validators: it fills sbErrorReport and the failure counters
 * that ValidateDetails and the wider upload flow then read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVETRO.GenericBL;
using LORVETRO.ConstantsBL;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Text;
using System.Linq;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        /// <summary>
        /// Validates a mutual fund order for this user and returns every failed check as a message
        /// on one response. An optional IPO/MF gate runs first. The other checks run only if
        /// ResponseStatus is still true after it, so a gate failure returns just that message.
        /// Exchange mode 1 checks applicant, guardian and bank data. Other modes check allocation,
        /// exchange permission bits and KYC. Any mode with allocation "D" checks the default DP.
        /// For some RTA codes, a first purchase also needs extra personal fields from
        /// dtAdditionalMFDetails.
        /// </summary>
        public GenericResponse ValidateUserMFDetails(int intExchangeMode, string strBankAccountNo, string strBankId, string strAllocationMode, string strClientBeneficiaryId, string strRTACode, string strTransactionType, int intInstallmentId, bool IsRTADirectTransferModePurAndSIP, string strEnteredBy)
        {
            // Each failing check below sets ResponseStatus to false and adds a message, so a
            // caller sees all problems in one pass rather than only the first.
            GenericResponse objRetVal = new GenericResponse();

            // C# concatenation treats a null part as empty, so when both names are null or empty
            // this yields " ". That is why the check further down trims before testing for empty.
            string strFormattedUserName = FirstName + " " + LastName;
            // Three blank address lines give "  " (two spaces). After trimming this is empty, so
            // the address-missing message is raised.
            string strFormattedAddress = strAddressLine1 + " " + strAddressLine2 + " " + strAddressLine3;

            // The gate is skipped when the config value is "NO VALIDATIONS", compared
            // case-insensitively through ToUpper. The uppercased value is also what gets passed to
            // the check.
            if(GenericConfigManager.VALIDATE_IPO_MF_ORDERS.ToUpper() != "NO VALIDATIONS")
            {
                // The gate runs only when this flag is false. It also runs only when someone other
                // than the user entered the order (strEnteredBy differs from UserId).
                if(!this.bMFIPOOrdersValidationStatus)
                {
                    if (UserId != strEnteredBy)
                    {
                        // This assigns rather than ANDs the result into ResponseStatus. The
                        // outcome of this call therefore decides whether any of the later checks
                        // run.
                        objRetVal.ResponseStatus = ValidationforIPOMFordersfromWebAdminDealer(Convert.ToInt32(this.UserUniqueId), GenericConfigManager.VALIDATE_IPO_MF_ORDERS.ToUpper());
                        if (!objRetVal.ResponseStatus)
                        {
                            // The gate's only message. The block at the next test is skipped
                            // whenever this is added.
                            objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("WA373"));
                        }
                    }
                }
            }

            // All remaining checks are nested here, so they run only when ResponseStatus is true
            // at this point.
            if (objRetVal.ResponseStatus)
            {
                // Mode 1 runs the applicant, guardian and bank checks. Every other mode runs the
                // allocation, permission-bit and KYC checks in the else branch.
                if (intExchangeMode == 1)
                {
                    // Check if User exchange is allowed or not
                    if (intExchangeMode == Convert.ToInt32("1") && (! Convert.ToBoolean(MFExchangeAllowed & 1)))
                    {
                        // MFExchangeAllowed is a bit mask with one bit per mode: value 1 for mode
                        // 1, 2 for mode 2, 4 for mode 3. This branch is reached when bit 1 is
                        // clear, for example MFExchangeAllowed = 6 (6 & 1 = 0).
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF239"));
                    }

                    // Applicant
                    if (string.IsNullOrEmpty(strFormattedUserName.Trim()))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                    }

                    if (string.IsNullOrEmpty(strFormattedAddress.Trim()))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF48"));
                    }
                    // City, PIN code and PAN are tested as stored, without trimming. Unlike the
                    // name and address above, a whitespace-only value counts as present here.
                    if (string.IsNullOrEmpty(strCity))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF49"));
                    }
                    if (string.IsNullOrEmpty(strPINCode))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF50"));
                    }
                    if (string.IsNullOrEmpty(strPANNo))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF52"));
                    }

                    //Guardian
                    if (strGender.Trim().Length != 0 && strGender != "NA")
                    {
                        // Guardian checks apply only when strGender is non-blank and not "NA".
                        // Within them the date of birth is tested in order: format, then before
                        // today, then minor. The else-if chain reports only the first of these
                        // that fails. A guardian name and PAN are demanded only when IsMinorUser
                        // says the date belongs to a minor.
                        if (!string.IsNullOrEmpty(strDOB))
                        {
                            if (!GenericMethods.IsDate(strDOB))
                            {
                                objRetVal.ResponseStatus = false;
                                objRetVal.Messages.Add("Guardian's Date Of Birth is not in DD/MM/YYYY format ");
                            }
                            else if (!GenericMethods.IsLessThanCurrentDate(strDOB))
                            {
                                objRetVal.ResponseStatus = false;
                                objRetVal.Messages.Add("Guardian's Date Of Birth cannot be greater than or equal to current date ");
                            }
                            else if (GenericMethods.IsMinorUser(strDOB))
                            {
                                // The name fails only when both first and last name are empty.
                                // Either one alone is enough to pass.
                                if (string.IsNullOrEmpty(this.objMFGuardian.ApplicantFirstName) && string.IsNullOrEmpty(this.objMFGuardian.ApplicantLastName))
                                {
                                    objRetVal.ResponseStatus = false;
                                    objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF54"));
                                }

                                if (string.IsNullOrEmpty(this.objMFGuardian.ApplicantPANNo))
                                {
                                    objRetVal.ResponseStatus = false;
                                    objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF55"));
                                }

                            }
                        }
                        else
                        {
                            objRetVal.ResponseStatus = false;
                            // Raised when guardian checks apply but strDOB is null or empty.
                            objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF56"));
                        }
                    }

                    // Starts as an empty UserBank, so the account-number check below still has an
                    // object to inspect when BankDetails is null.
                    UserBank objSelectedBank = new UserBank();

                    if (BankDetails != null)
                    {
                        if (IsRTADirectTransferModePurAndSIP)
                        {
                            // In direct-transfer mode, a bank matches if either the id or the
                            // account number equals the one passed in. List.Find returns the first
                            // match in list order, or null when nothing matches.
                            objSelectedBank = BankDetails.Find(delegate (UserBank objUserBank)
                                    { return ((objUserBank.BankId == strBankId || objUserBank.AccountNo == strBankAccountNo)); });
                        }
                        else
                        {
                            // Outside direct-transfer mode, the first default bank whose
                            // ProductType is "8" or "0" is used. The ids passed in are ignored.
                            objSelectedBank = BankDetails.Find(delegate (UserBank objUserBank) { return((objUserBank.ProductType == "8" && objUserBank.IsDefault) || (objUserBank.ProductType == "0" && objUserBank.IsDefault)); });
                        }
                    }

                    // Find returned null, so no bank matched. Replacing it with an empty UserBank
                    // lets the next check report the missing account instead of throwing.
                    if (objSelectedBank == null) objSelectedBank = new UserBank();

                    if (string.IsNullOrEmpty(objSelectedBank.AccountNo))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF14"));
                    }

                }
                else
                {
                    if (intExchangeMode == Convert.ToInt32("3"))
                    {
                        // For mode 3, allocation "D" is refused when BSETransactionMode is 1, and
                        // "P" is refused when it is 0. Both cases raise the same message code.
                        if (strAllocationMode == "D" && BSETransactionMode == 1)
                        {
                            objRetVal.ResponseStatus = false;
                            objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF250"));
                        }
                        if (strAllocationMode == "P" && BSETransactionMode == 0)
                        {
                            objRetVal.ResponseStatus = false;
                            objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF250"));
                        }
                    }
                    // Bit 4 of the mask governs mode 3 and bit 2 governs mode 2. With
                    // MFExchangeAllowed = 5: 5 & 4 = 4, so mode 3 is allowed; 5 & 2 = 0, so mode 2
                    // is refused.
                    if (intExchangeMode == Convert.ToInt32("3") && !Convert.ToBoolean(MFExchangeAllowed & 4))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF207"));
                    }
                    if (intExchangeMode == Convert.ToInt32("2") && !Convert.ToBoolean(MFExchangeAllowed & 2))
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF208"));
                    }
                    // KYC completion is checked only for modes other than 1.
                    if(! this.IsKYCCompleted)
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF146"));
                    }
                }

                // DP checks apply to allocation "D" in every exchange mode. Only the DP marked
                // IsDefaultDP in ClientDPList is considered.
                if (strAllocationMode == "D")
                {
                    IPODPDetails objIPODPDetails = new IPODPDetails();
                    if (ClientDPList != null)
                    {
                        objIPODPDetails = ClientDPList.Find(delegate (IPODPDetails objDP) { return objDP.IsDefaultDP; });
                    }
                    // Find returns null when no DP is flagged default. An empty IPODPDetails then
                    // stands in for it so the field checks run.
                    if (objIPODPDetails == null) objIPODPDetails = new IPODPDetails();
                    // Beneficiary id, DP id and DP type must all be non-empty. Otherwise the
                    // single message for a missing DP is raised and the beneficiary comparison is
                    // skipped.
                    if (objIPODPDetails.ClientBeneficiaryId.Length == 0 ||
                        objIPODPDetails.DPId.Length == 0 ||
                        objIPODPDetails.DPType.Length == 0)
                    {
                        objRetVal.ResponseStatus = false;
                        objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF148"));
                    }
                    else
                    {
                        // A caller-supplied beneficiary id is optional. When it is non-blank it
                        // must equal the stored one exactly: the comparison is case-sensitive and
                        // does not trim the value, so " 123" does not match "123".
                        if (strClientBeneficiaryId.Trim().Length != 0 && strClientBeneficiaryId != objIPODPDetails.ClientBeneficiaryId)
                        {
                            objRetVal.ResponseStatus = false;
                            objRetVal.Messages.Add(MsgManager.GetMsgCodeValue("MF209"));
                        }
                    }

                }

                #region New check KARVY/FRANKLIN

                // Starts true and is set false by any missing field. Each missing field's label is
                // added to missingfields so the failure produces one combined message.
                bool blPurchaseSIPNFOValidateStatus = true;
                bool blfranklinMFPurchaseOldValidateStatus = false;
                bool blkarvyMFPurchaseOldValidateStatus = false;
                List<string> missingfields = new List<string>();

                // Each flag is set only when strRTACode equals its literal exactly
                // (case-sensitive) and the matching old-flow config value is "OFF". One code
                // cannot equal both literals, so at most one flag is true.
                if (!string.IsNullOrEmpty(strRTACode))
                {
                    if (strRTACode.Equals("FRANKLIN") && MFConfigManager.MF_FRANKLIN_OLD == "OFF")
                    {
                        // A trace entry written to the error log each time this branch is taken.
                        ErrorLog.WriteLog("User.cs", "ValidateUserMFDetails", "step 31    inside  if (strRTACode.Equals(MFConstants.C_S_RTACODE_FRANKLIN_TEXT) && MFConfigManager.MF_FRANKLIN_OLD == MFConstants.C_S_OFF)");
                        blfranklinMFPurchaseOldValidateStatus = true;
                    }

                    if (strRTACode.Equals("KARVY") && MFConfigManager.MF_KARVY_OLD == "OFF")
                    {
                        ErrorLog.WriteLog("User.cs", "ValidateUserMFDetails", "step 3    inside   if (strRTACode.Equals(MFConstants.C_S_RTACODE_KARVY_TEXT) && MFConfigManager.MF_KARVY_OLD == MFConstants.C_S_OFF)");
                        blkarvyMFPurchaseOldValidateStatus = true;
                    }
                }

                // The extra field checks run only in exchange mode 1 and only for a lump purchase
                // ("P") or the first SIP installment. A SIP with intInstallmentId 2, for example,
                // skips them all. One of the two RTA flags must also be set.
                if (intExchangeMode == 1 &&
                    (strTransactionType == "P" || (strTransactionType == "SIP" && intInstallmentId == 1)) && (blfranklinMFPurchaseOldValidateStatus || blkarvyMFPurchaseOldValidateStatus))
                {
                    // Only the first row of dtAdditionalMFDetails is read. An empty table goes to
                    // the else branch and fails the check.
                    if (dtAdditionalMFDetails.Rows.Count > 0)
                    {
                        DataRow dr = null;
                        dr = dtAdditionalMFDetails.Rows[0];

                        // Birth and tax-residence fields are required for tax status "I" under the
                        // blfranklin flag. Convert.ToString turns DBNull into an empty string, so
                        // database nulls count as missing. Note that each column is read before
                        // any holding-mode test, so every column named here must exist in the
                        // table.
                        if (blfranklinMFPurchaseOldValidateStatus && TaxStatusType.Trim() == "I")
                        {
                            string placeBirth1 = Convert.ToString(dr[DBColPlaceBirth1]);
                            string countryBirth1 = Convert.ToString(dr[DBColCountryBirth1]);
                            string taxRes1 = Convert.ToString(dr[DBColTaxRes1]);
                            string taxResID1 = Convert.ToString(dr[DBColTaxResID1]);

                            if (string.IsNullOrEmpty(placeBirth1.Trim()))
                            {
                                missingfields.Add(CSVColPlaceBirth1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (string.IsNullOrEmpty(countryBirth1.Trim()))
                            {
                                missingfields.Add(CSVColCountryBirth1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (string.IsNullOrEmpty(taxRes1.Trim()))
                            {
                                missingfields.Add(CSVColTaxRes1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (string.IsNullOrEmpty(taxResID1.Trim()))
                            {
                                missingfields.Add(CSVColTaxResID1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }

                            // Second-applicant fields are required only when strMFHoldingMode is
                            // "JO" or "AS".
                            if (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS"))
                            {
                                string placeBirth2 = Convert.ToString(dr[DBColPlaceBirth2]);
                                string countryBirth2 = Convert.ToString(dr[DBColCountryBirth2]);
                                string taxRes2 = Convert.ToString(dr[DBColTaxRes2]);
                                string taxResID2 = Convert.ToString(dr[DBColTaxResID2]);

                                if (string.IsNullOrEmpty(placeBirth2.Trim()))
                                {
                                    missingfields.Add(CSVColPlaceBirth2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(countryBirth2.Trim()))
                                {
                                    missingfields.Add(CSVColCountryBirth2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(taxRes2.Trim()))
                                {
                                    missingfields.Add(CSVColTaxRes2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(taxResID2.Trim()))
                                {
                                    missingfields.Add(CSVColTaxResID2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }

                            if (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS"))
                            {
                                string placeBirth3 = Convert.ToString(dr[DBColPlaceBirth3]);
                                string countryBirth3 = Convert.ToString(dr[DBColCountryBirth3]);
                                string taxRes3 = Convert.ToString(dr[DBColTaxRes3]);
                                string taxResID3 = Convert.ToString(dr[DBColTaxResID3]);

                                // Third-applicant fields are required only when the holding mode
                                // is "JO" or "AS" and MFThirdApplicant has a first name.
                                if (!string.IsNullOrEmpty(MFThirdApplicant.ApplicantFirstName))
                                {
                                    if (string.IsNullOrEmpty(placeBirth3.Trim()))
                                    {
                                        missingfields.Add(CSVColPlaceBirth3);
                                        blPurchaseSIPNFOValidateStatus = false;
                                    }
                                    if (string.IsNullOrEmpty(countryBirth3.Trim()))
                                    {
                                        missingfields.Add(CSVColCountryBirth3);
                                        blPurchaseSIPNFOValidateStatus = false;
                                    }
                                    if (string.IsNullOrEmpty(taxRes3.Trim()))
                                    {
                                        missingfields.Add(CSVColTaxRes3);
                                        blPurchaseSIPNFOValidateStatus = false;
                                    }
                                    if (string.IsNullOrEmpty(taxResID3.Trim()))
                                    {
                                        missingfields.Add(CSVColTaxResID3);
                                        blPurchaseSIPNFOValidateStatus = false;
                                    }
                                }
                            }
                        }

                        if (strRTACode.Equals("FRANKLIN") && MFConfigManager.MF_FRANKLIN_OLD == "OFF")
                        {
                            // Form fields for the same RTA code and config state. Form type is
                            // always required. The SC flag is required for tax status "I" and the
                            // NIGO flag for "NI", so any other tax status needs neither.
                            string formType = Convert.ToString(dr[DBColFormType]);
                            string formChaSta = Convert.ToString(dr[DBColCHA4STA]);
                            string formSCFlag = Convert.ToString(dr[DBColSCFlag]);
                            string formNIGOFlag = Convert.ToString(dr[DBColNIGOFlag]);

                            if (string.IsNullOrEmpty(formType.Trim()))
                            {
                                missingfields.Add(CSVColFormType);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (TaxStatusType.Trim().Equals("I"))
                            {
                                if (string.IsNullOrEmpty(formSCFlag.Trim()))
                                {
                                    missingfields.Add(CSVColSCFlag);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                            if (TaxStatusType.Trim().Equals("NI"))
                            {
                                if (string.IsNullOrEmpty(formNIGOFlag.Trim()))
                                {
                                    missingfields.Add(CSVColNIGOFlag);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                        }

                        #region Franklin & Karvy old logic check

                        // && binds tighter than ||, so this block runs when the code is "FRANKLIN"
                        // with its old flow OFF, or when the blkarvy flag is set. It requires
                        // financial status, net worth and PEP for applicant 1. It requires them
                        // for applicants 2 and 3 under the same holding-mode and first-name rules
                        // used above, and for the guardian when the user is a minor.
                        if (strRTACode.Equals("FRANKLIN") && MFConfigManager.MF_FRANKLIN_OLD == "OFF" || blkarvyMFPurchaseOldValidateStatus)
                        {
                            string finStatus1 = Convert.ToString(dr[DBColFinStatus1]);
                            string netWorth1 = Convert.ToString(dr[DBColNetWorth1]);
                            string PEP1 = Convert.ToString(dr[DBColPEP1]);
                            if (string.IsNullOrEmpty(finStatus1.Trim()))
                            {
                                missingfields.Add(CSVColFinStatus1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (string.IsNullOrEmpty(netWorth1.Trim()))
                            {
                                missingfields.Add(CSVColNetWorth1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (string.IsNullOrEmpty(PEP1.Trim()))
                            {
                                missingfields.Add(CSVColPEP1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            string finStatus2 = Convert.ToString(dr[DBColFinStatus2]);
                            string netWorth2 = Convert.ToString(dr[DBColNetWorth2]);
                            string PEP2 = Convert.ToString(dr[DBColPEP2]);
                            if (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS"))
                            {
                                if (string.IsNullOrEmpty(finStatus2.Trim()))
                                {
                                    missingfields.Add(CSVColFinStatus2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(netWorth2.Trim()))
                                {
                                    missingfields.Add(CSVColNetWorth2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(PEP2.Trim()))
                                {
                                    missingfields.Add(CSVColPEP2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                            string finStatus3 = Convert.ToString(dr[DBColFinStatus3]);
                            string netWorth3 = Convert.ToString(dr[DBColNetWorth3]);
                            string PEP3 = Convert.ToString(dr[DBColPEP3]);
                            if (!string.IsNullOrEmpty(MFThirdApplicant.ApplicantFirstName) && (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS")))
                            {
                                if (string.IsNullOrEmpty(finStatus3.Trim()))
                                {
                                    missingfields.Add(CSVColFinStatus3);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(netWorth3.Trim()))
                                {
                                    missingfields.Add(CSVColNetWorth3);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(PEP3.Trim()))
                                {
                                    missingfields.Add(CSVColPEP3);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                            string finStatusG = Convert.ToString(dr[DBColFinStatusG]);
                            string netWorthG = Convert.ToString(dr[DBColNetWorthG]);
                            string PEPG = Convert.ToString(dr[DBColPEPg]);
                            // The guardian's fields are tied to whether the user's own strDOB
                            // marks a minor, not to the gender test used earlier.
                            if (GenericMethods.IsMinorUser(strDOB.Trim()))
                            {
                                if (string.IsNullOrEmpty(finStatusG.Trim()))
                                {
                                    missingfields.Add(CSVColFinStatusG);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(netWorthG.Trim()))
                                {
                                    missingfields.Add(CSVColNetWorthG);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (string.IsNullOrEmpty(PEPG.Trim()))
                                {
                                    missingfields.Add(CSVColPEPg);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                        }

                        // Net date fields apply only under the blkarvy flag. Applicant 1 always
                        // needs one; applicants 2, 3 and the guardian follow the same
                        // holding-mode, first-name and minor rules.
                        if (blkarvyMFPurchaseOldValidateStatus)
                        {
                            string netDateJ1 = Convert.ToString(dr[DBColNetDateJ1]);
                            if (string.IsNullOrEmpty(netDateJ1.Trim()))
                            {
                                missingfields.Add(CSVColNetDateJ1);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            string netDateJ2 = Convert.ToString(dr[DBColNetDateJ2]);
                            if (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS"))
                            {
                                if (string.IsNullOrEmpty(netDateJ2.Trim()))
                                {
                                    missingfields.Add(CSVColNetDateJ2);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                            string netDateJ3 = Convert.ToString(dr[DBColNetDateJ3]);
                            if (!string.IsNullOrEmpty(MFThirdApplicant.ApplicantFirstName) && (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS")))
                            {
                                if (string.IsNullOrEmpty(netDateJ3.Trim()))
                                {
                                    missingfields.Add(CSVColNetDateJ3);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                            string netDateG = Convert.ToString(dr[DBColNetDateG]);
                            if (GenericMethods.IsMinorUser(this.strDOB) && string.IsNullOrEmpty(netDateG.Trim()))
                            {
                                missingfields.Add(CSVColNetDateG);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                        }

                        // These three fields are required under the blkarvy flag whatever the
                        // holding mode.
                        if (blkarvyMFPurchaseOldValidateStatus)
                        {
                            string forexMCS = Convert.ToString(dr[DBColForexMCS]);
                            string gameGable = Convert.ToString(dr[DBColGameGable]);
                            string lSMLPA = Convert.ToString(dr[DBColLSMLPA]);

                            if (string.IsNullOrEmpty(forexMCS.Trim()))
                            {
                                missingfields.Add(CSVColForexMCS);
                                blPurchaseSIPNFOValidateStatus = false;
                            }

                            if (string.IsNullOrEmpty(gameGable.Trim()))
                            {
                                missingfields.Add(CSVColGameGable);
                                blPurchaseSIPNFOValidateStatus = false;
                            }

                            if (string.IsNullOrEmpty(lSMLPA.Trim()))
                            {
                                missingfields.Add(CSVColLSMLPA);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                        }

                        // Occupation codes are checked here for applicant 2, applicant 3 and the
                        // guardian only, each under the usual holding-mode, first-name or minor
                        // condition.
                        if (strRTACode.Equals("FRANKLIN") && MFConfigManager.MF_FRANKLIN_OLD == "OFF")
                        {
                            string occCode2 = Convert.ToString(dr[DBColOCCCOD2]);
                            string occCode3 = Convert.ToString(dr[DBColOCCCOD3]);
                            string occCodeG = Convert.ToString(dr[DBColOCCCODG]);

                            if (string.IsNullOrEmpty(occCode2.Trim()) && (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS")))
                            {
                                missingfields.Add(CSVColOCCCOD2);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (!string.IsNullOrEmpty(MFThirdApplicant.ApplicantFirstName) && string.IsNullOrEmpty(occCode3.Trim()) && (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS")))
                            {
                                missingfields.Add(CSVColOCCCOD3);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                            if (GenericMethods.IsMinorUser(this.strDOB.Trim()) && string.IsNullOrEmpty(occCodeG.Trim()))
                            {
                                missingfields.Add(CSVColOCCCODG);
                                blPurchaseSIPNFOValidateStatus = false;
                            }
                        }

                        if (blfranklinMFPurchaseOldValidateStatus)
                        {
                            // The label added for this field is the literal "MOBILE NO" rather
                            // than a column constant.
                            string mbNumber = Convert.ToString(dr[DBColMobileNo]);

                            if (string.IsNullOrEmpty(mbNumber.Trim()))
                            {
                                missingfields.Add("MOBILE NO");
                                blPurchaseSIPNFOValidateStatus = false;
                            }

                            // The exemption fields matter only for PANs listed in
                            // AllowedSpecialPANs. If either of the pair is empty, both labels are
                            // added. These comparisons use == "" without trimming, so a
                            // whitespace-only value counts as present, unlike the other checks.
                            if (strMFHoldingMode.Equals("SI"))
                            {
                                if (GenericMethods.AllowedSpecialPANs.Contains(strPANNo) && (Convert.ToString(dr[DBColFHExemptCat]) == "" || Convert.ToString(dr[DBColFHKRAExemptNo]) == ""))
                                {
                                    missingfields.Add(CSVColFHExemptCat);
                                    missingfields.Add(CSVColFHKRAExemptNo);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                            else if (strMFHoldingMode.Equals("JO") || strMFHoldingMode.Equals("AS"))
                            {
                                // For "JO" or "AS" holdings, the second applicant's PAN is always
                                // tested. The third applicant's PAN is tested only when it is
                                // non-empty.
                                if (GenericMethods.AllowedSpecialPANs.Contains(MFSecondApplicant.ApplicantPANNo) && (Convert.ToString(dr[DBColJH1ExemptCat]) == "" || Convert.ToString(dr[DBColJH1KRAExemptNo]) == ""))
                                {
                                    missingfields.Add(DBColJH1ExemptCat);
                                    missingfields.Add(DBColJH1KRAExemptNo);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                                if (MFThirdApplicant.ApplicantPANNo != "" && GenericMethods.AllowedSpecialPANs.Contains(MFThirdApplicant.ApplicantPANNo) && (Convert.ToString(dr[DBColJH2ExemptCat]) == "" || Convert.ToString(dr[DBColJH2KRAExemptNo]) == ""))
                                {
                                    missingfields.Add(DBColJH2ExemptCat);
                                    missingfields.Add(DBColJH2KRAExemptNo);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                            if (GenericMethods.IsMinorUser(this.strDOB.Trim()))
                            {
                                // The guardian's exemption pair is checked only when the user's
                                // date of birth marks a minor.
                                if (GenericMethods.AllowedSpecialPANs.Contains(MFGuardian.ApplicantPANNo) && (Convert.ToString(dr[DBColGExemptCat]) == "" || Convert.ToString(dr[DBColGKRAExemptNo]) == ""))
                                {
                                    missingfields.Add(DBColGExemptCat);
                                    missingfields.Add(DBColGKRAExemptNo);
                                    blPurchaseSIPNFOValidateStatus = false;
                                }
                            }
                        }

                        #endregion Franklin & Karvy old logic check

                    }
                    else
                    {
                        // No row means nothing to check, so the combined message is raised with an
                        // empty list of labels after the colon.
                        blPurchaseSIPNFOValidateStatus = false;
                    }
                    if (!blPurchaseSIPNFOValidateStatus)
                    {
                        objRetVal.ResponseStatus = false;
                        // The labels are joined with ", ". For example, two missing fields give
                        // "...not found : " followed by the first label, ", " and the second
                        // label.
                        objRetVal.Messages.Add("Following Additional User Personal Info was not found : " + System.String.Join(", ", missingfields));
                    }
                }

                #endregion New check KARVY/FRANKLIN
            }



            return objRetVal;
        }

        /// <summary>
        /// Validates one uploaded bank row. It returns false if any check fails, with all failure
        /// texts appended to sbErrorReport, each ending " | ". When sSubUploadCatId is "100", the
        /// user id, group id, default and withdrawal columns are neither read nor checked. On that
        /// path sbErrorReport is also not replaced with a new builder, so text is appended to
        /// whatever builder it already holds.
        /// </summary>
        private bool ValidateBankDetails(AdminUser objUser, DataRow drUploadDetails, Dictionary<int, string> dcProductType = null)
        {
            bool blValidData = true;
            string strUserId = string.Empty, strBankGroupId = string.Empty, strDefault = string.Empty, strAllowFundsWithdrawal = string.Empty;
            long lOrderNo = 0;
            // The 1-based position of the row in its table, used in the error text. The third row
            // has index 2, so lOrderNo is 3. A row not found in its table gives IndexOf -1 and so
            // 0.
            lOrderNo = drUploadDetails.Table.Rows.IndexOf(drUploadDetails) + 1;

            // sSubUploadCatId is compared as a string against "100".
            if (sSubUploadCatId != 100.ToString())
            {
                sbErrorReport = new StringBuilder(string.Empty);
                strUserId = drUploadDetails[CSVColUserId].ToString();
                strBankGroupId = drUploadDetails[CSVColBankGroupId].ToString();
                strDefault = drUploadDetails[CSVColBankDefault].ToString();
                strAllowFundsWithdrawal = drUploadDetails[CSVColAllowWithdrawal].ToString();
            }

            string strBankId = drUploadDetails[CSVColBankId].ToString();
            string strBankBranchName = drUploadDetails[CSVColBankBranchName].ToString();
            string strBankBranchCity = drUploadDetails[CSVColBankBranchCity].ToString();
            string strBankAccountNo = drUploadDetails[CSVColBankAccountNo].ToString();
            string strProductType = drUploadDetails[CSVColProductType].ToString();
            string strBankIFSC = "";
            string strCustomerId = "";

            // With IFSC set to "ON", only the IFSC column is read and strCustomerId stays empty.
            // Otherwise only the customer id is read. Either way, only one of the two optional
            // checks further down can fire.
            if (ConfigManager.IFSC == "ON")
                strBankIFSC = drUploadDetails[CSVColBankIFSC].ToString();
            else
                strCustomerId = drUploadDetails[CSVColBankCustomerId].ToString();
            string strBankAccountType = drUploadDetails[CSVColBankAccountType].ToString();

            string strProductsAllowed = "";
            if (sSubUploadCatId == 100.ToString())
            {
                strProductsAllowed = drUploadDetails[CSVColProductsAllowed].ToString();
            }

            #region checks


            if (sSubUploadCatId != 100.ToString())
            {
                if (strUserId.Length == 0)
                {
                    sbErrorReport.Append("User Id is not provided | ");
                    blValidData = false;
                }
                if (strBankGroupId.Length == 0)
                {
                    sbErrorReport.Append("GroupId is not provided | ");
                    blValidData = false;
                }
            }
            // Bank id is required and may be at most 20 characters.
            if (strBankId.Length == 0)
            {
                sbErrorReport.Append("Bank Id is not provided | ");
                blValidData = false;
            }
            else if (strBankId.Length > 20)
            {
                sbErrorReport.Append($"Bank Id should not be more than {20} characters | ");
                blValidData = false;
            }
            // Branch name is optional. Length is tested before characters, and the else-if means
            // an over-long name gets only the length message.
            if (strBankBranchName.Length > 40)
            {
                sbErrorReport.Append($"Bank Branch Name should not be more than {40} characters | ");
                blValidData = false;
            }
            else if (strBankBranchName.Length != 0)
            {
                if (!GenericMethods.IsAlphaAndNumericForBankBranchName(strBankBranchName, true))
                {
                    sbErrorReport.Append("Bank Branch Name contains invalid characters | ");
                    blValidData = false;
                }
            }
            // Branch city follows the same pattern with a 35-character limit.
            if (strBankBranchCity.Length > 35)
            {
                sbErrorReport.Append($"Bank Branch City should not be more than {35} characters | ");
                blValidData = false;
            }
            else if (strBankBranchCity.Length != 0)
            {
                if (!GenericMethods.IsAlphaAndNumericForBankCity(strBankBranchCity, true))
                {
                    sbErrorReport.Append("Bank Branch City contains invalid characters | ");
                    blValidData = false;
                }
            }
            // Account number is tested in order: empty, invalid characters, over 20 characters,
            // all special characters. Only the first failure is reported. A 25-character account
            // number of valid characters, for example, gets just the length message.
            if (strBankAccountNo.Length == 0)
            {
                sbErrorReport.Append("Account No is not provided | ");
                blValidData = false;
            }
            else if (!GenericMethods.IsValidBankAccountNo(strBankAccountNo))
            {
                sbErrorReport.Append("Account No contains invalid characters | ");
                blValidData = false;
            }
            else if (strBankAccountNo.Length > 20)
            {
                sbErrorReport.Append($"Account No should not be more than {20} characters | ");
                blValidData = false;
            }
            else
            {
                if (GenericMethods.AllSpecial(strBankAccountNo))
                {
                    sbErrorReport.Append($"Account No should contain atleast one alphabet or number | ");
                    blValidData = false;
                }
            }

            // Customer id is optional. When present it must be at most 15 characters and numeric,
            // and the length test comes first.
            if (strCustomerId.Length > 0)
            {
                if (strCustomerId.Length > 15)
                {
                    sbErrorReport.Append($"Customer Id should not be more than {15} characters | ");
                    blValidData = false;
                }
                else if (!GenericMethods.IsNumeric(strCustomerId))
                {
                    sbErrorReport.Append("Customer Id should be numeric | ");
                    blValidData = false;
                }
            }
            // IFSC is optional. When present it must be 4 to 11 characters with the first four
            // alphabetic. "AB1" gets the too-short message, while "AB12CD" fails on "AB12".
            if (strBankIFSC.Length > 0)
            {
                if (strBankIFSC.Length > 11)
                {
                    sbErrorReport.Append($"IFSC should not be more than {11} characters | ");
                    blValidData = false;
                }
                else
                {
                    if (strBankIFSC.Length < 4)
                    {
                        sbErrorReport.Append("IFSC should not be less than 4 characters | ");
                        blValidData = false;
                    }
                    else if (!GenericMethods.IsAlpha(strBankIFSC.Substring(0, 4)))
                    {
                        sbErrorReport.Append("IFSCs First 4 Characters should be Alphabets | ");
                        blValidData = false;
                    }
                }
            }
            // Account type must be exactly one numeric character.
            if (strBankAccountType.Length == 0)
            {
                sbErrorReport.Append("Account Type is not provided | ");
                blValidData = false;
            }
            else if (strBankAccountType.Length > 1)
            {
                sbErrorReport.Append($"Account Type should not be more than {1} characters | ");
                blValidData = false;
            }
            else
            {
                if (!GenericMethods.IsNumeric(strBankAccountType))
                {
                    sbErrorReport.Append("Account Type should be numeric | ");
                    blValidData = false;
                }
            }
            // Default is required outside the "100" path and must be exactly "0" or "1".
            if (sSubUploadCatId != 100.ToString())
            {
                if (strDefault.Length == 0)
                {
                    sbErrorReport.Append("Default is not provided | ");
                    blValidData = false;
                }
                else if (strDefault.Length > 1)
                {
                    sbErrorReport.Append($"Default should not be more than {1} characters | ");
                    blValidData = false;
                }
                else
                {
                    if (!strDefault.Equals("0") && !strDefault.Equals("1"))
                    {
                        sbErrorReport.Append("Invalid Default value | ");
                        blValidData = false;
                    }
                }
            }
            // Product type is optional and at most 50 characters. Its uppercased form must appear
            // among the dictionary's values, not its keys, and that lookup is case-sensitive.
            if (strProductType.Length > 0)
            {
                if (strProductType.Length > 50)
                {
                    sbErrorReport.Append($"Product Type should not be more than {50} characters | ");
                    blValidData = false;
                }
                else if (!dcProductType.ContainsValue(strProductType.ToUpper()))
                {
                    sbErrorReport.Append("Invalid PG Product Code | ");
                    blValidData = false;
                }
            }
            // Allow-withdrawal is optional. When present it must be exactly "0" or "1".
            if (sSubUploadCatId != 100.ToString())
            {
                if (strAllowFundsWithdrawal.Length > 1)
                {
                    sbErrorReport.Append($"Allow Fund Withdrawal should not be more than {1} characters | ");
                    blValidData = false;
                }
                else
                {
                    if (strAllowFundsWithdrawal.Length != 0)
                    {
                        if (!strAllowFundsWithdrawal.Equals("0") && !strAllowFundsWithdrawal.Equals("1"))
                        {
                            sbErrorReport.Append("Invalid Allow Fund Withdrawal value | ");
                            blValidData = false;
                        }
                    }
                }
            }
            #endregion

            // On failure, the record number is appended and exactly one counter is incremented by
            // the row's Action value. "1" or blank counts as an addition and "2" as a deletion;
            // anything else counts as other. Only the blank test trims, so " 1" is counted under
            // others.
            if (!blValidData)
            {
                sbErrorReport.Append(" Error occured for record : " + lOrderNo);

                if (drUploadDetails["Action"].ToString() == "1" || drUploadDetails["Action"].ToString().Trim() == "")
                    iAdditionFailedInPriliminaryCheck++;

                if (drUploadDetails["Action"].ToString() == "2")
                    iDeletionFailedInPriliminaryCheck++;

                if (drUploadDetails["Action"].ToString() != "1" && drUploadDetails["Action"].ToString().Trim() != "" && drUploadDetails["Action"].ToString() != "2")
                    iOthersFailedInPriliminaryCheck++;
            }
            return blValidData;
        }

        /// <summary>
        /// Sends one upload row to the validator for its upload type, chosen by comparing
        /// strUploadType with each UploadIdentifiers value written as a decimal string. An
        /// unmatched type returns true and adds nothing. On failure, it records a result row in
        /// dtUploadResult carrying the text left in sbErrorReport by the validator that just ran.
        /// </summary>
        private bool ValidateDetails(AdminUser objUser, DataRow drUploadDetails, string strUploadType, Dictionary<int, string> dcProductType = null)
        {
            bool blValidData = true;
            // Stored before dispatch so that state is set while the chosen validator runs.
            sUploadType = strUploadType;
            if (strUploadType.Equals(((int)UploadIdentifiers.BankDetails).ToString()))
            {
                // dcProductType is passed only to the bank validator, which uses it for the
                // product type check.
                blValidData = ValidateBankDetails(objUser, drUploadDetails,dcProductType);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.DPDetails).ToString()))
            {
                blValidData = ValidateDPDetails(objUser, drUploadDetails,strUploadType);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.UserContacts).ToString()))
            {
                blValidData = ValidateContactDetails(objUser, drUploadDetails);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.ProductsAllowed).ToString()))
            {
                blValidData = ValidateProductsAllowedDetails(objUser, drUploadDetails);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.SecondLevelAuth).ToString()))
            {
                blValidData = ValidateSecondLevelAuthDetails(objUser, drUploadDetails);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.UserMCTMapping).ToString()))
            {
                blValidData = ValidateUserMCTChannelMappingDetails(objUser, drUploadDetails);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.MFAdditionalDetails).ToString()))
            {
                blValidData = ValidateMFAdditionalDetails(objUser, drUploadDetails);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.TPACodeSegmentMapping).ToString()))
            {
                blValidData = ValidateTPACodeMapping(objUser, drUploadDetails);
            }
            else if (strUploadType.Equals(((int)UploadIdentifiers.BranchDetails).ToString()))
            {
                blValidData = ValidateBranchUploadDetails(objUser, drUploadDetails);
            }

            if (!blValidData)
            {
                // The result row's layout depends on the upload type: TPA mappings copy named
                // columns, branch uploads copy the first two columns, and every other type copies
                // the first two columns as client and group ids.
                DataRow drResult = dtUploadResult.NewRow();

                if (strUploadType.Equals(((int)UploadIdentifiers.TPACodeSegmentMapping).ToString()))
                {
                    drResult[CSVColSegmentName] = drUploadDetails[CSVColSegmentName];
                    drResult[CSVColSegmentId] = drUploadDetails[CSVColSegmentId];
                    drResult[CSVColName] = drUploadDetails[CSVColName];
                    drResult[CSVColCode] = drUploadDetails[CSVColCode];
                    drResult[CSVColVendorName] = drUploadDetails[CSVColVendorName];
                    drResult[CSVColVendorCode] = drUploadDetails[CSVColVendorCode];
                    drResult["Status"] = drUploadDetails["Status"];
                    // Reads sbErrorReport after the validator has run, so its text must describe
                    // this row for the result to be accurate.
                    drResult["ErrorMessage"] = sbErrorReport.ToString();
                    dtUploadResult.Rows.Add(drResult);
                }
                else if (strUploadType.Equals(((int)UploadIdentifiers.BranchDetails).ToString()))
                {
                    // The branch code is stored as a string and the branch name as the raw column
                    // value. Both come from column positions 0 and 1, not from column names.
                    drResult["BranchCode"] = drUploadDetails[0].ToString();
                    drResult["BranchName"] = drUploadDetails[1];
                    drResult["ErrorMessage"] = sbErrorReport.ToString();
                    dtUploadResult.Rows.Add(drResult);
                }
                else
                {
                    // For all other types, columns 0 and 1 of the upload row are taken to be the
                    // client id and group id.
                    drResult["ClientId"] = drUploadDetails[0];
                    drResult["GroupId"] = drUploadDetails[1];
                    drResult["ErrorMessage"] = sbErrorReport.ToString();
                    dtUploadResult.Rows.Add(drResult);
                }
            }

            return blValidData;
        }
    }
}
