namespace FenviVex
{
    /// <summary>
    /// Outlook versions in release order, so later versions compare greater.
    /// </summary>
    public enum OlVersion
    {
        v2003,
        v2007,
        v2010,
        v2013,
        v2016
    }
}
