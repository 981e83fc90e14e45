namespace TeamSIPDatevAdapter
{
    /// <summary>
    /// This class represents a Medium
    /// </summary>
    public enum Medium
    {
        /// <summary>
        /// Telephone
        /// </summary>
        Telefon = 1,

        /// <summary>
        /// E-Mail
        /// </summary>
        EMail = 2,

        /// <summary>
        /// INTERNET
        /// </summary>
        Internet = 3,

        /// <summary>
        /// Fax
        /// </summary>
        Fax = 5,

        /// <summary>
        /// Other medium
        /// </summary>
        Sonstige = 6
    }
}
