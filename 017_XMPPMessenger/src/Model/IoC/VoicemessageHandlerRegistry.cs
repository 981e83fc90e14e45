/*
 * StructureMap registries that bind three service interfaces to concrete implementations. Because
 * each binding is marked Singleton, one container built from them gives every consumer the same
 * shared instance.
 */
using StructureMap;

namespace XMPPMessenger.Model.IoC
{
    public class VoicemessageHandlerRegistry:Registry
    {
        public VoicemessageHandlerRegistry()
        {

            For<IVoicemessageHandler>().Use<VoicemessageHandler>().Singleton();

        }
    }

    public class ContactManagerRegistry : Registry
    {
        public ContactManagerRegistry()
        {

            For<IContactManager>().Use<ContactManager>().Singleton();

        }
    }

    public class WebserviceRegistry : Registry
    {
        public WebserviceRegistry()
        {
            For<IWebservice>().Use<RESTWebservice>().Singleton();
        }
    }
}
