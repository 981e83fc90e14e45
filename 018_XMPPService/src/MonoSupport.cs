using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using NamedPipeServiceLibrary;

namespace XMPPService
{
    /// <summary>
    /// Tells clients' callback channels apart by their session, as Mono hands out a new callback
    /// proxy on each call of one session.
    /// </summary>
    public class CallbackSessionComparer : IEqualityComparer<INamedPipeBindingCallbackService>
    {
        public bool Equals(INamedPipeBindingCallbackService x, INamedPipeBindingCallbackService y)
        {
            return ReferenceEquals(x, y) || SessionId(x) != null && SessionId(x) == SessionId(y);
        }

        public int GetHashCode(INamedPipeBindingCallbackService callback)
        {
            return SessionId(callback)?.GetHashCode() ?? RuntimeHelpers.GetHashCode(callback);
        }

        private static string SessionId(INamedPipeBindingCallbackService callback)
        {
            return (callback as IContextChannel)?.SessionId;
        }
    }
}
