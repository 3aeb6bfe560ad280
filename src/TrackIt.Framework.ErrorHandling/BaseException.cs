using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// An exception whose message comes from an ErrorCode: the DefaultErrorMessage of the code's
    /// field, formatted with the parameters in order. The resource library that names the messages
    /// is not part of this code, so the default message is the message.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        public BaseException()
        {
        }

        public BaseException(ErrorCode code, params object[] parameters)
            : base(GetMessage(code, parameters))
        {
        }

        public BaseException(Exception wrappedException, ErrorCode code, params object[] parameters)
            : base(GetMessage(code, parameters), wrappedException)
        {
        }

        public BaseException(Exception wrappedException)
            : base(wrappedException.Message, wrappedException)
        {
        }

        protected BaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string GetMessage(ErrorCode code, object[] parameters)
        {
            foreach (FieldInfo field in code.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DefaultErrorMessageAttribute attribute = (DefaultErrorMessageAttribute)Attribute.GetCustomAttribute(field, typeof(DefaultErrorMessageAttribute));
                if (attribute != null && ReferenceEquals(field.GetValue(null), code))
                    return String.Format(attribute.Message, parameters);
            }

            return code.Code;
        }
    }
}
