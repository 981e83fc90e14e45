namespace TeamSIPDatevAdapter
{
    /// <summary>
    /// This class represents an adressaten filter
    /// </summary>
    public enum AdressatenFilter
    {
        /// <summary>
        /// All adressaten
        /// </summary>
        AllAdressaten = 0,

        /// <summary>
        /// Only active adressaten
        /// </summary>
        OnlyActiveAdressaten = 1
    }
}
