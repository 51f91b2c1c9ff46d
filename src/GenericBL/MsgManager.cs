using System.Collections.Generic;
using System.Xml;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Message texts by code, from Messages.xml that ships inside the library.
    /// </summary>
    public static class MsgManager
    {
        private static readonly Dictionary<string, string> dicMessages = Load();

        /// <summary>
        /// The text of a message code; the code itself when it is not in the file.
        /// </summary>
        public static string GetMsgCodeValue(string strCode)
        {
            string strText;
            return strCode != null && dicMessages.TryGetValue(strCode.Trim(), out strText) ? strText : strCode;
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> dicTexts = new Dictionary<string, string>();
            XmlDocument xmlDoc = new XmlDocument();
            using (var stream = typeof(MsgManager).Assembly.GetManifestResourceStream("LORVETRO.GenericBL.Messages.xml"))
            {
                xmlDoc.Load(stream);
            }
            foreach (XmlElement xmlMsg in xmlDoc.SelectNodes("/Messages/Message"))
                dicTexts[xmlMsg.GetAttribute("Code")] = xmlMsg.InnerText;
            return dicTexts;
        }
    }
}
