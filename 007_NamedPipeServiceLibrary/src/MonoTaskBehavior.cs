using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using System.Xml;

namespace NamedPipeServiceLibrary
{
    /// <summary>
    /// Mono's WCF doesn't know Task-returning operations: the service answers without waiting for
    /// the task, and the client reads the reply as if the Task were the data. Under Mono this
    /// endpoint behavior (added by the service to its endpoint, configured as a behavior extension
    /// on the clients' endpoint) lets the service answer MessageAsync and MessageToSomeoneAsync
    /// with the task's string once it is done, and the client hand that string back as a finished
    /// task; elsewhere it does nothing. On the service it also keeps the sessions' instances and the
    /// formatters' caches safe when two clients connect at once, which Mono's don't lock.
    /// </summary>
    public class MonoTaskBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public override Type BehaviorType
        {
            get { return typeof(MonoTaskBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new MonoTaskBehavior();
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
            if (Type.GetType("Mono.Runtime") == null)
                return;
            endpointDispatcher.DispatchRuntime.InstanceContextProvider = new SessionInstanceContextProvider();
            foreach (DispatchOperation operation in endpointDispatcher.DispatchRuntime.Operations)
            {
                if (operation.Name.EndsWith("Async"))
                    operation.Invoker = new TaskResultInvoker(operation.Invoker);
                operation.Formatter = new LockedFormatter(operation.Formatter);
            }
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        private class TaskResultInvoker : IOperationInvoker
        {
            private readonly IOperationInvoker invoker;

            public TaskResultInvoker(IOperationInvoker invoker)
            {
                this.invoker = invoker;
            }

            public bool IsSynchronous
            {
                get { return true; }
            }

            public object[] AllocateInputs()
            {
                return invoker.AllocateInputs();
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                return ((Task<string>)invoker.Invoke(instance, inputs, out outputs)).GetAwaiter().GetResult();
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// One service instance per session, as Mono's own provider keeps them, but in a
        /// dictionary that two clients connecting at once can't break.
        /// </summary>
        private class SessionInstanceContextProvider : IInstanceContextProvider
        {
            private readonly ConcurrentDictionary<string, InstanceContext> instances = new ConcurrentDictionary<string, InstanceContext>();

            public InstanceContext GetExistingInstanceContext(Message message, IContextChannel channel)
            {
                InstanceContext instanceContext;
                return instances.TryGetValue(channel.SessionId ?? string.Empty, out instanceContext) ? instanceContext : null;
            }

            public void InitializeInstanceContext(InstanceContext instanceContext, Message message, IContextChannel channel)
            {
                string sessionId = channel.SessionId ?? string.Empty;
                instances[sessionId] = instanceContext;
                channel.Closed += delegate
                {
                    instances.TryRemove(sessionId, out instanceContext);
                    instanceContext.Close();
                };
            }

            public bool IsIdle(InstanceContext instanceContext)
            {
                return false;
            }

            public void NotifyIdle(InstanceContextIdleCallback callback, InstanceContext instanceContext)
            {
            }
        }

        /// <summary>
        /// Mono's formatter fills its serializer cache without a lock, so two sessions' first
        /// requests of one operation take turns; the reply is written out while it holds the lock.
        /// </summary>
        private class LockedFormatter : IDispatchMessageFormatter
        {
            private readonly IDispatchMessageFormatter formatter;

            public LockedFormatter(IDispatchMessageFormatter formatter)
            {
                this.formatter = formatter;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                lock (formatter)
                    formatter.DeserializeRequest(message, parameters);
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                lock (formatter)
                    return formatter.SerializeReply(messageVersion, parameters, result).CreateBufferedCopy(int.MaxValue).CreateMessage();
            }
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
