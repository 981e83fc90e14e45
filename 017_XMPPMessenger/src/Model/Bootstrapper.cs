using StructureMap;
using XMPPMessenger.Model.IoC;

namespace XMPPMessenger.Model
{
    /// <summary>
    /// Builds the app's container from its registries (Model/IoC).
    /// </summary>
    public static class Bootstrapper
    {
        public static IContainer Initialise()
        {
            return new Container(c =>
            {
                c.AddRegistry<VoicemessageHandlerRegistry>();
                c.AddRegistry<ContactManagerRegistry>();
                c.AddRegistry<WebserviceRegistry>();
            });
        }
    }
}
