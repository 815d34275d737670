using Xunit;

namespace Ufida.T.Tests.Platform
{
    public class SmokeTests
    {
        [Fact]
        public void Runs() { Assert.True(true); }
    }
}
