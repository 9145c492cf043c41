using Nornenia.Archive.API;
using Xunit;

namespace Nornenia.Tests
{
    public class CoreTests
    {
        [Fact]
        public void PAUser_EqualsByAllFieldsAndOrdersByName()
        {
            var a = new PAUser(1, "a", 7);
            Assert.True(a == new PAUser(1, "a", 7));
            Assert.NotEqual(a, new PAUser(1, "b", 7));
            Assert.True(new PAUser(2, "a", 7).CompareTo(new PAUser(1, "b", 7)) < 0);
            Assert.False(new PAUser(0, "x", 0).IsValid);
        }
    }
}
