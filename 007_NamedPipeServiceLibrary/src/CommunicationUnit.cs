using System.Runtime.Serialization;

namespace NamedPipeServiceLibrary
{
    /// <summary>
    /// The envelope that carries one serialized IPC message between service and clients.
    /// </summary>
    [DataContract]
    public class CommunicationUnit
    {
        [DataMember]
        public string Message { get; set; }
    }
}
