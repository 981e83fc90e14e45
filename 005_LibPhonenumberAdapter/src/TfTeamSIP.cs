/*
 * Wraps libphonenumber for COM callers. FormatNumber parses and validates a raw number, splits it
 * into country code, destination code and subscriber part, and returns E.164; GetRegionCode maps a
 * calling code to a region. Failures yield empty strings instead of exceptions.
 */
using PhoneNumbers;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace LibPhonenumberAdapter
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("332DDC69-01AB-4BE6-97B3-BE0EAFC0045E")]
    public class TfTeamSIP : ITfTeamSIP
    {
        public TfTeamSIP()
        {
        }

        public string FormatNumber(string numberInput, string defaultCountryCode, out string laendercode, out string vorwahl, out string nummer)
        {
            // All results start empty, so an unparsable or invalid number leaves them empty.
            string phoneNumberE164 = String.Empty;
            vorwahl = String.Empty;
            nummer = String.Empty;
            laendercode = String.Empty;

            try
            {
                PhoneNumber phoneNumber;
                // A leading plus needs no region; otherwise defaultCountryCode serves as the
                // region. Empty or null input throws here and ends in the general catch.
                if (numberInput.Substring(0, 1) == "+")
                {
                    phoneNumber = PhoneNumberUtil.GetInstance().Parse(numberInput, null);
                }
                else
                {
                    phoneNumber = PhoneNumberUtil.GetInstance().Parse(numberInput, defaultCountryCode);
                }

                if (PhoneNumberUtil.GetInstance().IsValidNumber(phoneNumber))
                {
                    string nummerGesamt = PhoneNumberUtil.GetInstance().GetNationalSignificantNumber(phoneNumber);
                    // Example: significant number 301234567 with destination code length 2 gives
                    // vorwahl 30 and nummer 1234567, and with country code 49 the result is
                    // +49301234567.
                    vorwahl = nummerGesamt.Substring(0, PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(phoneNumber));
                    nummer = nummerGesamt.Substring(PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(phoneNumber));
                    laendercode = phoneNumber.CountryCode.ToString();

                    phoneNumberE164 = "+" + phoneNumber.CountryCode.ToString() + vorwahl + nummer;
                }
            }
            catch (NumberParseException)
            {
                //Fehler beim Formatieren
            }
            catch (Exception)
            {
                //Fehler sonstiger Art
            }

            return phoneNumberE164;
        }

        public string GetRegionCode(int countryCode)
        {
            string ret=PhoneNumberUtil.GetInstance().GetRegionCodeForCountryCode(countryCode);
            // ZZ is libphonenumber's unknown-region code.
            return ret=="ZZ" ? String.Empty : ret;
        }
    }
}
