/*
 * Declares a session-required WCF service contract with a duplex callback: request-reply messaging
 * to everyone or to a named recipient, each in blocking and Task form, plus Connect and Disconnect
 * calls.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace NamedPipeServiceLibrary
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(INamedPipeBindingCallbackService))]
    public interface INamedPipeBindingService
    {
        /// <summary>
        /// Explicit Names keep each sync/async pair as two distinct wire operations.
        /// </summary>
        [OperationContract(IsOneWay = false, Name = "MessageAsync")]
        Task<string> MessageAsync(CommunicationUnit composite);

        [OperationContract(IsOneWay = false, Name = "Message")]
        string Message(CommunicationUnit composite);

        [OperationContract(IsOneWay = false, Name = "MessageToSomeoneAsync")]
        Task<string> MessageToSomeoneAsync(CommunicationUnit composite, string someoneName);

        [OperationContract(IsOneWay = false, Name = "MessageToSomeone")]
        string MessageToSomeone(CommunicationUnit composite, string someoneName);
        
        [OperationContract(IsOneWay = false)]
        void Connect(string name);

        /// <summary>
        /// One-way: the caller does not wait for a reply or receive service faults.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Disconnect(string name);
    }
}
