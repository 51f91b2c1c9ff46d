using System.Collections.Generic;
using System.Data;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// The result every business method hands back to the web admin's pages.
    /// </summary>
    public class GenericResponse
    {
        /// <summary>
        /// A new response starts as a success with an empty message list; callers add messages
        /// and clear the status when something fails.
        /// </summary>
        public GenericResponse()
        {
            Messages = new List<string>();
            ResponseStatus = true;
        }

        /// <summary>
        /// True when the call succeeded.
        /// </summary>
        public bool ResponseStatus { get; set; }

        /// <summary>
        /// Messages for the page, in the order they were added.
        /// </summary>
        public List<string> Messages { get; set; }

        /// <summary>
        /// Result tables, when the call returns several.
        /// </summary>
        public DataSet ResponseDataset { get; set; }

        /// <summary>
        /// A single result: a table, a row, a string or any other object.
        /// </summary>
        public object ResponseObject { get; set; }

        /// <summary>
        /// A numeric result code.
        /// </summary>
        public int ResponseCode { get; set; }

        /// <summary>
        /// A text result.
        /// </summary>
        public string ResponseString { get; set; }

        /// <summary>
        /// Number of records saved successfully.
        /// </summary>
        public int SucessRecords { get; set; }
    }
}
