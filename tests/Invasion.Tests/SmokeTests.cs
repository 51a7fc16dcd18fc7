using Xunit;

namespace Invasion.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void DeviceOpens()
        {
            Assert.NotNull(TestDevice.Graphics);
        }
    }
}
