using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using LORVETRO.GenericBL;
using LORVETRO.UserBL;

namespace Example
{
    /// <summary>
    /// Does the web admin's part: signs in an admin, uploads a user sheet (CSV) and lists the users.
    /// Usage: Example.exe USER GROUP PASSWORD SHEET.csv
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: Example.exe USER GROUP PASSWORD SHEET.csv");
                return 2;
            }
            // The web host's context: settings are read first, then the page cache is set up.
            string strRead = GenericConfigManager.WEBADMIN_CONN_STRING;
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));

            // The login page sends the password in its stored (encrypted) form.
            AdminUser objAdmin = new AdminUser();
            GenericResponse objLogin = objAdmin.AuthenticateUser(args[0], GenericMethods.EncryptPassword(args[2]), "", args[1], "127.0.0.1",
                Guid.NewGuid().ToString("N"), true, true, false, "");
            Console.WriteLine("Login: " + string.Join("; ", objLogin.Messages));
            if (!objAdmin.LoggedIn)
                return 1;

            DataTable dtSheet = ReadCsv(args[3]);
            GenericResponse objUpload = new User().SaveUploadedData(((int)UploadIdentifiers.User).ToString(), dtSheet, objAdmin, null,
                ((int)UploadSubCategoryIdentifiers.CreateUser).ToString(), false);
            Console.WriteLine("Upload, rows with errors: " + string.Join("; ", objUpload.Messages));
            if (objUpload.ResponseDataset != null)
            {
                foreach (DataTable dtResult in objUpload.ResponseDataset.Tables)
                    Print(dtResult);
            }

            GenericResponse objList = User.GetUserList(100, objAdmin, objAdmin.UserId, objAdmin.GroupId, "", "", "", "", "", "", "", 0, "", "", "", "", "", "", "");
            // The users of the sheet that the upload created.
            Console.WriteLine("Users created:");
            DataTable dtUsers = objList.ResponseObject as DataTable;
            if (dtUsers != null)
            {
                string[] arrIds = dtSheet.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Client Id"]).ToUpper()).ToArray();
                DataView dvCreated = new DataView(dtUsers) { RowFilter = "sUserId IN ('" + string.Join("','", arrIds.Select(s => s.Replace("'", "''"))) + "')" };
                Print(dvCreated.ToTable(false, "sUserId", "sGroupId", "sFirstName", "sLastName", "sCity", "nStatus"));
            }
            return 0;
        }

        /// <summary>
        /// A CSV sheet with a header row, every cell as text.
        /// </summary>
        private static DataTable ReadCsv(string strPath)
        {
            DataTable dtSheet = new DataTable();
            string[] arrLines = File.ReadAllLines(strPath).Where(l => l.Trim().Length > 0).ToArray();
            foreach (string strHeader in arrLines[0].Split(','))
                dtSheet.Columns.Add(strHeader.Trim());
            foreach (string strLine in arrLines.Skip(1))
                dtSheet.Rows.Add(strLine.Split(',').Select(s => (object)s.Trim()).ToArray());
            return dtSheet;
        }

        private static void Print(DataTable dtTable)
        {
            if (dtTable == null)
                return;
            Console.WriteLine("  " + string.Join(" | ", dtTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow drRow in dtTable.Rows)
                Console.WriteLine("  " + string.Join(" | ", drRow.ItemArray));
        }
    }
}
