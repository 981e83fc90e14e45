// Stands in for the softphone's directory type library (the host's interop): the interface the
// directory connectors implement and the enums they use. The softphone itself is not here;
// examples/SoftphoneHost does its part.
namespace NordaRel
{
    /// <summary>
    /// Directory connector as the softphone calls it; 001, 002 and 008 implement it.
    /// </summary>
    public interface ITfDirectory
    {
        void Check(string context, ref int isOk, ref string errorMessage);
        void CreateEntry(string context, ref OLEPhoneBookEntry item, string countrycode, string areacode);
        void DeleteEntry(string context, int id);
        void GetConnectorCaps(string context, ref int caps);
        void GetInfo(string context, ref OLEConnectorInfo info);
        void OpenSettings(string context);
        void ReadEntriesLimited(string context, int maxCount, out int moreAvailableCount, ref OLEPhoneBookEntry[] result);
        void ReadEntries(string context, ref OLEPhoneBookEntry[] result);
        void ReverseSearch(string context, string number, ref OLEPhoneBookEntry[] result);
        void Search(string context, ref OLEPhoneBookSearchRequestEntry[] request, ref OLEPhoneBookEntry[] result);
        void SetLanguage(string context, string languagecode);
        void UpdateEntry(string context, ref OLEPhoneBookEntry item, string countrycode, string areacode);
    }

    /// <summary>
    /// Capability flags, or-ed into GetConnectorCaps' result (values as in 001's comment).
    /// </summary>
    [System.Flags]
    public enum ConnectorCap
    {
        CONN_CAP_REVERSESEARCH = 4,
        CONN_CAP_SEARCH = 8,
        CONN_CAP_SETTINGS = 64,
        CONN_CAP_NO_TEST = 128,
        CONN_CAP_NO_SEPARATE_ENTRY = 256,
    }

    /// <summary>
    /// OLEPhoneBookSearchRequestEntry.field as 008 reads it (same numbers as 002's PhoneBookSearchParam).
    /// </summary>
    public enum OLESearchFieldType
    {
        OLE_SEARCH_FIELD_LASTNAME = 0,
        OLE_SEARCH_FIELD_COMPANY = 1,
        OLE_SEARCH_FIELD_CITY = 2,
        OLE_SEARCH_FIELD_FIRSTNAME = 3,
    }

    /// <summary>
    /// OLEPhoneBookSearchRequestEntry.field as 001 reads it; DEF is the free-text keyword.
    /// </summary>
    public enum TfDirectoryEntryField
    {
        FULLNAME = 0,
        COMPANY = 1,
        PROVINCE = 2,
        DEF = 4,
    }

    /// <summary>
    /// OLEPhoneBookEntry.source of 001's entries (002 writes the same 0x8).
    /// </summary>
    public enum TfDirectoryEntryType
    {
        OUTLOOK_PIM = 8,
    }

    /// <summary>
    /// OLEPhoneBookEntry.source of 008's entries.
    /// </summary>
    public enum SourceID
    {
        orange = 16,
    }

    /// <summary>
    /// OLEPhoneNumber.type as 008 writes it (same numbers as 002's PhoneNumberType).
    /// </summary>
    public enum OLENumberTypeID
    {
        office = 1,
        home = 3,
        mobile = 15,
    }
}
