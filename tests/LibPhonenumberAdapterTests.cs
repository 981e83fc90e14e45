/*
 * Exercises the phone-number adapter. FormatNumber returns the number in "+" international form
 * and splits it into country code, area code and subscriber number through out parameters, parsing
 * against the given default region. GetRegionCode maps a calling code back to a region.
 */
using LibPhonenumberAdapter;
using Xunit;

namespace Tests
{
    public class LibPhonenumberAdapterTests
    {
        [Fact]
        public void FormatsGermanAndItalianNumbers()
        {
            var adapter = new TfTeamSIP();
            string laendercode, vorwahl, nummer;

            // "030 1234567" in region DE drops its leading national 0, giving "+49" + "30" +
            // "1234567", with the same three pieces in the out parameters.
            Assert.Equal("+49301234567", adapter.FormatNumber("030 1234567", "DE", out laendercode, out vorwahl, out nummer));
            Assert.Equal(("49", "30", "1234567"), (laendercode, vorwahl, nummer));

            // Italy keeps its leading zero in the national significant number.
            Assert.Equal("+390669821234", adapter.FormatNumber("+39 06 6982 1234", "DE", out laendercode, out vorwahl, out nummer));
            Assert.Equal(("39", "06"), (laendercode, vorwahl));
        }

        [Fact]
        public void EmptyOrInvalidNumberGivesEmptyResult()
        {
            var adapter = new TfTeamSIP();
            string laendercode, vorwahl, nummer;
            // Empty input gives an empty string, and all three out parameters are empty too.
            Assert.Equal(string.Empty, adapter.FormatNumber(string.Empty, "DE", out laendercode, out vorwahl, out nummer));
            Assert.Equal(string.Empty, laendercode + vorwahl + nummer);
            // A number too short to be valid, such as "12", also gives an empty string rather than
            // an exception.
            Assert.Equal(string.Empty, adapter.FormatNumber("12", "DE", out laendercode, out vorwahl, out nummer));
        }

        [Fact]
        public void RegionCodeOfCountryCode()
        {
            var adapter = new TfTeamSIP();
            Assert.Equal("DE", adapter.GetRegionCode(49));
            // A calling code with no region, such as 999, gives an empty string.
            Assert.Equal(string.Empty, adapter.GetRegionCode(999));
        }
    }
}
