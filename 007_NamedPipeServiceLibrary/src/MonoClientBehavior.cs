using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using System.Xml;

namespace NamedPipeServiceLibrary
{
    /// <summary>
    /// Mono's WCF client reads the reply of a Task-returning operation as if the Task were the
    /// data. Under Mono this endpoint behavior (configured as a behavior extension on the clients'
    /// endpoint) reads the string reply of MessageAsync and MessageToSomeoneAsync and hands it
    /// back as a finished task; elsewhere it does nothing.
    /// </summary>
    public class MonoClientBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public override Type BehaviorType
        {
            get { return typeof(MonoClientBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new MonoClientBehavior();
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;
            foreach (ClientOperation operation in clientRuntime.Operations)
            {
                if (operation.Name.EndsWith("Async"))
                    operation.Formatter = new TaskReplyFormatter(operation.Formatter);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        private class TaskReplyFormatter : IClientMessageFormatter
        {
            private readonly IClientMessageFormatter formatter;

            public TaskReplyFormatter(IClientMessageFormatter formatter)
            {
                this.formatter = formatter;
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
            {
                return formatter.SerializeRequest(messageVersion, parameters);
            }

            /// <summary>
            /// The body is &lt;XResponse&gt;&lt;XResult&gt;text&lt;/XResult&gt;&lt;/XResponse&gt;; a null
            /// result has no text.
            /// </summary>
            public object DeserializeReply(Message message, object[] parameters)
            {
                XmlDictionaryReader reader = message.GetReaderAtBodyContents();
                reader.ReadStartElement();
                string result = null;
                if (reader.IsStartElement() && reader.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") != "true")
                    result = reader.ReadElementContentAsString();
                return Task.FromResult(result);
            }
        }
    }
}
