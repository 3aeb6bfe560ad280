/*
 * Tests when password reset permissions should be repaired. A repair is expected with no versions
 * file, or when Web is recorded at DeploymentValues.ThurstonVersionNumber. No repair is expected
 * for another web version, a server-only install or a null root. Repair on a root without the
 * affected files must return without throwing.
 */
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class PasswordResetPermissionsHelperTests
    {
        [Fact]
        public void ShouldAttemptRepairFollowsTheDeployedWebVersion()
        {
            using (Installation installation = new Installation())
            {
                Assert.True(PasswordResetPermissionsHelper.ShouldAttemptRepair(installation.Root));

                installation.Write("versions.txt", "Web=" + DeploymentValues.ThurstonVersionNumber);
                Assert.True(PasswordResetPermissionsHelper.ShouldAttemptRepair(installation.Root));

                installation.Write("versions.txt", "Web=9.1.0.500");
                Assert.False(PasswordResetPermissionsHelper.ShouldAttemptRepair(installation.Root));

                installation.Write("versions.txt", "Server=9.1.0.500");
                Assert.False(PasswordResetPermissionsHelper.ShouldAttemptRepair(installation.Root));
            }

            Assert.False(PasswordResetPermissionsHelper.ShouldAttemptRepair(null));
        }

        [Fact]
        public void RepairWithoutTheFilesDoesNotThrow()
        {
            using (Installation installation = new Installation())
            {
                PasswordResetPermissionsHelper.Repair(installation.Root);
            }
        }
    }
}
