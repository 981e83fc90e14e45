/*
 * Stateless helpers that normalize phone numbers and map call direction and call state codes
 * between the TeamSIP client and the DATEV CTI enums.
 */
using log4net;
using libphonenumber;
using System;
using System.Reflection;

namespace TeamSIPDatevAdapter
{
    public static class TfUtil
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// führende Nullen entfernen
        /// </summary>
        public static string RemoveLeadingZeros(string nummer)
        {
            // Strips at most three zeros: a leading "00" and then one more "0", so "0049711"
            // becomes "49711" and "000711" becomes "711". A null input makes Length throw; the
            // exception is logged and null is returned.
            string tmp = nummer;
            try
            {
                if (tmp.Length >= 2 && tmp.Substring(0, 2) == "00")
                {
                    tmp = tmp.Substring(2, tmp.Length - 2);
                }
                if (tmp.Length >= 1 && tmp.Substring(0, 1) == "0")
                {
                    tmp = tmp.Substring(1, tmp.Length - 1);
                }
            }
            catch (Exception e)
            {
                // keine Fehlerbehandlung notwendig
                log.Debug("", e);
            }
            return tmp;
        }

        /// <summary>
        /// Parses with libphonenumber and returns "+&lt;country&gt; &lt;area&gt; &lt;number&gt;",
        /// splitting the national significant number by the reported destination code length. E.g.
        /// for "0711 123456" with a code length of 3 it returns "+49 711 123456" with laendercode
        /// "49", vorwahl "711", nummer "123456". Blank, invalid or unparsable input returns an
        /// empty string and no exception escapes.
        /// </summary>
        public static string FormatNumber_E123(string numberInput, out string laendercode, out string vorwahl, out string nummer, string defaultCountryCode = "DE")
        {
            if (string.IsNullOrWhiteSpace(numberInput))
            {
                laendercode = string.Empty;
                vorwahl = string.Empty;
                nummer = string.Empty;
                return string.Empty;
            }
            string formatted = string.Empty;
            vorwahl = string.Empty;
            nummer = string.Empty;
            laendercode = string.Empty;
            try
            {
                PhoneNumber phoneNumber;
                // A leading "+" carries its own country code, so no default region is passed;
                // otherwise the number is read as a national number of defaultCountryCode.
                if (numberInput.Substring(0, 1) == "+")
                {
                    phoneNumber = PhoneNumberUtil.Instance.Parse(numberInput, null);
                }
                else
                {
                    phoneNumber = PhoneNumberUtil.Instance.Parse(numberInput, defaultCountryCode);
                }

                // Numbers that parse but are not valid leave the result and the out values empty.
                if (phoneNumber.IsValidNumber)
                {
                    vorwahl = phoneNumber.NationalSignificantNumber.Substring(0, phoneNumber.LengthOfNationalDestinationCode);
                    nummer = phoneNumber.NationalSignificantNumber.Substring(phoneNumber.LengthOfNationalDestinationCode);
                    laendercode = phoneNumber.CountryCode.ToString();
                    formatted = "+" + phoneNumber.CountryCode.ToString() + " " + vorwahl + " " + nummer;
                }
            }
            catch (NumberParseException)
            {
            }
            catch (Exception)
            {
            }
            return formatted;
        }

        /// <summary>
        /// Incoming and outgoing map directly; every other DATEV direction becomes tcUnknown.
        /// </summary>
        public static TeamSIP2go.CallDirection DATEVDirection2TeamSIPDirection(Datev.Cti.Buddylib.ENUM_DIRECTION dir)
        {
            if (dir == Datev.Cti.Buddylib.ENUM_DIRECTION.eDirIncoming)
            {
                return TeamSIP2go.CallDirection.tcIn;
            }
            else if (dir == Datev.Cti.Buddylib.ENUM_DIRECTION.eDirOutgoing)
            {
                return TeamSIP2go.CallDirection.tcOut;
            }
            else
            {
                return TeamSIP2go.CallDirection.tcUnknown;
            }
        }

        /// <summary>
        /// Takes the client's integer codes: 0 outgoing, 1 incoming, anything else unknown.
        /// </summary>
        public static Datev.Cti.Buddylib.ENUM_DIRECTION TeamSIPDirection2DATEVDirection(int dir)
        {
            if (dir == 0)
            {
                return Datev.Cti.Buddylib.ENUM_DIRECTION.eDirOutgoing;
            }
            else if (dir == 1)
            {
                return Datev.Cti.Buddylib.ENUM_DIRECTION.eDirIncoming;
            }
            else
            {
                return Datev.Cti.Buddylib.ENUM_DIRECTION.eDirUnknown;
            }
        }

        /// <summary>
        /// States 1 and 2 become eCSOffered and 3 becomes eCSConnected; 5 and every other value,
        /// e.g. 4 or 0, become eCSFinished.
        /// </summary>
        public static Datev.Cti.Buddylib.ENUM_CALLSTATE TeamSIPCallState2DATEVCallState(int state)
        {
            switch (state)
            {
                case 1:
                case 2:
                    return Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSOffered;
                case 3:
                    return Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSConnected;
                case 5:
                    return Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSFinished;

                default:
                    return Datev.Cti.Buddylib.ENUM_CALLSTATE.eCSFinished;
            }
        }
    }
}
