/*
 * Reads user lists from the web-admin database, reshapes them for display or export, and starts
 * password resets. Each public static method opens the database from the same configured
 * connection string, calls one stored procedure with positional arguments, and wraps the outcome
 * in a GenericResponse whose ResponseStatus tells the caller whether the call produced a result.
 * The listing and export methods reshape the returned tables: guest status becomes text, and
 * export columns are renamed by format type. Through RemoveColumn, export tables are also trimmed
 * by category or split into one table per category. The password methods count as successful only
 * when the procedure reports exactly one affected row, and the last method sets two instance
 * fields before handing off to another SaveUploadedData overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace LORVETRO.UserBL
{
    public partial class User
    {
        /// <summary>
        /// Returns the first table of stp_WAGetUserList as the response object, filtered by the
        /// given login, group, client, branch, name, category, status, contact, manager IP and date
        /// values.
        /// </summary>
        public static GenericResponse GetUserList(int nMaxRecords, AdminUser objUser, string strLoginId, string strGroupId,
       string strClientId, string strFirstName, string strLastName, string strBranchId, string strCategory, string strStatus,
       string strMode, int iCriteria, string strUserIdXml, string strMobileNo, string strEmailId, string strManagerIp, string strFromDate, string strToDate, string strODINCategory, bool bNotificationSelected = false)
        {
            GenericResponse oGenericResponse = new GenericResponse();
            Database oDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // An empty or null ODIN category becomes -1, which the export method also treats as
            // "no ODIN filter". Any other text must parse as an integer, or Convert.ToInt32 throws
            // out of this method.
            int iODINCategory = -1;
            if (String.IsNullOrEmpty(strODINCategory))
                iODINCategory = -1;
            else
                iODINCategory = Convert.ToInt32(strODINCategory);
            // Enterprise Library binds these values to the procedure's parameters by position, so
            // their order must match the procedure's parameter list. Branch comes before first
            // name here even though the signature lists it later. The format slot gets 0, the
            // product slot gets an empty string, and the notification flag is sent as a byte, 1
            // for true and 0 for false.
            DataSet dsResult = oDatabase.ExecuteDataSet("stp_WAGetUserList", nMaxRecords, strLoginId, strGroupId, strClientId,
                                                        strBranchId, strFirstName, strLastName, strCategory, strStatus,
                                                        strMode, iCriteria, strUserIdXml, strMobileNo, strEmailId, strManagerIp, strFromDate, strToDate, 0, iODINCategory, String.Empty, Convert.ToByte(bNotificationSelected));
            // Only a null DataSet counts as "no records". An empty first table still gives
            // ResponseStatus true.
            if (dsResult != null)
            {
                oGenericResponse.ResponseObject = dsResult.Tables[0];
                oGenericResponse.ResponseStatus = true;
            }
            else
            {
                oGenericResponse.ResponseObject = null;
                oGenericResponse.ResponseStatus = false; ;
                oGenericResponse.Messages.Add("No Records found!");
            }
            return oGenericResponse;
        }

        /// <summary>
        /// Returns the guests from stp_PHOENIXGetGuestList. When the result has rows and a Status
        /// column, it returns a copy in which Status is text ("Active" or "Disabled") instead of
        /// the raw value.
        /// </summary>
        public static GenericResponse GetGuestList(string strName, string strUserType, string strFromDate, string strToDate)
        {
            GenericResponse oGenericResponse = new GenericResponse();
            Database oDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            DataSet dsResult = oDatabase.ExecuteDataSet("stp_PHOENIXGetGuestList", strName, strUserType, strFromDate, strToDate);
            if (dsResult != null)
            {
                // Without rows, or without a Status column, the raw first table is returned
                // unchanged by the else branch.
                if (dsResult.Tables[0].Rows.Count > 0 && dsResult.Tables[0].Columns.Contains("Status"))
                {
                    DataRow myRow = null;
                    // Clone copies only the schema, so the new table has no rows yet. A column's
                    // DataType can only be changed while the table holds no data, which is why the
                    // type switch to string happens on the clone and not on the original.
                    DataTable myNewStatusTable = dsResult.Tables[0].Clone();
                    myNewStatusTable.Columns["Status"].DataType = typeof(string);
                    try
                    {
                        foreach (DataRow rw in dsResult.Tables[0].Rows)
                        {
                            myRow = myNewStatusTable.NewRow();
                            // Only user id, mobile, email and Status are copied. Any other column
                            // in the cloned schema stays at its default in the new rows.
                            myRow[CSVColUserId] = rw[CSVColUserId];
                            myRow[CSVColMobile] = rw[CSVColMobile];
                            myRow[CSVColEmail] = rw[CSVColEmail];
                            // The comparison ignores case, so a bit value false (Convert.ToString
                            // gives "False", upper-cased to "FALSE") becomes "Disabled". Any other
                            // value, including true or DBNull (which converts to an empty string),
                            // becomes "Active".
                            myRow["Status"] = Convert.ToString(rw["Status"]).ToUpper() == "FALSE" ? "Disabled" : "Active";
                            myNewStatusTable.Rows.Add(myRow);
                        }
                        // The copy is named and added to the same DataSet so that it can be looked
                        // up by name below. If the loop throws, this step is skipped.
                        myNewStatusTable.TableName = "GuestList";
                        dsResult.Tables.Add(myNewStatusTable);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.WriteLog("User.cs", "GetGuestList", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
                    }
                    // Looking the table up by name yields null when the copy was never added.
                    oGenericResponse.ResponseObject = dsResult.Tables["GuestList"];
                    // The table is missing when copying the rows failed above.
                    oGenericResponse.ResponseStatus = oGenericResponse.ResponseObject != null;
                }
                else
                {
                    oGenericResponse.ResponseObject = dsResult.Tables[0];
                    oGenericResponse.ResponseStatus = true;
                }

            }
            else
            {
                oGenericResponse.ResponseObject = null;
                oGenericResponse.ResponseStatus = false; ;
                oGenericResponse.Messages.Add("No Records found!");
            }
            return oGenericResponse;
        }
        /// <summary>
        /// Runs the user-list procedure for export. It renames database columns to the export
        /// headers for the chosen iFormatType, then shapes the result by category. The response
        /// object is a DataTable when a category or ODIN category filter is set, and a DataSet of
        /// per-category tables otherwise.
        /// </summary>
        public static GenericResponse GetUserDetailsForExport(int nMaxRows, AdminUser objUser, string strUserId, string strGroupId,
       string strClientId, string strBranchId, string strFirstName, string strLastName, string strCategory,
       string strStatus, string strMode, int iCriteria, string strUserIdXml, int iFormatType, string strODINCategory)
        {
            GenericResponse oGenericResponse = new GenericResponse();
            Database oDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            Dictionary<int, string> dictPGProducts = new Dictionary<int, string>();
            // GetPGProducts maps product ids to product names. The result replaces the dictionary
            // created above.
            dictPGProducts = GetPGProducts();
            int iProductId = 0;
            // ContainsValue and the Where below compare case-sensitively against the upper-cased
            // configured type, so a match needs the stored name in upper case. For example, an
            // entry {7, that upper-cased name} gives iProductId 7, which is sent as "7"; with no
            // match the product slot gets "0".
            if (dictPGProducts.ContainsValue(GenericBL.ConfigManager.PRODUCTTYPE_EXTENDEDEXPORT.ToUpper()))
            {
                iProductId = dictPGProducts.Where(n => n.Value == GenericBL.ConfigManager.PRODUCTTYPE_EXTENDEDEXPORT.ToUpper()).Select(p => p.Key).FirstOrDefault();
            }

            // Positional arguments to the same procedure as GetUserList. Here iFormatType, the
            // ODIN category string and the product id fill the format, ODIN and product slots, the
            // notification flag is 0, and the mobile, email, IP and date filters are sent empty.
            DbCommand dbCommand = oDatabase.GetStoredProcCommand("stp_WAGetUserList", nMaxRows, strUserId, strGroupId,
                strClientId, strBranchId, strFirstName, strLastName, strCategory, strStatus, strMode, iCriteria, strUserIdXml, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, iFormatType, strODINCategory, Convert.ToString(iProductId), 0);
            // A CommandTimeout of 0 lets the export wait with no time limit, since a full export
            // can run longer than the default.
            dbCommand.CommandTimeout = 0;
            DataSet dsUserDetails = oDatabase.ExecuteDataSet(dbCommand);
            if (dsUserDetails != null)
            {
                // Renaming happens in place on the returned table. Each column named in the blocks
                // below must be present in the result for that format, otherwise the indexer gives
                // null and setting ColumnName throws.
                DataTable dtDetails = dsUserDetails.Tables[0];
                // Format 0 renames the master columns. Format 1 does the same and then, in the
                // next two blocks, also renames the DP and bank columns, so a single table carries
                // all three groups.
                if (iFormatType == 0 || iFormatType == 1)
                {
                    dtDetails.Columns[DBColUserId].ColumnName = CSVColClientId;
                    dtDetails.Columns[DBColGroupId].ColumnName = CSVColGroupId;
                    dtDetails.Columns[DBColRoleName].ColumnName = CSVColRoleName;
                    dtDetails.Columns["sFirstName"].ColumnName = CSVColFirstName;
                    dtDetails.Columns[DBColLastName].ColumnName = CSVColLastName;
                    dtDetails.Columns[DBColDOB].ColumnName = CSVColDateOfBirth;
                    dtDetails.Columns[DBColGender].ColumnName = CSVColGender;
                    dtDetails.Columns[DBColPANCardNo].ColumnName = CSVColPANCardNo;
                    dtDetails.Columns[DBColAddress1].ColumnName = CSVColAddress1;
                    dtDetails.Columns[DBColAddress2].ColumnName = CSVColAddress2;
                    dtDetails.Columns[DBColAddress3].ColumnName = CSVColAddress3;
                    dtDetails.Columns[DBColCity].ColumnName = CSVColCity;
                    dtDetails.Columns[DBColState].ColumnName = "State";
                    dtDetails.Columns[DBColPincode].ColumnName = "Pincode";
                    dtDetails.Columns[DBColPhone].ColumnName = CSVColPhone;
                    dtDetails.Columns[DBColMobile].ColumnName = CSVColMobile;
                    dtDetails.Columns[DBColFax].ColumnName = CSVColFax;
                    dtDetails.Columns[DBColEmail].ColumnName = CSVColEmail;
                    dtDetails.Columns[DBColCommunicationMode].ColumnName = CSVColCommunicationMode;
                    dtDetails.Columns["nProductAllowed"].ColumnName = CSVColProductsAllowed;
                    dtDetails.Columns[DBColFatherHusbandName].ColumnName = CSVColFatherHusbandName;
                    dtDetails.Columns[DBColOccupation].ColumnName = CSVColOccupation;
                    dtDetails.Columns[DBColTaxStatus].ColumnName = CSVColTaxStatus;
                    dtDetails.Columns[DBColKYCCompleted].ColumnName = CSVColKYCCompleted;
                    dtDetails.Columns[DBColForm60Submitted].ColumnName = CSVColForm60Submitted;
                    dtDetails.Columns[DBColMF2ndAppFirstName].ColumnName = CSVColMF2ndAppFirstName;
                    dtDetails.Columns[DBColMF2ndAppLastName].ColumnName = CSVColMF2ndAppLastName;
                    dtDetails.Columns[DBColMF2ndAppPANNo].ColumnName = CSVColMF2ndAppPANNo;
                    dtDetails.Columns[DBColMF2ndApplForm60Status].ColumnName = CSVColMF2ndApplForm60Status;
                    dtDetails.Columns[DBColMF3rdAppFirstName].ColumnName = CSVColMF3rdAppFirstName;
                    dtDetails.Columns[DBColMF3rdAppLastName].ColumnName = CSVColMF3rdAppLastName;
                    dtDetails.Columns[DBColMF3rdAppPANNo].ColumnName = CSVColMF3rdAppPANNo;
                    dtDetails.Columns[DBColMF3rdApplForm60Status].ColumnName = CSVColMF3rdApplForm60Status;
                    dtDetails.Columns[DBColMFGuardianFirstName].ColumnName = CSVColMFGuardianFirstName;
                    dtDetails.Columns[DBColMFGuardianLastName].ColumnName = CSVColMFGuardianLastName;
                    dtDetails.Columns[DBColMFGuardianPANNo].ColumnName = CSVColMFGuardianPANNo;
                    dtDetails.Columns[DBColMFGuardianDOB].ColumnName = CSVColMFGuardianDOB;
                    dtDetails.Columns[DBColMFGuardianForm60Status].ColumnName = CSVColMFGuardianForm60Status;
                    dtDetails.Columns[DBColMFGuardianAddress].ColumnName = CSVColMFGuardianAddress;
                    dtDetails.Columns[DBColMFNomineeFirstName].ColumnName = CSVColMFNomineeFirstName;
                    dtDetails.Columns[DBColMFNomineeLastName].ColumnName = CSVColMFNomineeLastName;
                    dtDetails.Columns[DBColMFNomineeDOB].ColumnName = CSVColMFNomineeDOB;
                    dtDetails.Columns[DBColMFNomineeRelation].ColumnName = CSVColMFNomineeRelation;
                    dtDetails.Columns[DBColMFNomineeAddress].ColumnName = CSVColMFNomineeAddress;
                    dtDetails.Columns[DBColMFKarvyPaymentMode].ColumnName = CSVColMFKarvyPaymentMode;
                    dtDetails.Columns[DBColMFKarvyPaymentCode].ColumnName = CSVColMFKarvyPaymentCode;
                    dtDetails.Columns[DBColMFCAMSPaymentMode].ColumnName = CSVColMFCAMSPaymentMode;
                    dtDetails.Columns[DBColClientTypeCode].ColumnName = CSVColClientType;
                    dtDetails.Columns[DBColMFHoldingMode].ColumnName = CSVColMFHoldingMode;
                    dtDetails.Columns[DBColBrokerCode].ColumnName = CSVColBrokerCode;
                    dtDetails.Columns[DBColSubBrokerCode].ColumnName = CSVColSubBrokerCode;
                }
                // Format 2 is the separate DP export. In format 1, user id and group id were
                // already renamed by the master block, so only format 2 renames them here, and the
                // DP default column is renamed only in format 2.
                if (iFormatType == 2 || iFormatType == 1)
                {
                    if (iFormatType == 2)
                    {
                        // DP separate export & export all
                        dtDetails.Columns[DBColUserId].ColumnName = CSVColClientId;
                        dtDetails.Columns[DBColGroupId].ColumnName = CSVColGroupId;
                        dtDetails.Columns[DBColDPDefault].ColumnName = CSVColDPDefault;
                    }
                    //else DP export all, these fields are previously added
                    dtDetails.Columns[DBColDPId].ColumnName = CSVColDPId;
                    dtDetails.Columns[DBColDPClientBenId].ColumnName = CSVColDPClientBeneId;
                    dtDetails.Columns[DBColDPHoldingType].ColumnName = CSVColDPHoldingType;
                    dtDetails.Columns[DBColDPGuardianFName].ColumnName = CSVColDPGuardianFName;
                    dtDetails.Columns[DBColDPGuardianLName].ColumnName = CSVColDPGuardianLName;
                    dtDetails.Columns[DBColDPGuardianDOB].ColumnName = CSVColDPGuardianDOB;
                    dtDetails.Columns[DBColDPGuardianPANNo].ColumnName = CSVColDPGuardianPAN;
                    dtDetails.Columns[DBColDP2ndHolderFName].ColumnName = CSVColDP2ndHolderFName;
                    dtDetails.Columns[DBColDP2ndHolderLName].ColumnName = CSVColDP2ndHolderLName;
                    dtDetails.Columns[DBColDP2ndHolderDOB].ColumnName = CSVColDP2ndHolderDOB;
                    dtDetails.Columns[DBColDP2ndHolderPANNo].ColumnName = CSVColDP2ndHolderPAN;
                    dtDetails.Columns[DBColDP3rdHolderFName].ColumnName = CSVColDP3rdHolderFName;
                    dtDetails.Columns[DBColDP3rdHolderLName].ColumnName = CSVColDP3rdHolderLName;
                    dtDetails.Columns[DBColDP3rdHolderDOB].ColumnName = CSVColDP3rdHolderDOB;
                    dtDetails.Columns[DBColDP3rdHolderPANNo].ColumnName = CSVColDP3rdHolderPAN;
                    dtDetails.Columns[DBColDPRemark].ColumnName = CSVColDPRemark;
                }
                // Format 3 is the separate bank export. Here the user id maps to the user-id
                // header rather than the client-id header, and group id maps to the bank group
                // header. As with DP, format 1 skips these renames and the bank default column.
                if (iFormatType == 3 || iFormatType == 1)
                {
                    if (iFormatType == 3)
                    {
                        // Bank separate export & export all
                        dtDetails.Columns[DBColUserId].ColumnName = CSVColUserId;
                        dtDetails.Columns[DBColGroupId].ColumnName = CSVColBankGroupId;
                        dtDetails.Columns[DBColBankDefault].ColumnName = CSVColBankDefault;
                    }
                    //else Bank export all
                    dtDetails.Columns[DBColBankId].ColumnName = CSVColBankId;
                    dtDetails.Columns[DBColBankBranchName].ColumnName = CSVColBankBranchName;
                    dtDetails.Columns[DBColBankBranchCity].ColumnName = CSVColBankBranchCity;
                    dtDetails.Columns[DBColBankAccountNo].ColumnName = CSVColBankAccountNo;
                    dtDetails.Columns[DBColBankIFSC].ColumnName = CSVColBankIFSC;
                    dtDetails.Columns[DBColBankCustomerId].ColumnName = CSVColBankCustomerId;
                    dtDetails.Columns[DBColBankAccountTypeId].ColumnName = CSVColBankAccountType;
                    dtDetails.Columns[DBColProductType].ColumnName = CSVColProductType;
                }
                // Format 4 renames its own set of columns: alternate address, reserved fields,
                // birth and tax-residence fields, financial and exemption fields, and reference
                // fields. Alternate state and pincode take the same literal headers that the
                // master block uses for state and pincode.
                if(iFormatType == 4)
                {
                    dtDetails.Columns[DBColUserId].ColumnName = CSVColUserId;
                    dtDetails.Columns[DBColGroupId].ColumnName = CSVColGroupId;
                    dtDetails.Columns[DBColAlternateAddress1].ColumnName = CSVColAlternateAddress1;
                    dtDetails.Columns[DBColAlternateAddress2].ColumnName = CSVColAlternateAddress2;
                    dtDetails.Columns[DBColAlternateAddress3].ColumnName = CSVColAlternateAddress3;
                    dtDetails.Columns[DBColAlternateCity].ColumnName = CSVColAlternateCity;
                    dtDetails.Columns[DBColAlternateState].ColumnName = "State";
                    dtDetails.Columns[DBColAlternateCountry].ColumnName = CSVColAlternateCountry;
                    dtDetails.Columns[DBColAlternatePincode].ColumnName = "Pincode";
                    dtDetails.Columns[DBColReserved1].ColumnName = CSVColReserved1;
                    dtDetails.Columns[DBColReserved2].ColumnName = CSVColReserved2;
                    dtDetails.Columns[DBColReserved3].ColumnName = CSVColReserved3;
                    dtDetails.Columns[DBColReserved4].ColumnName = CSVColReserved4;
                    dtDetails.Columns[DBColReserved5].ColumnName = CSVColReserved5;
                    dtDetails.Columns[DBColPlaceBirth1].ColumnName = CSVColPlaceBirth1;
                    dtDetails.Columns[DBColCountryBirth1].ColumnName = CSVColCountryBirth1;
                    dtDetails.Columns[DBColTaxRes1].ColumnName = CSVColTaxRes1;
                    dtDetails.Columns[DBColTaxResID1].ColumnName = CSVColTaxResID1;
                    dtDetails.Columns[DBColPlaceBirth2].ColumnName = CSVColPlaceBirth2;
                    dtDetails.Columns[DBColCountryBirth2].ColumnName = CSVColCountryBirth2;
                    dtDetails.Columns[DBColTaxRes2].ColumnName = CSVColTaxRes2;
                    dtDetails.Columns[DBColTaxResID2].ColumnName = CSVColTaxResID2;
                    dtDetails.Columns[DBColPlaceBirth3].ColumnName = CSVColPlaceBirth3;
                    dtDetails.Columns[DBColCountryBirth3].ColumnName = CSVColCountryBirth3;
                    dtDetails.Columns[DBColTaxRes3].ColumnName = CSVColTaxRes3;
                    dtDetails.Columns[DBColTaxResID3].ColumnName = CSVColTaxResID3;
                    dtDetails.Columns[DBColFormType].ColumnName = CSVColFormType;
                    dtDetails.Columns[DBColCHA4STA].ColumnName = CSVColCHA4STA;
                    dtDetails.Columns[DBColSCFlag].ColumnName = CSVColSCFlag;
                    dtDetails.Columns[DBColNIGOFlag].ColumnName = CSVColNIGOFlag;
                    dtDetails.Columns[DBColFinStatus1].ColumnName = CSVColFinStatus1;
                    dtDetails.Columns[DBColNetWorth1].ColumnName = CSVColNetWorth1;
                    dtDetails.Columns[DBColNetDateJ1].ColumnName = CSVColNetDateJ1;
                    dtDetails.Columns[DBColPEP1].ColumnName = CSVColPEP1;
                    dtDetails.Columns[DBColFinStatus2].ColumnName = CSVColFinStatus2;
                    dtDetails.Columns[DBColNetWorth2].ColumnName = CSVColNetWorth2;
                    dtDetails.Columns[DBColNetDateJ2].ColumnName = CSVColNetDateJ2;
                    dtDetails.Columns[DBColPEP2].ColumnName = CSVColPEP2;
                    dtDetails.Columns[DBColOCCCOD2].ColumnName = CSVColOCCCOD2;
                    dtDetails.Columns[DBColFinStatus3].ColumnName = CSVColFinStatus3;
                    dtDetails.Columns[DBColNetWorth3].ColumnName = CSVColNetWorth3;
                    dtDetails.Columns[DBColNetDateJ3].ColumnName = CSVColNetDateJ3;
                    dtDetails.Columns[DBColPEP3].ColumnName = CSVColPEP3;
                    dtDetails.Columns[DBColOCCCOD3].ColumnName = CSVColOCCCOD3;
                    dtDetails.Columns[DBColFinStatusG].ColumnName = CSVColFinStatusG;
                    dtDetails.Columns[DBColNetWorthG].ColumnName = CSVColNetWorthG;
                    dtDetails.Columns[DBColNetDateG].ColumnName = CSVColNetDateG;
                    dtDetails.Columns[DBColPEPg].ColumnName = CSVColPEPg;
                    dtDetails.Columns[DBColOCCCODG].ColumnName = CSVColOCCCODG;
                    dtDetails.Columns[DBColForexMCS].ColumnName = CSVColForexMCS;
                    dtDetails.Columns[DBColGameGable].ColumnName = CSVColGameGable;
                    dtDetails.Columns[DBColLSMLPA].ColumnName = CSVColLSMLPA;
                    dtDetails.Columns[DBColFHExemptCat].ColumnName = CSVColFHExemptCat;
                    dtDetails.Columns[DBColFHKRAExemptNo].ColumnName = CSVColFHKRAExemptNo;
                    dtDetails.Columns[DBColJH1ExemptCat].ColumnName = CSVColJH1ExemptCat;
                    dtDetails.Columns[DBColJH1KRAExemptNo].ColumnName = CSVColJH1KRAExemptNo;
                    dtDetails.Columns[DBColJH2ExemptCat].ColumnName = CSVColJH2ExemptCat;
                    dtDetails.Columns[DBColJH2KRAExemptNo].ColumnName = CSVColJH2KRAExemptNo;
                    dtDetails.Columns[DBColGExemptCat].ColumnName = CSVColGExemptCat;
                    dtDetails.Columns[DBColGKRAExemptNo].ColumnName = CSVColGKRAExemptNo;
                    dtDetails.Columns[DBColFHCKYCRefNo].ColumnName = CSVColFHCKYCRefNo;
                    dtDetails.Columns[DBColJH1CKYCRefNo].ColumnName = CSVColJH1CKYCRefNo;
                    dtDetails.Columns[DBColJH2CKYCRefNo].ColumnName = CSVColJH2CKYCRefNo;
                    dtDetails.Columns[DBColGCKYCRefNo].ColumnName = CSVColGCKYCRefNo;
                    dtDetails.Columns[DBColJH1DOB].ColumnName = CSVColJH1DOB;
                    dtDetails.Columns[DBColJH2DOB].ColumnName = CSVColJH2DOB;
                }
                // Format 5 is the exchange export. The sFirstName column is renamed to the
                // client-name header here, while formats 0 and 1 rename it to the first-name
                // header.
                if (iFormatType == 5)
                {
                    dtDetails.Columns[DBColUserId].ColumnName = CSVColClientId;
                    dtDetails.Columns[DBColGroupId].ColumnName = CSVColGroupId;
                    dtDetails.Columns["sFirstName"].ColumnName = CSVColClientName;
                    dtDetails.Columns[DBColBSEUCC].ColumnName = CSVColBSEUCC;
                    dtDetails.Columns[DBColBSETransactionMode].ColumnName = CSVColBSETransactionMode;
                    dtDetails.Columns[DBColNSEUCC1].ColumnName = CSVColNSEUCC1;
                    dtDetails.Columns[DBColNSEUCC2].ColumnName = CSVColNSEUCC2;
                    dtDetails.Columns[DBColNSEUCC3].ColumnName = CSVColNSEUCC3;
                    dtDetails.Columns[DBColExchAllowed].ColumnName = CSVColExchAllowed;
                }
                // Format 6 exports score and risk-profile data with its timestamp.
                if (iFormatType == 6)
                {
                    dtDetails.Columns[DBColUserId].ColumnName = CSVColUserId;
                    dtDetails.Columns[DBColGroupId].ColumnName = CSVColGroupId;
                    dtDetails.Columns[DBColScore].ColumnName = CSVColScore;
                    dtDetails.Columns[DBColRiskProfile].ColumnName = CSVColRiskProfile;
                    dtDetails.Columns[DBColRiskdatetime].ColumnName = CSVColRiskDatetime;
                }

                // Any category other than "0" returns a single table. Only formats 0 and 1 are
                // trimmed, because RemoveColumn removes columns by their master export headers,
                // which only those formats create. strCategory must parse as an integer here.
                if (strCategory != "0")
                {
                    if (iFormatType == 0 || iFormatType == 1)
                    {
                       dtDetails = RemoveColumn(Convert.ToInt32(strCategory), dtDetails);
                    }
                    // RemoveColumn changes and returns the same table, so dtDetails and the
                    // DataSet that held it both lose the columns.
                    oGenericResponse.ResponseObject = dtDetails;
                }
                else if (strODINCategory != "-1" && strCategory == "0")
                {
                    if (iFormatType == 0 || iFormatType == 1)
                    {
                    }
                    // With category "0" and an ODIN category set, the table is returned untrimmed.
                    // A null ODIN category also counts as set, because null is not equal to "-1".
                    oGenericResponse.ResponseObject = dtDetails;
                }
                else if (strODINCategory != "-1" && strCategory != "0")
                {
                    if (iFormatType == 0 || iFormatType == 1)
                    {
                        dtDetails = RemoveColumn(Convert.ToInt32(strCategory), dtDetails);
                    }
                    oGenericResponse.ResponseObject = dtDetails;
                }
                else
                {
                    // With no category and no ODIN filter, rows are split by their nCategory value
                    // into one table per known category. Rows whose nCategory is not 32, 16, 8, 4
                    // or 2 appear in none of the tables.
                    DataSet dsFM = new DataSet();
                    DataTable dtTemp = new DataTable();
                    // DefaultView returns the same view object each time, so setting RowFilter
                    // replaces the previous filter. The filter string here is "nCategory=32".
                    // ToTable copies the matching rows into a new table, so trimming that copy
                    // leaves dtDetails untouched.
                    DataView view = dtDetails.DefaultView;
                    view.RowFilter = "nCategory=" + 32;
                    dtTemp = view.ToTable();
                    if (dtTemp.Rows.Count > 0)
                    {
                        // RemoveColumn needs the master headers to be present, so only formats 0
                        // and 1 are trimmed; the other formats keep their columns.
                        if (iFormatType == 0 || iFormatType == 1) dtTemp = RemoveColumn(32, dtTemp);
                        // The table name is the key callers use to find each category's rows in
                        // the returned DataSet. A table is added only when at least one row
                        // matched.
                        dtTemp.TableName = "RETAILS";
                        dsFM.Tables.Add(dtTemp);
                    }
                    view = dtDetails.DefaultView;
                    view.RowFilter = "nCategory=" + 16;
                    dtTemp = view.ToTable();
                    if (dtTemp.Rows.Count > 0)
                    {
                        // The same steps repeat for nCategory 16, 8, 4 and 2. Each gets its own
                        // table name, and RemoveColumn drops the MF-related columns for any value
                        // other than 32.
                        if (iFormatType == 0 || iFormatType == 1) dtTemp = RemoveColumn(16, dtTemp);
                        dtTemp.TableName = "SUBBROKER";
                        dsFM.Tables.Add(dtTemp);
                    }
                    view = dtDetails.DefaultView;
                    view.RowFilter = "nCategory=" + 8;
                    dtTemp = view.ToTable();
                    if (dtTemp.Rows.Count > 0)
                    {
                        if (iFormatType == 0 || iFormatType == 1) dtTemp = RemoveColumn(8, dtTemp);
                        dtTemp.TableName = "DEALER";
                        dsFM.Tables.Add(dtTemp);
                    }
                    view = dtDetails.DefaultView;
                    view.RowFilter = "nCategory=" + 4;
                    dtTemp = view.ToTable();
                    if (dtTemp.Rows.Count > 0)
                    {
                        if (iFormatType == 0 || iFormatType == 1) dtTemp = RemoveColumn(4, dtTemp);
                        dtTemp.TableName = "GROUPADMIN";
                        dsFM.Tables.Add(dtTemp);
                    }
                    view = dtDetails.DefaultView;
                    view.RowFilter = "nCategory=" + 2;
                    dtTemp = view.ToTable();
                    if (dtTemp.Rows.Count > 0)
                    {
                        if (iFormatType == 0 || iFormatType == 1) dtTemp = RemoveColumn(2, dtTemp);
                        dtTemp.TableName = "SUPERADMIN";
                        dsFM.Tables.Add(dtTemp);
                    }
                    // The response object here is a DataSet rather than a DataTable, so callers
                    // must check its type. It is an empty DataSet when no row matched any of the
                    // five categories.
                    oGenericResponse.ResponseObject = dsFM;
                }
                // ResponseStatus is true whenever the procedure returned a DataSet, even if the
                // export is empty.
                oGenericResponse.ResponseStatus = true;
            }
            else
            {
                oGenericResponse.ResponseObject = null;
                oGenericResponse.ResponseStatus = false; ;
                oGenericResponse.Messages.Add("No Records found!");
            }
            return oGenericResponse;
        }

        /// <summary>
        /// Removes the category column plus a set of export columns, chosen by iCategory. 32
        /// removes broker code, role name and sub-broker code. Every other value removes the
        /// products-allowed, family, occupation, tax, KYC, MF applicant, guardian, nominee,
        /// payment, client-type and holding-mode columns. Columns.Remove(string) throws when a name
        /// is absent, so callers pass only tables that carry the master export headers.
        /// </summary>
        private static DataTable RemoveColumn(int iCategory, DataTable dtUserListDetails)
        {
            if (iCategory == 32)
            {
                // The category column is removed by its database name, while the other columns are
                // removed by the export headers they were renamed to.
                dtUserListDetails.Columns.Remove(DBColCategory);

                dtUserListDetails.Columns.Remove(CSVColBrokerCode);
                dtUserListDetails.Columns.Remove(CSVColRoleName);
                dtUserListDetails.Columns.Remove(CSVColSubBrokerCode);

            }
            else
            {
                dtUserListDetails.Columns.Remove(DBColCategory);


                dtUserListDetails.Columns.Remove(CSVColProductsAllowed);
                dtUserListDetails.Columns.Remove(CSVColFatherHusbandName);
                dtUserListDetails.Columns.Remove(CSVColOccupation);
                dtUserListDetails.Columns.Remove(CSVColTaxStatus);
                dtUserListDetails.Columns.Remove(CSVColKYCCompleted);
                dtUserListDetails.Columns.Remove(CSVColForm60Submitted);
                dtUserListDetails.Columns.Remove(CSVColMF2ndAppFirstName);
                dtUserListDetails.Columns.Remove(CSVColMF2ndAppLastName);
                dtUserListDetails.Columns.Remove(CSVColMF2ndAppPANNo);
                dtUserListDetails.Columns.Remove(CSVColMF2ndApplForm60Status);
                dtUserListDetails.Columns.Remove(CSVColMF3rdAppFirstName);
                dtUserListDetails.Columns.Remove(CSVColMF3rdAppLastName);
                dtUserListDetails.Columns.Remove(CSVColMF3rdAppPANNo);
                dtUserListDetails.Columns.Remove(CSVColMF3rdApplForm60Status);
                dtUserListDetails.Columns.Remove(CSVColMFGuardianFirstName);
                dtUserListDetails.Columns.Remove(CSVColMFGuardianLastName);
                dtUserListDetails.Columns.Remove(CSVColMFGuardianPANNo);
                dtUserListDetails.Columns.Remove(CSVColMFGuardianDOB);
                dtUserListDetails.Columns.Remove(CSVColMFGuardianForm60Status);
                dtUserListDetails.Columns.Remove(CSVColMFGuardianAddress);
                dtUserListDetails.Columns.Remove(CSVColMFNomineeFirstName);
                dtUserListDetails.Columns.Remove(CSVColMFNomineeLastName);
                dtUserListDetails.Columns.Remove(CSVColMFNomineeDOB);
                dtUserListDetails.Columns.Remove(CSVColMFNomineeRelation);
                dtUserListDetails.Columns.Remove(CSVColMFNomineeAddress);
                dtUserListDetails.Columns.Remove(CSVColMFKarvyPaymentMode);
                dtUserListDetails.Columns.Remove(CSVColMFKarvyPaymentCode);
                dtUserListDetails.Columns.Remove(CSVColMFCAMSPaymentMode);
                dtUserListDetails.Columns.Remove(CSVColClientType);
                dtUserListDetails.Columns.Remove(CSVColMFHoldingMode);

            }
            // The same instance that was passed in is returned, after being changed.
            return dtUserListDetails;
        }

        /// <summary>
        /// Returns the whole DataSet from stp_WAGetUserListForDM, filtered by client id and group
        /// id. All result tables are kept, unlike GetUserList, which returns only the first table.
        /// </summary>
        public static GenericResponse GetUserListForDM(AdminUser objUser, string strClientId,
          string strGroupId)
        {
            GenericResponse oGenericResponse = new GenericResponse();

            //Create an instance of the database
            Database oDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            DataSet dsResult = oDatabase.ExecuteDataSet("stp_WAGetUserListForDM", strClientId, strGroupId);
            if (dsResult != null)
            {
                oGenericResponse.ResponseObject = dsResult;
                oGenericResponse.ResponseStatus = true;
            }
            else
            {
                oGenericResponse.ResponseObject = null;
                oGenericResponse.ResponseStatus = false; ;
                oGenericResponse.Messages.Add("No Records found!");
            }
            return oGenericResponse;
        }

        /// <summary>
        /// Resets one user's password through stp_WAResetPwdAndUpdateStatus. It leaves
        /// ResponseObject unset and reports the outcome only through ResponseStatus and a message
        /// looked up by code.
        /// </summary>
        public static GenericResponse ResetUserPassword(AdminUser objUser, string strClientId,
           string strGroupId, string strNewPassword)
        {
            GenericResponse oGenericResponse = new GenericResponse();
            int iReturnValue = 0;

            //Create an instance of the database
            Database oDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            // The batch id is built from the acting admin's user id and passed to the procedure as
            // its last argument.
            string sBatchId = GenericMethods.GenerateBatchId(objUser.UserId);
            try
            {
                // The values bind by position. The acting admin's id follows the new password,
                // then the fixed values 0 and 1, then the batch id.
                iReturnValue = oDatabase.ExecuteNonQuery("stp_WAResetPwdAndUpdateStatus", strClientId, strGroupId, strNewPassword,
                                                objUser.UserId, 0, 1, sBatchId);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "ResetUserPassword", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            // Success requires the affected-row count to be exactly 1. An exception is logged and
            // swallowed, which leaves iReturnValue at 0, so a database failure, zero rows or
            // several rows all give the failure message.
            if (iReturnValue == 1)
            {
                oGenericResponse.ResponseStatus = true;
                oGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA296"));
            }
            else
            {
                oGenericResponse.ResponseStatus = false;
                oGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA289"));
            }
            return oGenericResponse;

        }

        /// <summary>
        /// Works like ResetUserPassword but calls the PM procedure and adds iSendMode as the final
        /// positional argument.
        /// </summary>
        public static GenericResponse ResetUserPasswordForPM(AdminUser objUser, string strClientId,
           string strGroupId, string strNewPassword, int iSendMode)
        {
            GenericResponse oGenericResponse = new GenericResponse();
            int iReturnValue = 0;

            //Create an instance of the database
            Database oDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            string sBatchId = GenericMethods.GenerateBatchId(objUser.UserId);
            try
            {
                // A failure here is logged under this method's name and then reported through the
                // same exactly-one-row test below.
                iReturnValue = oDatabase.ExecuteNonQuery("stp_WAResetPwdAndUpdateStatusForPM", strClientId, strGroupId, strNewPassword,
                                                objUser.UserId, 0, 1, sBatchId, iSendMode);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "ResetUserPasswordForPM", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            if (iReturnValue == 1)
            {
                oGenericResponse.ResponseStatus = true;
                oGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA296"));
            }
            else
            {
                oGenericResponse.ResponseStatus = false;
                oGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA289"));
            }
            return oGenericResponse;

        }

        /// <summary>
        /// Queues a password change for one web-admin user through a mailer-request procedure. The
        /// user is identified by strWAUserId instead of a client and group pair, and success
        /// follows the same exactly-one-row rule as the reset methods.
        /// </summary>
        public static GenericResponse ChangeUserPasswordForPM(AdminUser objUser, string strWAUserId, string strNewPassword, int iSendMode)
        {
            GenericResponse oGenericResponse = new GenericResponse();
            int iReturnValue = 0;

            //Create an instance of the database
            Database oDatabase = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            string sBatchId = GenericMethods.GenerateBatchId(objUser.UserId);
            try
            {
                // The values bind by position. The new password is passed last, after the batch id
                // and iSendMode, and 10, 0 and 0 are fixed values for this request.
                iReturnValue = oDatabase.ExecuteNonQuery("stp_WAInsertSingleMailerServiceReqForPM", strWAUserId, 10,
                                                objUser.UserId, 0, 0, sBatchId, iSendMode, strNewPassword);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteLog("User.cs", "ChangeUserPasswordForPM", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            }
            if (iReturnValue == 1)
            {
                oGenericResponse.ResponseStatus = true;
                oGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA296"));
            }
            else
            {
                oGenericResponse.ResponseStatus = false;
                oGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA289"));
            }
            return oGenericResponse;

        }

        /// <summary>
        /// This instance overload adds the bFromService flag. It records the flag and clears the
        /// sub-category field before any processing, then delegates to the overload that takes
        /// sendPwdForNewUser as its seventh argument.
        /// </summary>
        public GenericResponse SaveUploadedData(string strUploadIdentifier, DataTable dtDetails, AdminUser objUser, DataTable dtMapUsers, string strSubUploadCategoryId, bool bAddACL, bool bFromService, char sendPwdForNewUser = 'Y')
        {
            // Both fields are set before the delegated call, so that overload sees them during the
            // save. The field is cleared even though strSubUploadCategoryId is still passed on as
            // an argument.
            sSubUploadCatId = string.Empty;
            bStartsfromService = bFromService;
            return SaveUploadedData(strUploadIdentifier, dtDetails, objUser, dtMapUsers, strSubUploadCategoryId, bAddACL, sendPwdForNewUser);
        }


    }
}
