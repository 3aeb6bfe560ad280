using System;

namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// Holds the message of the error code field it is put on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultErrorMessageAttribute : Attribute
    {
        private string _message;

        public string Message
        {
            get { return _message; }
        }

        public DefaultErrorMessageAttribute(string message)
        {
            _message = message;
        }
    }
}
