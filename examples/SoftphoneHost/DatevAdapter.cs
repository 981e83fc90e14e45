using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Datev.Cti.Buddylib;
using Datev.Sdd.Data.ClientPlugIn;
using TeamSIPDatevAdapter;

namespace SoftphoneHost
{
    static partial class Program
    {
        /// <summary>
        /// DATEV's notification object (the host's part): prints what the adapter pushes. The
        /// interface is 012's embedded ([TypeIdentifier]) IDatevCtiNotification, which C# hides from
        /// other assemblies, so the object is a proxy for that type.
        /// </summary>
        class DatevNotification : RealProxy
        {
            public DatevNotification() : base(typeof(TfTeamSIP).Assembly.GetType("Datev.Cti.Buddylib.IDatevCtiNotification"))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                CallData c = (CallData)call.Args[0];
                Console.WriteLine($"DATEV {call.MethodName}: call={c.CallID} state={c.CallState} direction={c.Direction} number={c.CalledNumber} adressat={c.AdressatenId} {c.Adressatenname} note={c.Note}");
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        // datev-adapter [number ...]: DATEV (stand-in) holds a few contacts and an institution and
        // registers its notification object; the softphone creates the adapter, looks the numbers
        // up, pushes a call through its states and sets and updates the call history.
        static int DatevAdapter(string[] args)
        {
            Datenbestand daten = Proxy.Instance.Datenbestand;
            daten.Adressaten.Add(new Eintrag("1001", "Müller Steuerberatung", "089 1234567"));
            daten.Adressaten.Add(new Eintrag("1002", "Meier, Anna", "+49 (89) 1234567", "0171 2345678"));
            daten.Institutionen.Add(new Eintrag("I-7", "Finanzamt München", "+49 89 30 92 0"));
            Guid clsIdDatev = new Guid("A299D197-E7C3-43E2-8ACC-C608FC2A7806");
            uint registration;
            ROT.RegisterActiveObject(new DatevNotification().GetTransparentProxy(), ref clsIdDatev, 0, out registration);

            var adapter = new TfTeamSIP();
            foreach (string number in args.Length > 0 ? args : new[] { "+49891234567", "+491712345678", "+498930920", "+4930555555" })
            {
                TfOLEAdressat[] found;
                adapter.LookupAdressat(number, out found);
                Console.WriteLine($"lookup {number}: {found.Length} found");
                foreach (TfOLEAdressat a in found)
                    Console.WriteLine($"  {a.Id} {a.Name} ({a.DataSource})");
            }

            string callId = Guid.NewGuid().ToString();
            var call = new TfOLECallData { DatevCallID = callId, CalledNumber = "+49891234567", CallDirection = 1, CallState = 2,
                Begin = DateTime.Now.ToString("s"), AdressatenId = "1001", AdressatenName = "Müller Steuerberatung", DataSource = "DATEV_Adressaten" };
            adapter.DatevKlick(call);
            adapter.UpdateCallState(callId, 3);
            call.AdressatenId = "1002";
            call.AdressatenName = "Meier, Anna";
            call.Note = "Rückruf";
            adapter.UpdateAdressat(call);
            adapter.UpdateCallState(callId, 5);

            // DATEV clicks finished calls (by the softphone's history id) before the softphone has
            // sent its history: they wait for it.
            adapter.DatevKlick(new TfOLECallData { DatevCallID = "", AdressatenId = "ts-2", CallState = 5 });
            adapter.DatevKlick(new TfOLECallData { DatevCallID = "", AdressatenId = "ts-9", CallState = 5 });
            Console.WriteLine("clicks before the history: held back");

            call.End = DateTime.Now.AddSeconds(95).ToString("s");
            call.CallState = 5;
            adapter.UpdateCallHistory(call);
            adapter.SetCallHistory(new[] {
                new TfOLECallHistoryItem { Id = "ts-1", Zeitpunkt = call.Begin, Dauer = 95, Richtung = 1, Nummer = "+49891234567", FormatierteNummer = "+49891234567" },
                new TfOLECallHistoryItem { Id = "ts-2", Zeitpunkt = DateTime.Now.AddHours(-1).ToString("s"), Dauer = 30, Richtung = 0, Nummer = "089 30920", FormatierteNummer = "+498930920" } });
            Console.WriteLine(File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DatevCTIAdapter", "CallHistory.xml")));

            // DATEV dials and drops through the adapter's TfDatev in the running object table; the
            // adapter then asks the softphone's automation object, which Mono can't find here.
            Guid clsIdTfDatev = new Guid("D8CA0C15-8585-494A-93DF-07D706629793");
            uint reserved = 0;
            object tfDatev;
            ROT.GetActiveObject(ref clsIdTfDatev, ref reserved, out tfDatev);
            ((IDatevCtiControl)tfDatev).Dial(new CallData { CalledNumber = "+49891234567", AdressatenId = "1001" });
            ((IDatevCtiControl)tfDatev).Drop(new CallData { CallID = callId });
            Console.WriteLine("DATEV Dial and Drop handed to TfDatev: " + (tfDatev != null));
            return 0;
        }
    }
}
