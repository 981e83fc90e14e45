using System;
using System.Reflection;

namespace SoftphoneHost
{
    static partial class Program
    {
        // event-connector <Connector> <language> <callerNumber> <callerName> <callId> <callGuid> <duration> [OnIncomingCall,OnEstablishedCall,...]
        // Creates <Connector>.Class (an ITfEvent connector), sets its language and calls the
        // ITfEvent methods in the given order (default: incoming, established, cleared) with these
        // call values; the connector's log goes to the console.
        static int EventConnector(string[] args)
        {
            log4net.Config.BasicConfigurator.Configure();
            object connector = Activator.CreateInstance(Type.GetType(args[0] + ".Class, " + args[0], true));
            Type type = connector.GetType();
            type.GetMethod("SetLanguage").Invoke(connector, new object[] { args[1] });
            string events = args.Length > 7 ? args[7] : "OnIncomingCall,OnEstablishedCall,OnClearedCallCall";
            int result = 0;
            foreach (string name in events.Split(','))
            {
                MethodInfo method = type.GetMethod(name);
                object[] parameters = new object[method.GetParameters().Length];
                if (parameters.Length > 0)
                {
                    object info = parameters[0] = Activator.CreateInstance(method.GetParameters()[0].ParameterType);
                    Type infoType = info.GetType();
                    infoType.GetField("callerNumber").SetValue(info, args[2]);
                    infoType.GetField("callerName").SetValue(info, args[3]);
                    infoType.GetField("callId").SetValue(info, int.Parse(args[4]));
                    infoType.GetField("callGuid").SetValue(info, args[5]);
                    infoType.GetField("duration").SetValue(info, int.Parse(args[6]));
                }
                try
                {
                    method.Invoke(connector, parameters);
                    Console.WriteLine(name + ": done");
                }
                catch (TargetInvocationException e)
                {
                    // The softphone gets a failed call back and goes on with the next event.
                    Console.WriteLine(name + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                    result = 1;
                }
            }
            return result;
        }
    }
}
