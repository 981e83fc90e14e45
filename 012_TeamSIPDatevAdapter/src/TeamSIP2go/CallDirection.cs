using System.Runtime.InteropServices;

namespace TeamSIP2go
{
    /// <summary>
    /// TypeIdentifier lets this enum stand in for the embedded interop type; the GUID must stay as
    /// given.
    /// </summary>
    [TypeIdentifier("833135f8-0d70-4d5e-a0ce-46da95273eeb", "TeamSIP2go.CallDirection")]
    public enum CallDirection
    {
        /// <summary>
        /// The call direction is unknown.
        /// </summary>
        tcUnknown = -1,

        /// <summary>
        /// Outgoing Call
        /// </summary>
        tcOut = 0,

        /// <summary>
        /// Incomming Call
        /// </summary>
        tcIn = 1
    }
}
