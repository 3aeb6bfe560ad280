/*
 * Exception raised for deployment failures. Each of its constructors forwards its arguments
 * unchanged to BaseException, whether those are an ErrorCode such as a DeploymentErrorCode field
 * with its message parameters, a wrapped inner exception, or serialized state.
 */
using System;
using System.Runtime.Serialization;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Deployment.Common
{
    public class DeploymentException : BaseException
    {
        public DeploymentException() {}

        public DeploymentException(ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public DeploymentException(Exception wrappedException, ErrorCode code, params object[] parameters)
            : base(wrappedException, code, parameters)
        {
        }

        public DeploymentException(Exception wrappedException) : base(wrappedException)
        {
        }

        protected DeploymentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
