/*
 * Holds four strings for one contact number: raw, E.123, normalized and remark.
 */
namespace TeamSIPDatevAdapter
{
    public class Kommunikation
    {
        public string Telefonnummer;
        public string TelefonnummerE123;          
        public string DatevNormierteNummer;
        public string TelefonBemerkung;
    }
}
