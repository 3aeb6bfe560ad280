/*
 * Tests that a deployment exception fills its error code's message template with the given
 * parameters and keeps a wrapped cause as its inner exception. EndsWith allows for text placed
 * before the filled template.
 */
using System;
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class DeploymentExceptionTests
    {
        [Fact]
        public void TheMessageIsTheCodesMessageWithItsParameters()
        {
            DeploymentException exception = new DeploymentException(DeploymentErrorCode.MissingRequiredParameter, "server", "restore");

            Assert.EndsWith("The parameter -server is required for command restore but was not supplied.", exception.Message);
        }

        [Fact]
        public void AWrappedExceptionIsTheInnerException()
        {
            InvalidOperationException cause = new InvalidOperationException("no connection");

            DeploymentException exception = new DeploymentException(cause, DeploymentErrorCode.InvalidCommand, "backup");

            Assert.Same(cause, exception.InnerException);
            Assert.EndsWith("Invalid command 'backup'.", exception.Message);
        }
    }
}
