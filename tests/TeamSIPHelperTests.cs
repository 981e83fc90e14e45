/*
 * Checks that Jid.Create splits an address into a five-character context, user, server and
 * resource, and tests both ways Jid compares.
 */
using TeamSIPHelper;
using Xunit;

namespace Tests
{
    public class TeamSIPHelperTests
    {
        [Fact]
        public void ParsesJids()
        {
            // Everything after the first slash is the resource, even when it holds another slash.
            // The bare form is context, user and server without the resource.
            Jid jid = Jid.Create("abcdejohn@host/pc/2");
            Assert.Equal("abcde", jid.Context);
            Assert.Equal("john", jid.User);
            Assert.Equal("host", jid.Server);
            Assert.Equal("pc/2", jid.Resource);
            Assert.Equal("abcdejohn@host", jid.Bare);
            // An address with no "@" gives null rather than an exception.
            Assert.Null(Jid.Create("no-at-sign"));
        }

        [Fact]
        public void ComparesJidsWithAndWithoutContext()
        {
            Jid full = Jid.Create("abcdejohn@host");
            // Plain Equals ignores the resource but needs the same context, so "john@host" without
            // a context is not equal.
            Assert.True(full.Equals(Jid.Create("abcdejohn@host/res")));
            Assert.False(full.Equals(Jid.Create("john@host")));
            // With true, one side may lack the context. A different context or a different server
            // still makes the two unequal.
            Assert.True(full.Equals(Jid.Create("john@host"), true));
            Assert.False(full.Equals(Jid.Create("xyzabjohn@host"), true));
            Assert.False(full.Equals(Jid.Create("john@other"), true));
        }
    }
}
