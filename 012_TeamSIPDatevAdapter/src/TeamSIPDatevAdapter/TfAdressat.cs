/*
 * A TfContact subtype with no members of its own.
 */
namespace TeamSIPDatevAdapter
{    
    public class TfAdressat : TfContact
    {
    }
}
