/*
 * Mutable value type pairing an icon file name with an icon index.
 */
namespace XMPPMessenger.Tools
{
    public struct EmbeddedIconInfo
    {
        public string FileName;
        public int IconIndex;
    }
}
