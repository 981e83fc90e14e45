/*
 * Implements the service contract and declares the callback contract the service uses to reach
 * clients over the same channel. WCF creates one NamedPipeBindingService instance per client
 * session, and NamedPipeBindingCallbackService gives the callback interface a no-op
 * implementation.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading.Tasks;

namespace NamedPipeServiceLibrary
{
    /// <summary>
    /// PerSession keeps one instance alive for each client channel, so instance fields would hold
    /// per-client state between calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class NamedPipeBindingService : INamedPipeBindingService
    {
        public Task<string> MessageAsync(CommunicationUnit composite)
        {
            throw new NotImplementedException();
        }

        public string Message(CommunicationUnit composite)
        {
            throw new NotImplementedException();
        }

        public void Connect(string name)
        {
        }

        public void Disconnect(string name)
        {
        }

        public Task<string> MessageToSomeoneAsync(CommunicationUnit composite, string someoneName)
        {
            throw new NotImplementedException();
        }

        public string MessageToSomeone(CommunicationUnit composite, string someoneName)
        {
            throw new NotImplementedException();
        }
    }
    
    public  class NamedPipeBindingCallbackService : INamedPipeBindingCallbackService
    {
        public void Message(CommunicationUnit composite)
        { }
    }

    [ServiceContract]
    public  interface INamedPipeBindingCallbackService
    {
        /// <summary>
        /// The wire name CallbackMessage keeps this operation distinct from the service's Message
        /// operation. Being one-way, the service does not wait for the client to handle it.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "CallbackMessage")]
        void Message(CommunicationUnit composite);
    }
}
