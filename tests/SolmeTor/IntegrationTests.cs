using System.IO;
using SolmeTor;
using Xunit;

namespace Tests.SolmeTor
{
    public class IntegrationTests
    {
        [Fact]
        public void InitializeApplication_MissingFile_ReturnsFalseWithMessage()
        {
            var dir = Path.Combine(Path.GetTempPath(), "solmetor-empty-" + System.Guid.NewGuid());
            Directory.CreateDirectory(dir);
            var integration = new Integration(dir);
            Assert.False(integration.InitializeApplication(out var message));
            Assert.Contains("File not Found", message);
        }
    }
}
