namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// Base class of the error code sets; each code is a public static field of its class, and
    /// the field's DefaultErrorMessageAttribute holds its message.
    /// </summary>
    public abstract class ErrorCode
    {
        private string _code;

        /// <summary>
        /// Gets the code string, such as "Deployment.Database.005".
        /// </summary>
        public string Code
        {
            get { return _code; }
        }

        protected ErrorCode(string code)
        {
            _code = code;
        }
    }
}
