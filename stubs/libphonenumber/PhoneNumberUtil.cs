// Stands in for the old "libphonenumber" C# API (PhoneNumberUtil.Instance, PhoneNumber with
// properties, NumberParseException). Hands the work on to the served libphonenumber-csharp
// package (namespace PhoneNumbers). Only the members the parts call.
using System;

namespace libphonenumber
{
    public class NumberParseException : Exception
    {
        public NumberParseException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class PhoneNumber
    {
        private readonly PhoneNumbers.PhoneNumber number;

        internal PhoneNumber(PhoneNumbers.PhoneNumber number)
        {
            this.number = number;
        }

        public int CountryCode
        {
            get { return number.CountryCode; }
        }

        public bool IsValidNumber
        {
            get { return PhoneNumbers.PhoneNumberUtil.GetInstance().IsValidNumber(number); }
        }

        public string NationalSignificantNumber
        {
            get { return PhoneNumbers.PhoneNumberUtil.GetInstance().GetNationalSignificantNumber(number); }
        }

        public int LengthOfNationalDestinationCode
        {
            get { return PhoneNumbers.PhoneNumberUtil.GetInstance().GetLengthOfNationalDestinationCode(number); }
        }
    }

    public class PhoneNumberUtil
    {
        private static readonly PhoneNumberUtil instance = new PhoneNumberUtil();

        public static PhoneNumberUtil Instance
        {
            get { return instance; }
        }

        public PhoneNumber Parse(string numberToParse, string defaultRegion)
        {
            try
            {
                return new PhoneNumber(PhoneNumbers.PhoneNumberUtil.GetInstance().Parse(numberToParse, defaultRegion));
            }
            catch (PhoneNumbers.NumberParseException e)
            {
                throw new NumberParseException(e.Message, e);
            }
        }
    }
}
