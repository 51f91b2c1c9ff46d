namespace Crypto
{
    /// <summary>
    /// Unpacks values that the order manager stores compressed.
    /// </summary>
    public static class FTCrypto
    {
        /// <summary>
        /// The text of a stored compressed value (GZip).
        /// </summary>
        public static string UnCompressDataXceedZip(byte[] arrData)
        {
            return LORVETRO.GenericBL.GenericMethods.UnCompress(arrData);
        }
    }
}
