/*
 * Turns a User's state into XML for a save stored procedure, sends it to the database, and checks
 * profile fields before a save. SaveMultipleUserDetails picks sections from a bit mask. Each
 * section comes either from a name/value dictionary fed to CreateElementXML or from hand-built
 * strings whose attributes go through AttrValue, and every element is stamped with
 * strIncrementalId. SaveUserDetails wraps the result in a UserList root, hands it to
 * stp_WASaveUser and turns any failure into a failed GenericResponse. UpdateOdinConnectDetails
 * separately writes contact details to a second database for ODIN users, and the Validate methods
 * each run independent checks that add the MF47 message once per failed check.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Xml;
using System.Security;
using LORVETRO.GenericBL;

namespace LORVETRO.UserBL
{
    public partial class User : BaseUser
    {
        // In OdinConnect Central DB's, Update Odin Connect's dp details and contact details
        private void UpdateOdinConnectDetails()
        {
            // Does nothing when bOdinUser is false, so only ODIN users are written to this second
            // database, reached through the connection string held in
            // UserInfo.OCProfileDBConString.
            if (bOdinUser)
            {
                Database objDB = DatabaseFactory.CreateDatabase(UserInfo.OCProfileDBConString, true);
                try
                {
                    // Arguments are bound to the procedure's parameters by position, so their
                    // order must match its parameter list; the final 'C' is a fixed character
                    // passed on every call.
                    objDB.ExecuteNonQuery("stp_UpdateOdinConnectUserDetails", UserId, GroupId, FirstName, AddressLine1, AddressLine2, AddressLine3,
                        City, PINCode, Phone, Fax, MobileNo, EMailId, 'C');

                }
                catch (Exception objError)
                {
                    // Unlike SaveUserDetails, the error is logged and then rethrown unchanged, so
                    // callers see the original exception.
                    ErrorLog.WriteLog("User.cs", "UpdateOdinConnectDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objError);
                    throw;
                }
            }
        }

        /// <summary>
        /// This method will be used to club master page details and save using single call.
        /// Define new components (2,4,8,16,32) to save details in below method.
        /// </summary>
        /// <param name="iMaskedValue"></param>
        /// <returns></returns>
        public string SaveMultipleUserDetails(int iMaskedValue)
        {
            // Each section starts empty, so a section whose bit is off adds nothing to the output.
            string strBasicInfoXML = string.Empty,strPersonalInfoXML=string.Empty,strBankInfoXML=string.Empty,strProductXML=string.Empty,strPtnXml=string.Empty;
            // Each bit selects one section on its own: iMaskedValue 6 (2 + 4) builds basic and
            // personal information only, and 62 (2 + 4 + 8 + 16 + 32) builds all five; bit 1 and
            // bits above 32 select nothing here.
            if ((2 & iMaskedValue) == 2)
            {
                strBasicInfoXML = CreateBasicInfoXml();
            }
            if ((4 & iMaskedValue) == 4)
            {
                strPersonalInfoXML = CreatePersonalInfoXml();
            }
            if ((8 & iMaskedValue) == 8)
            {
                strBankInfoXML = CreateBankInfoXml();
            }
            if ((16 & iMaskedValue) == 16)
            {
                strProductXML = CreateProductDetailsXml();
            }
            if ((32 & iMaskedValue) == 32)
            {
                strPtnXml = CreatePtnDetailsXml();
            }
            
            // ID, ClientId, GroupId, Mode and NewUserRegsId go through AttrValue, so a quote,
            // ampersand or angle bracket in them cannot end the attribute early.
            string strInputXML = "<UserDetails ID=\"" + AttrValue(strIncrementalId) + "\" ClientId=\"" + AttrValue(this.UserId) + "\"" +
            " GroupId=\"" + AttrValue(this.GroupId) + "\" Status=\"" + iUserStatus.ToString() + "\" " +
            " Mode=\"" + AttrValue(this.strMode) + "\" NewUserRegsId=\"" + AttrValue(this.strNewUserRegsId) + "\">";

            // Sections are appended in the fixed order basic, personal, bank, product, PTN,
            // whatever the order of the bits.
            strInputXML = strInputXML + strBasicInfoXML + strPersonalInfoXML + strBankInfoXML + strProductXML + strPtnXml;

            strInputXML += "</UserDetails>";
            // The string is returned, not saved; SaveUserDetails later wraps this per-user
            // fragment in a UserList root.
            return strInputXML;
        }

        /// <summary>
        /// Save inserted user into DB
        /// </summary>
        /// <param name="strUserDetailsXML"></param>
        /// <param name="strLoggedinUser"></param>
        /// <returns></returns>
        public static GenericResponse SaveUserDetails(string strUserDetailsXML,string strLoggedinUser)
        {
            // Static, so it needs no User instance; it only forwards the prepared XML and the
            // logged-in user name.
            GenericResponse objGenericResponse = new GenericResponse();
            Database objDBServer;
            try
            {
                // The UserList root lets the input hold several UserDetails fragments back to
                // back, each produced by SaveMultipleUserDetails, and still form one XML document.
                strUserDetailsXML = "<UserList>" + strUserDetailsXML + "</UserList>";
                // Messages is created here, before any database work, so the catch block below can
                // add to it.
                objGenericResponse.Messages = new List<string>();


                {
                    // The user is saved to the web admin database named by
                    // GenericConfigManager.WEBADMIN_CONN_STRING, not to the ODIN Connect database
                    // that UpdateOdinConnectDetails uses.
                    objDBServer = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
                    // The third argument passes ConfigManager.USER_DATA_IN_REDIS_FLAG through to
                    // the procedure; the DataSet it returns goes back unchanged for the caller to
                    // read.
                    objGenericResponse.ResponseDataset = objDBServer.ExecuteDataSet("stp_WASaveUser", strUserDetailsXML, strLoggedinUser, ConfigManager.USER_DATA_IN_REDIS_FLAG);
                }
            }
            catch (Exception objError)
            {
                // The exception is not rethrown after logging, so callers must check
                // ResponseStatus and Messages rather than catch.
                ErrorLog.WriteLog("User.cs", "SaveUserDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, objError);
                objGenericResponse.ResponseStatus = false;
                // The message text comes from MsgManager under the code WA5, whatever the
                // underlying error was.
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            // If anything above throws, the response comes back as a failure with no
            // ResponseDataset.
            return objGenericResponse;
        }

        /// <summary>
        /// This method will be used to build the basic information XML.
        /// </summary>
        /// <returns></returns>
        public string CreateBasicInfoXml()
        {
            // Each key becomes a child element name in CreateElementXML and each value its text,
            // so keys must be distinct (Dictionary.Add throws on a duplicate) and every value must
            // be non-null.
            Dictionary<string, string> objNodeVal = new Dictionary<string, string>();
            objNodeVal.Add("ID",strIncrementalId);
            objNodeVal.Add("Password", this.Password);
            objNodeVal.Add("CategoryId", System.Convert.ToString(this.Category));
            objNodeVal.Add("RoleId", this.Role);
            objNodeVal.Add("BrokerCode", this.BrokerCode);
            objNodeVal.Add("SubBrokerCode", this.SubBrokerCode);
            objNodeVal.Add("ProductsAllowed", this.ProductsAllowed.ToString());
            // Booleans are sent as "1" or "0" through Convert.ToInt32, the same encoding used for
            // the other flags in this file.
            objNodeVal.Add("LoginThruODIN", Convert.ToInt32(bLoginThroughOdin).ToString());
            objNodeVal.Add("ODINUser", Convert.ToInt32(bOdinUser).ToString());
            return CreateElementXML("BasicInformation", objNodeVal);
        }

        /// <summary>
        /// This method will be used to build the Ptn information XML.
        /// </summary>
        /// <returns></returns>
        public string CreatePtnDetailsXml()
        {
            // Carries only the identifier and iPwdSendMode; SaveMultipleUserDetails includes this
            // PtnDetails section under bit 32.
            Dictionary<string, string> objNodeVal = new Dictionary<string, string>();
            objNodeVal.Add("ID", strIncrementalId);
            objNodeVal.Add("PwdSendMode", iPwdSendMode.ToString());
            return CreateElementXML("PtnDetails", objNodeVal);
        }
      
        /// <summary>
        /// This method will be used to build the personal informagtion xml.
        /// </summary>
        /// <returns></returns>
        public string CreatePersonalInfoXml()
        {
            // Emits a ContactDetails element; SaveMultipleUserDetails includes it under bit 4.
            Dictionary<string, string> objNodeVal = new Dictionary<string, string>();
            objNodeVal.Add("ID", strIncrementalId);
            objNodeVal.Add("FirstName", this.FirstName);
            objNodeVal.Add("LastName", this.LastName);
            objNodeVal.Add("DOB", strDOB);
            // Several keys come from CSVCol constants rather than literals, so those element names
            // follow whatever the constants hold.
            objNodeVal.Add(CSVColGender,strGender);
            objNodeVal.Add(CSVColFatherHusbandName, strFatherHusbandName);
            objNodeVal.Add("PanNo",strPANNo);
            objNodeVal.Add("Address1",strAddressLine1);
            objNodeVal.Add("Address2",strAddressLine2);
            objNodeVal.Add("Address3",strAddressLine3);
            objNodeVal.Add(CSVColCity,strCity);
            objNodeVal.Add("State",strState);
            // The country is written under the "Country" key.
            objNodeVal.Add(CSVColAlternateCountry,strCountry);
            objNodeVal.Add("PinCode",strPINCode);
            // Phone, mobile and e-mail are byte arrays, the same ones ValidateUserContactMFDetails
            // passes to GenericMethods.UnCompress, and are sent Base64-encoded; a null array
            // leaves its element out rather than sending an empty one.
            if (byPhone != null) objNodeVal.Add("PhoneNo", Convert.ToBase64String(byPhone));
            if (byMobileNo != null) objNodeVal.Add("MobileNo", Convert.ToBase64String(byMobileNo));
            if (byEmailId != null) objNodeVal.Add(CSVColEmail, Convert.ToBase64String(byEmailId));
            // Unlike the byte arrays, string fields are added unconditionally, so a null one makes
            // CreateElementXML throw when it calls ToString on the value.
            objNodeVal.Add("FaxNo",strFax);
            objNodeVal.Add(CSVColOccupation,strOccupation);
            objNodeVal.Add(CSVColTaxStatus,strTaxStatus);
            // KYC and Form60 flags become "1" or "0".
            objNodeVal.Add("KYC", Convert.ToInt32(this.bKYCCompleted).ToString());
            objNodeVal.Add("Form60", Convert.ToInt32(this.bForm60Submitted).ToString());
            return CreateElementXML("ContactDetails", objNodeVal);
        }
        
        /// <summary>
        /// This method will be used to build the bank information xml from List<UserBank> object.
        /// </summary>
        /// <returns></returns>
        public string CreateBankInfoXml()
        {
            // Builds one Bank element per entry in BankDetails and concatenates them; an empty
            // list yields "<BankDetails></BankDetails>", while a null BankDetails makes the
            // foreach throw.
            string strReturn = string.Empty;
            Dictionary<string, string> objNodeVal = new Dictionary<string, string>();

            foreach (UserBank objUserBank in BankDetails)
            {
                // One dictionary is reused across iterations, so it is cleared first; without
                // Clear the second Add of "ID" would throw.
                objNodeVal.Clear();
                objNodeVal.Add("ID", strIncrementalId);
                objNodeVal.Add("BankId", objUserBank.BankId);
                objNodeVal.Add("ProductType", objUserBank.ProductType);
                objNodeVal.Add("BranchName", objUserBank.BranchName);
                objNodeVal.Add("BranchCity", objUserBank.BranchCity);
                objNodeVal.Add("AccountNo", objUserBank.AccountNo);
                // The IFSC code is keyed by the CSVColBankIFSC constant; every other key in this
                // loop is a literal.
                objNodeVal.Add(CSVColBankIFSC, objUserBank.IFSC);
                objNodeVal.Add("CustomerId", objUserBank.CustomerId);
                objNodeVal.Add("AccountType", objUserBank.AccountType);
                objNodeVal.Add("DefaultBank", Convert.ToInt32(objUserBank.IsDefault).ToString());
                objNodeVal.Add("WithdrawAllowed", Convert.ToInt32(objUserBank.IsWithdrawAllowed).ToString());
                strReturn += CreateElementXML("Bank", objNodeVal);
            }

            // The wrapper is added even when there are no banks, unlike CreateProductDetailsXml,
            // which returns an empty string when it has no content.
            return "<BankDetails>" + strReturn + "</BankDetails>";
        }

        /// <summary>
        /// This method will be used to build the product base details.
        /// Bit value 4 - IPO
        /// Bit value 2 - MF
        /// </summary>
        /// <returns></returns>


        public string CreateProductDetailsXml()
        {
            // ProductsAllowed is its own bit mask, separate from iMaskedValue: bit 4 adds IPO, bit
            // 2 adds mutual fund, and the DP section is always tried.
            string strReturn = string.Empty;
            if ((4 & this.ProductsAllowed) == 4)
                strReturn += CreateIPODetailsXml();

            // CreateDPDetailsXml returns an empty string when there is no DP list, so
            // ProductsAllowed 0 with no DP entries gives an empty result.
            strReturn += CreateDPDetailsXml();

            if ((2 & this.ProductsAllowed) == 2)
                strReturn += CreateMutualFundDetailsXml();

            // Only non-empty content gets the ProductDetails wrapper; for example, ProductsAllowed
            // 6 with one DP account gives IPO, DPDetails and MutualFund inside it, in that order.
            if (strReturn.Length > 0)
                strReturn = "<ProductDetails>" + strReturn + "</ProductDetails>";

            return strReturn;
        }


        /// <summary>
        /// CreateMutualFundDetailsXml
        /// </summary>
        /// <returns>It returns the XML of Mutualfund. It includes to have root node "MutualFund"</returns>
        private string CreateMutualFundDetailsXml()
        {
            // Always writes four MF children, coded MF-2, MF-3, MF-G and MF-N, from
            // objMFSecondApplicant, objMFThirdApplicant, objMFGuardian and objMFNominee, so all
            // four objects must be set.
            string strChildNodes = string.Empty;
            Dictionary<string, string> objNodeValue = new Dictionary<string, string>();

            objNodeValue.Add("ID", strIncrementalId);
            objNodeValue.Add(CSVColCode, "MF-2");
            objNodeValue.Add("FName", this.objMFSecondApplicant.ApplicantFirstName);
            objNodeValue.Add("LName", this.objMFSecondApplicant.ApplicantLastName);
            objNodeValue.Add("PanNo", this.objMFSecondApplicant.ApplicantPANNo);
            // Every MF element gets the same nine children; fields that do not apply, such as DOB
            // and Relation for the second applicant, are sent as empty strings.
            objNodeValue.Add("DOB", string.Empty);
            // Form60 is compared with true and mapped to "1" or "0".
            objNodeValue.Add("Form60", this.objMFSecondApplicant.IsApplicantForm60Submitted == true ? "1" : "0");
            objNodeValue.Add("Relation", string.Empty);
            objNodeValue.Add("Address", string.Empty);
            strChildNodes += CreateElementXML("MF", objNodeValue);

            // The shared dictionary is cleared before each applicant so the same keys can be added
            // again.
            objNodeValue.Clear();
            objNodeValue.Add("ID", strIncrementalId);
            objNodeValue.Add(CSVColCode, "MF-3");
            objNodeValue.Add("FName", this.objMFThirdApplicant.ApplicantFirstName);
            objNodeValue.Add("LName", this.objMFThirdApplicant.ApplicantLastName);
            objNodeValue.Add("PanNo", this.objMFThirdApplicant.ApplicantPANNo);
            objNodeValue.Add("DOB", string.Empty);
            objNodeValue.Add("Form60", this.objMFThirdApplicant.IsApplicantForm60Submitted == true ? "1" : "0");
            objNodeValue.Add("Relation", string.Empty);
            objNodeValue.Add("Address", string.Empty);
            strChildNodes += CreateElementXML("MF", objNodeValue);

            objNodeValue.Clear();
            objNodeValue.Add("ID", strIncrementalId);
            objNodeValue.Add(CSVColCode, "MF-G");
            objNodeValue.Add("FName", this.objMFGuardian.ApplicantFirstName);
            objNodeValue.Add("LName", this.objMFGuardian.ApplicantLastName);
            objNodeValue.Add("PanNo", this.objMFGuardian.ApplicantPANNo);
            // Of the four entries, only the guardian and the nominee carry a date of birth and an
            // address.
            objNodeValue.Add("DOB", this.objMFGuardian.ApplicantDOB);
            objNodeValue.Add("Form60", this.objMFGuardian.IsApplicantForm60Submitted == true ? "1" : "0");
            objNodeValue.Add("Relation", string.Empty);
            objNodeValue.Add("Address", objMFGuardian.ApplicantAddress);
            strChildNodes += CreateElementXML("MF", objNodeValue);

            objNodeValue.Clear();
            objNodeValue.Add("ID", strIncrementalId);
            objNodeValue.Add(CSVColCode, "MF-N");
            objNodeValue.Add("FName", this.objMFNominee.ApplicantFirstName);
            objNodeValue.Add("LName", this.objMFNominee.ApplicantLastName);
            // The nominee sends empty PanNo and Form60 but is the only entry with a Relation
            // value.
            objNodeValue.Add("PanNo", string.Empty);
            objNodeValue.Add("DOB", this.objMFNominee.ApplicantDOB);
            objNodeValue.Add("Form60", string.Empty);
            objNodeValue.Add("Relation", this.objMFNominee.ApplicantRelation);
            objNodeValue.Add("Address", objMFNominee.ApplicantAddress);
            strChildNodes += CreateElementXML("MF", objNodeValue);

            // Payment mechanism, holding mode and exchange codes become MutualFund attributes
            // escaped by AttrValue, with the four MF elements nested inside as already-escaped
            // XML.
            return "<MutualFund ID=\"" + AttrValue(strIncrementalId) + "\" PAYMEC=\"" + AttrValue(strPayMech) + "\" PAYMECCode=\"" + AttrValue(strPayMechCode) + "\"" +
            " CAMSPAYMEC=\"" + AttrValue(strCAMSPayMech) + "\" HOLDINGMODE=\"" + AttrValue(strMFHoldingMode) + "\" MFEXCHANGEALLOWED=\"" + AttrValue(MFExchangeAllowed) + "\"" + 
            " BSEUCC=\"" + AttrValue(BSEUCC) + "\" BSETransactionMode=\"" + AttrValue(BSETransactionMode) + "\" BSEUCCMode=\"" 
            + AttrValue(BSEUCCMode) + "\" NSEUCC=\"" + AttrValue(NSEUCC) + "\" NSEUCC2=\"" + AttrValue(NSEUCC2) + "\" NSEUCC3=\"" + AttrValue(NSEUCC3) + "\">" + 
            strChildNodes + "</MutualFund>";
        }


        /// <summary>
        /// This method will be used to build the IPO related XML
        /// </summary>
        /// <returns></returns>
        private string CreateIPODetailsXml()
        {
            // Produces an element with attributes only and no children; each value is escaped by
            // AttrValue.
            return "<IPO ID=\"" + AttrValue(strIncrementalId) + "\" ApplicationCategory=\"" + AttrValue(strApplicationCategory) +
                "\" ClientType=\"" + AttrValue(strClientType) + "\"></IPO>";
        }

        /// <summary>
        /// CreateDPDetailsXml
        /// </summary>
        /// <returns>It returns the XML of Depository. It includes MF and IPO both currently. It includes to have root node "DepositoryDetail"</returns>
        private string CreateDPDetailsXml()
        {
            // Reads lstClientDPList; a null or empty list returns an empty string with no
            // DPDetails wrapper.
            string strReturn = string.Empty;
            string strDPDetail = string.Empty;
            Dictionary<string, string> objNodeValue = new Dictionary<string, string>();
            List<IPODPDetails> lstClientInfo = lstClientDPList;
            List<UserApplicant> lstDetailsInfo = null;
            if ((lstClientInfo != null) && lstClientInfo.Count > 0)
            {
                for (int i = 0; i < lstClientInfo.Count; i++)
                {
                    // objDPDetails and objDPUserApplicant are instance fields, so after this
                    // method they hold the last DP account and applicant processed.
                    objDPDetails = lstClientInfo[i];
                    // Each account's ApplicantDetails must be non-null, since the inner loop reads
                    // its Count.
                    lstDetailsInfo = objDPDetails.ApplicantDetails;

                    // Reset for each account so one DPDetail holds only its own applicants' DP
                    // elements.
                    strDPDetail = string.Empty;
                    for (int iInner = 0; iInner < lstDetailsInfo.Count; iInner++)
                    {
                        objDPUserApplicant = lstDetailsInfo[iInner];

                        objNodeValue.Clear();
                        objNodeValue.Add("ID", strIncrementalId);
                        objNodeValue.Add(CSVColCode, objDPUserApplicant.ApplicantCode);
                        // DPId and ClientBeneficiaryId are repeated on every DP child as well as
                        // in the enclosing DPDetail's attributes.
                        objNodeValue.Add("DPId", objDPDetails.DPId);
                        objNodeValue.Add("ClientBeneficiaryId", objDPDetails.ClientBeneficiaryId);
                        objNodeValue.Add("FName", objDPUserApplicant.ApplicantFirstName);
                        objNodeValue.Add("LName", objDPUserApplicant.ApplicantLastName);
                        objNodeValue.Add("PanNo", objDPUserApplicant.ApplicantPANNo);
                        objNodeValue.Add("DOB", objDPUserApplicant.ApplicantDOB);
                        objNodeValue.Add("Form60", Convert.ToInt32(objDPUserApplicant.IsApplicantForm60Submitted).ToString());
                        objNodeValue.Add("Relation", objDPUserApplicant.ApplicantRelation);
                        objNodeValue.Add("Address", objDPUserApplicant.ApplicantAddress);
                        strDPDetail += CreateElementXML("DP", objNodeValue);

                    }

                    // Example: two accounts with two and one applicants give two DPDetail elements
                    // holding two and one DP elements, and DefaultDP is "1" only where IsDefaultDP
                    // is true.
                    int iDefaultDP=0;
                    if (objDPDetails.IsDefaultDP) iDefaultDP = 1;
                    strReturn += "<DPDetail ID=\"" + AttrValue(strIncrementalId) + "\" DPId=\"" + AttrValue(objDPDetails.DPId) + "\" ClientBeneficiaryId=\"" + AttrValue(objDPDetails.ClientBeneficiaryId) + "\"" +
                    " HoldingType=\"" + AttrValue(objDPDetails.HoldingType) + "\" DefaultDP=\"" + iDefaultDP.ToString() + "\" Remark=\"" + AttrValue(objDPDetails.DPRemark) + "\">" + strDPDetail + "</DPDetail>";

                }
                // The wrapper is added only inside the non-empty branch.
                strReturn = "<DPDetails>" + strReturn + "</DPDetails>";
            }
            return strReturn;
        }

        /// <summary>
        /// This method will be used to build the second level details
        /// </summary>
        /// <returns></returns>
        public string CreateSecondLevelAuthDetailsXml()
        {
            // Builds an AuthDetails element from the token, vendor, status and attempt counters;
            // no bit in SaveMultipleUserDetails selects it, so it is not part of that method's
            // output.
            Dictionary<string, string> objNodeVal = new Dictionary<string, string>();
            objNodeVal.Add("ID", strIncrementalId);
            objNodeVal.Add("TokenId", strTokenId);
            // Numeric fields go through Convert.ToString, and the two level flags become "1" or
            // "0".
            objNodeVal.Add("VendorId", System.Convert.ToString(intVendorId));
            objNodeVal.Add("AuthStatus", System.Convert.ToString(intAuthStatus));
            objNodeVal.Add("LoginAttempts", System.Convert.ToString(intLoginAttempts));
            objNodeVal.Add("TokenState", System.Convert.ToString(intTokenState));
            objNodeVal.Add("LoginLevelStatus", Convert.ToInt32(bLoginLevelStatus).ToString());
            objNodeVal.Add("TransLevelStatus", Convert.ToInt32(bTransLevelStatus).ToString());
            return CreateElementXML("AuthDetails", objNodeVal);
        }
        

        /// <summary>
        /// Returns the value as text escaped for use inside a quoted XML attribute.
        /// </summary>
        private static string AttrValue(object objValue)
        {
            // SecurityElement.Escape replaces <, >, &, " and ' with entities, so "A&B" becomes
            // "A&amp;B"; a null value becomes an empty attribute instead of throwing.
            return objValue == null ? string.Empty : SecurityElement.Escape(objValue.ToString());
        }

        /// <summary>
        /// This method will be used to build the  XML
        /// </summary>
        /// <param name="strRootNodeName"></param>
        /// <param name="dcNodeValuePair"></param>
        /// <returns></returns>
        private string CreateElementXML(string strRootNodeName, Dictionary<string, string> dcNodeValuePair)
        {
            // Replaces the instance fields xmlDoc, xmlRoot and xmlNode on every call, so
            // afterwards they hold only the most recently built element.
            xmlDoc = new XmlDocument();
            // The root is created with an empty namespace URI, so no xmlns attribute appears in
            // the output.
            xmlRoot = xmlDoc.CreateNode(XmlNodeType.Element, strRootNodeName, string.Empty);
            foreach (KeyValuePair<string, string> kpElement in dcNodeValuePair)
            {
                // Dictionary keys become element names, so each must be a valid XML name or
                // CreateElement throws.
                xmlNode = xmlDoc.CreateElement(kpElement.Key);
                // Setting InnerText escapes the text, so these values need no AttrValue call; a
                // null value throws at ToString.
                xmlNode.InnerText = kpElement.Value.ToString();
                xmlRoot.AppendChild(xmlNode);
            }
            xmlDoc.AppendChild(xmlRoot);
            // InnerXml gives only the element, without an XML declaration, so callers can
            // concatenate the fragments into a larger document.
            return xmlDoc.InnerXml;
        }


        /// <summary>
        /// This method will hold the new individual users validation..
        /// </summary>
        /// <returns></returns>
        public GenericResponse ValidateUserBasicInformations(string strFlag)
        {
            // Every check is independent and none returns early, so one response can collect
            // several copies of MF47, one for each failed check.
            GenericResponse objGenericResponse = new GenericResponse();

            //GroupId
            if (string.IsNullOrEmpty(this.GroupId.Trim()))
            {
                // ResponseStatus is only ever set to false in this method, never back to true.
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            // "Y" is passed as the second argument here and for UserId, Category and father or
            // husband name, while first and last name pass an empty string; how the two differ is
            // decided inside GenericMethods.
            if (GenericMethods.ContainSpecialCharacters(this.GroupId.Trim(), "Y"))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // Length limits use the untrimmed value, so surrounding spaces count toward the
            // 20-character limit even though the empty check trims.
            if (this.GroupId.Length > 20)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //UserId
            if (AdminConfigManager.CLIENTID_AUTOGENERATION_FLAG == "OFF")
            {
                // UserId is checked only when AdminConfigManager.CLIENTID_AUTOGENERATION_FLAG is
                // exactly "OFF"; any other value skips the empty, special-character and
                // 10-character checks.
                if (string.IsNullOrEmpty(this.UserId.Trim()))
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }

                if (GenericMethods.ContainSpecialCharacters(this.UserId.Trim(), "Y"))
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
                if (this.UserId.Length > 10)
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
            }

            //Category
            if (string.IsNullOrEmpty(System.Convert.ToString(this.Category).Trim()))
            {
                // Category is converted with Convert.ToString before each check and must be
                // non-empty, free of special characters and at most 20 characters.
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (GenericMethods.ContainSpecialCharacters(System.Convert.ToString(this.Category).Trim(), "Y"))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            if (System.Convert.ToString(this.Category).Length > 20)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            //Status
            if (strFlag.Equals("CM"))
            {
                // Runs only when strFlag is "CM", compared case-sensitively; a null strFlag throws
                // at Equals.
                if (string.IsNullOrEmpty(System.Convert.ToString(this.iUserStatus).Trim()))
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }


            }
            return objGenericResponse;
        }

        /// <summary>
        /// This method will hold the new individual users validation..
        /// </summary>
        /// <returns></returns>
        public GenericResponse ValidateUserContactDetails()
        {
            // Each field is read directly, so a null FirstName, LastName, strDOB, strGender or
            // strFatherHusbandName throws at Trim or Length.
            GenericResponse objGenericResponse = new GenericResponse();


            //FirstName
            if (string.IsNullOrEmpty(this.FirstName.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (GenericMethods.ContainSpecialCharacters(this.FirstName.Trim(), string.Empty))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // Names are limited to 25 characters, counted before trimming.
            if (this.FirstName.Length > 25)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //LastName
            if (string.IsNullOrEmpty(this.LastName.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (GenericMethods.ContainSpecialCharacters(this.LastName.Trim(), string.Empty))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            if (this.LastName.Length > 25)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            //DOB
            if (string.IsNullOrEmpty(this.strDOB.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // An empty DOB fails both this check and the previous one, giving two MF47 messages.
            if (!GenericMethods.IsDate(this.strDOB.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            //Gender
            if (string.IsNullOrEmpty(this.strGender.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // Gender must be exactly "M" or "F", case-sensitive; an empty value fails all three
            // gender checks, while "m" fails only the last.
            if (this.strGender.Length > 1)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            if (!this.strGender.Equals("M") && !this.strGender.Equals("F"))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //FatherHusbandName
            if (this.strFatherHusbandName.Length > 0)
            {
                // Father or husband name is optional; these checks run only when it has any
                // characters, with a 50-character cap.
                if (GenericMethods.ContainSpecialCharacters(this.strFatherHusbandName.Trim(), "Y"))
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
                if (this.strFatherHusbandName.Length > 50)
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
            }

            return objGenericResponse;
        }


        /// <summary>
        /// This method will hold the new individual users validation..
        /// </summary>
        /// <returns></returns>
        public GenericResponse ValidateUserContactMFDetails()
        {
            // Checks address, city, state, PIN, phone, fax, mobile, e-mail, occupation, PAN and
            // tax status, again adding MF47 for each failed check without stopping.
            GenericResponse objGenericResponse = new GenericResponse();


            //AddressLine1
            if (string.IsNullOrEmpty(this.strAddressLine1.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (this.strAddressLine1.Length > 40)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //AddressLine2
            if (string.IsNullOrEmpty(this.strAddressLine2.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (this.strAddressLine2.Length > 40)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //AddressLine3
            if (this.strAddressLine3.Length > 0)
            {
                if (this.strAddressLine3.Length > 40)
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
            }
            //city
            if (string.IsNullOrEmpty(this.strCity.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (this.strCity.Length > 40)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //state
            if (string.IsNullOrEmpty(this.strState.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (this.strState.Length > 40)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            //PINCode
            if (string.IsNullOrEmpty(this.strPINCode.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // The PIN must pass GenericMethods.IsNumeric and be at most 15 characters.
            if (!GenericMethods.IsNumeric(this.strPINCode))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            if (this.strPINCode.Length > 15)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            // byPhone must be non-null here, unlike in CreatePersonalInfoXml. The digit test runs
            // on the uncompressed text, but the 40 limit counts bytes of the stored value.
            if (this.byPhone.Length != 0)
            {
                if (!GenericMethods.IsNumeric(GenericMethods.UnCompress(this.byPhone)))
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
                if (this.byPhone.Length > 40)
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
            }

            // Fax is optional plain text; the digit check and the 40-character cap run only when
            // it is non-empty.
            if (this.strFax.Length > 0)
            {
                if (!GenericMethods.IsNumeric(this.strFax))
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));

                }
                if (this.strFax.Length > 40)
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
            }

            // Mobile follows the same rules as phone: the array must be non-null, and only a
            // non-empty one is uncompressed for the digit test and held to 40 bytes.
            if (this.byMobileNo.Length != 0)
            {
                if (!GenericMethods.IsNumeric(GenericMethods.UnCompress(this.byMobileNo)))
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
                if (this.byMobileNo.Length > 40)
                {
                    objGenericResponse.ResponseStatus = false;
                    objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
                }
            }

            // E-mail is required, and unlike phone and mobile its 50-character limit is measured
            // on the uncompressed text; UnCompress runs separately for each of the two checks.
            if (string.IsNullOrEmpty(GenericMethods.UnCompress(this.byEmailId)))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (GenericMethods.UnCompress(this.byEmailId).Length > 50)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //occupation
            if (string.IsNullOrEmpty(this.strOccupation.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // Occupation and tax status are measured after trimming and capped at 5 characters,
            // while the other limits in this file count the raw length.
            if (this.strOccupation.Trim().Length > 5)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            //PANNo
            if (string.IsNullOrEmpty(this.strPANNo.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // The PAN must be non-empty and free of special characters.
            if (GenericMethods.ContainSpecialCharacters(this.strPANNo.Trim(), "Y"))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }


            // The PAN must be exactly 10 characters long.
            if (!(this.strPANNo.Length == 10))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }
            // Tax status is required.
            if (string.IsNullOrEmpty(this.strTaxStatus.Trim()))
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }

            if (this.strTaxStatus.Trim().Length > 5)
            {
                objGenericResponse.ResponseStatus = false;
                objGenericResponse.Messages.Add(MsgManager.GetMsgCodeValue("MF47"));
            }


            return objGenericResponse;
        }


        /// <summary>
        /// ValidateUserBankDetails
        /// </summary>
        /// <returns>GenericResponse</returns>
        public GenericResponse ValidateUserBankDetails()
        {
            // Returns a new GenericResponse without reading BankDetails or any other field.
            GenericResponse objGenericResponse = new GenericResponse();

            return objGenericResponse;
        }
    }

}
