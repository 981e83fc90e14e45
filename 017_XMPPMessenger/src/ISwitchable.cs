/*
 * Contract for types that take an untyped state object through UtilizeState.
 */
namespace XMPPMessenger
{
    public interface ISwitchable
    {
        void UtilizeState(object state);
    }
}
