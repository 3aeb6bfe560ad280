/*
 * Tests that a connection built from database info and credentials shows the database name in
 * ToString but not the password. They also check that Clone gives a copy whose server and password
 * can change without touching the original.
 */
using Xunit;

namespace TrackIt.Deployment.Common.Tests
{
    public class DatabaseConnectionInfoTests
    {
        [Fact]
        public void ToStringLeavesThePasswordOut()
        {
            DatabaseConnectionInfo connection = new DatabaseConnectionInfo(
                new DatabaseInfo("DB01", "TRACKIT9", TargetDBMS.SQLServer), new DatabaseCredentials("TrackItApp", "Secret"));

            Assert.Contains("TRACKIT9", connection.ToString());
            Assert.DoesNotContain("Secret", connection.ToString());
        }

        [Fact]
        public void CloneSharesNoPartWithTheOriginal()
        {
            DatabaseConnectionInfo original = new DatabaseConnectionInfo(
                new DatabaseInfo("DB01", "TRACKIT9", TargetDBMS.SQLServer), new DatabaseCredentials("TrackItApp", "Secret"));

            DatabaseConnectionInfo clone = (DatabaseConnectionInfo)original.Clone();
            clone.ServerName = "DB02";
            clone.Password = "Other";

            Assert.Equal("DB01", original.ServerName);
            Assert.Equal("Secret", original.Password);
            // Values not changed on the clone still carry over from the original.
            Assert.Equal("TRACKIT9", clone.DatabaseName);
        }
    }
}
