namespace NetNetSL
{
    /// <summary>
    /// The scheduler API's answer.
    /// </summary>
    public class RestGenericResponse
    {
        public bool ResponseStatus { get; set; }

        public string ResponseMessage { get; set; }
    }
}
