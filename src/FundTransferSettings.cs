/*
 * Reads and writes the fund transfer settings in the web admin database through stored procedures,
 * and checks the details a user gives for an offline fund transfer request. Properties carry the
 * six values that UpdateFundTransParams saves. The static readers return whatever dataset their
 * procedure yields inside a GenericResponse. Nothing is cached, so each read runs a query. Only
 * OfflineFundTransRequest catches errors; the other methods let database exceptions reach the
 * caller.
 */
using LORVETRO.GenericBL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;

/// <summary>
/// Summary description for FundTransferManager
/// </summary>
namespace LORVETRO.UserBL
{
    public class FundTransferSettings 
    {
        private int _nParameter1;
        private int _nParameter2;
        private string _sDisplayName1;
        private string _sDisplayName2;
        private string _sDisclaimer;
        private string _sEnteredBy;


        public int Parameter1
        {
            get { return _nParameter1; }
            set { _nParameter1 = value; }
        }

        public int Parameter2
        {
            get { return _nParameter2; }
            set { _nParameter2 = value; }
        }

        public string DisplayName1
        {
            get { return _sDisplayName1; }
            set { _sDisplayName1 = value; }
        }

        public string DisplayName2
        {
            get { return _sDisplayName2; }
            set { _sDisplayName2 = value; }
        }

        public string Disclaimer
        {
            get { return _sDisclaimer; }
            set { _sDisclaimer = value; }
        }

        public string EnteredBy
        {
            get { return _sEnteredBy; }
            set { _sEnteredBy = value; }
        }

        /// <summary>
        /// Status is false only for a null dataset. An empty dataset still reports success, so
        /// callers must check table and row counts themselves.
        /// </summary>
        public static GenericResponse GetFundTransferParamMasterList()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            Database database = null;
            database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            objResponse.ResponseDataset = database.ExecuteDataSet("stp_WAGetFundTransParamsMaster");
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
            }
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }



        public static GenericResponse GetFundTransferParamList()
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            Database database = null;
            database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            objResponse.ResponseDataset = database.ExecuteDataSet("stp_WAGetFundTransParams");
            if (objResponse.ResponseDataset == null)
            {
                objResponse.ResponseStatus = false;
            }
            else
                objResponse.ResponseStatus = true;
            return objResponse;
        }



        public GenericResponse UpdateFundTransParams()
        {
            GenericResponse objResponse = new GenericResponse();
            Database database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);
            objResponse.Messages = new List<string>();
            string sMsg = string.Empty;
            // Values bind to stp_WAUpdateFundTransParams by position: each parameter number
            // precedes its display name, then come Disclaimer and EnteredBy. A positive row count
            // is success; otherwise the text of message code WA5 is returned.
            int nRowAffected = database.ExecuteNonQuery("stp_WAUpdateFundTransParams", _nParameter1, _sDisplayName1, _nParameter2, _sDisplayName2,
                _sDisclaimer, _sEnteredBy);
            if (nRowAffected > 0)
            {
                objResponse.ResponseStatus = true;
                objResponse.Messages.Add("Settings Saved Sucessfully");
            }
            else
            {
                objResponse.ResponseStatus = false;
                objResponse.Messages.Add(MsgManager.GetMsgCodeValue("WA5"));
            }
            return objResponse;
        }


        public static GenericResponse OfflineFundTransRequest(string strUserId,string strGroupId, string strEmail, string strMobile, string strPAN)
        {
            GenericResponse objResponse = new GenericResponse();
            objResponse.Messages = new List<string>();

            int nRetVal = 0;
            string strRetMsg = string.Empty;
            Database database = null;
            // Creating the database object sits outside the try, so a failure there propagates
            // instead of producing the failure response.
            database = DatabaseFactory.CreateDatabase(GenericConfigManager.WEBADMIN_CONN_STRING, true);

            try
            {
                // Email and mobile pass through GenericMethods.Compress before the call, while
                // user id, group id and PAN go as given. The scalar is unboxed straight to int, so
                // a null or non-int result throws, and the catch below reports it as a failure.
                nRetVal = (int)database.ExecuteScalar("stp_WAValidateDataForOfflineFundTrans", strUserId, strGroupId, GenericMethods.Compress(strEmail), GenericMethods.Compress(strMobile), strPAN);

                // Only a result of exactly 1 is success; any other value gives status false with
                // the text "Invalid details provided".
                if (nRetVal == 1)
                {
                    objResponse.ResponseStatus = true;
                }
                else
                {
                    objResponse.ResponseStatus = false;
                    strRetMsg = "Invalid details provided";
                }
                // Messages gets exactly one entry on every path: empty text on success, the
                // invalid-details text otherwise, or the catch's failure text.
                objResponse.Messages.Add(strRetMsg);
            }
            catch (Exception ex)
            {
                objResponse.ResponseStatus = false;
                nRetVal = 0;
                objResponse.Messages.Add("Offline Fund Transfer failed");
            }
            return objResponse;
        }


    }
}
