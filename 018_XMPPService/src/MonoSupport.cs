using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using NamedPipeServiceLibrary;

namespace XMPPService
{
    /// <summary>
    /// Mono's WCF answers a Task-returning operation without waiting for the task. Under Mono the
    /// service is hosted through this twin of INamedPipeBindingService (the same names on the
    /// wire) whose async operations answer once the task is done.
    /// </summary>
    [ServiceContract(Name = "INamedPipeBindingService", Namespace = "http://tempuri.org/", SessionMode = SessionMode.Required, CallbackContract = typeof(INamedPipeBindingCallbackService))]
    public interface IMonoNamedPipeBindingService
    {
        [OperationContract(IsOneWay = false, Name = "MessageAsync")]
        string MessageAsync(CommunicationUnit composite);

        [OperationContract(IsOneWay = false, Name = "Message")]
        string Message(CommunicationUnit composite);

        [OperationContract(IsOneWay = false, Name = "MessageToSomeoneAsync")]
        string MessageToSomeoneAsync(CommunicationUnit composite, string someoneName);

        [OperationContract(IsOneWay = false, Name = "MessageToSomeone")]
        string MessageToSomeone(CommunicationUnit composite, string someoneName);

        [OperationContract(IsOneWay = false)]
        void Connect(string name);

        [OperationContract(IsOneWay = true)]
        void Disconnect(string name);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class MonoNamedPipeBindingService : NamedPipeBindingService, IMonoNamedPipeBindingService
    {
        string IMonoNamedPipeBindingService.MessageAsync(CommunicationUnit composite)
        {
            return MessageAsync(composite).GetAwaiter().GetResult();
        }

        string IMonoNamedPipeBindingService.MessageToSomeoneAsync(CommunicationUnit composite, string someoneName)
        {
            return MessageToSomeoneAsync(composite, someoneName).GetAwaiter().GetResult();
        }
    }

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
