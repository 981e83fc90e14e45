using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using Datev.Cti.Buddylib;
using Datev.Sdd.Data.ClientPlugIn;
using TeamSIPDatevAdapter;
using Xunit;

namespace Tests
{
    public class TeamSIPDatevAdapterTests
    {
        // DATEV's notification object, handed in through the running object table. The interface
        // is 012's embedded IDatevCtiNotification, hidden from other assemblies: hence a proxy.
        class Notification : RealProxy
        {
            public List<string> Received = new List<string>();

            public Notification() : base(typeof(TfTeamSIP).Assembly.GetType("Datev.Cti.Buddylib.IDatevCtiNotification"))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                CallData c = (CallData)call.Args[0];
                Received.Add($"{call.MethodName} {c.CallID} {c.CallState} {c.CalledNumber} {c.AdressatenId}");
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        static readonly Notification Datev = new Notification();
        static readonly string HistoryFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DatevCTIAdapter", "CallHistory.xml");

        static TeamSIPDatevAdapterTests()
        {
            Guid clsIdDatev = new Guid("A299D197-E7C3-43E2-8ACC-C608FC2A7806");
            uint registration;
            ROT.RegisterActiveObject(Datev.GetTransparentProxy(), ref clsIdDatev, 0, out registration);
        }

        static TfTeamSIP Adapter()
        {
            Datenbestand daten = new Datenbestand();
            daten.Adressaten.Add(new Eintrag("1001", "Müller", "089 1234567"));
            daten.Adressaten.Add(new Eintrag("1002", "Meier", "+49 (89) 1234567"));
            daten.Institutionen.Add(new Eintrag("I-7", "Finanzamt", "+49 30 9876543"));
            Proxy.Instance.Datenbestand = daten;
            File.Delete(HistoryFile);
            Datev.Received.Clear();
            return new TfTeamSIP();
        }

        static string[] Lookup(TfTeamSIP adapter, string number)
        {
            TfOLEAdressat[] found;
            adapter.LookupAdressat(number, out found);
            return found.Select(a => a.Id + " " + a.DataSource).ToArray();
        }

        [Fact]
        public void LooksUpContactsAndInstitutionsByNumber()
        {
            TfTeamSIP adapter = Adapter();
            Assert.Equal(new[] { "1002 DATEV_Adressaten", "1001 DATEV_Adressaten" }, Lookup(adapter, "+49891234567"));
            Assert.Equal(new[] { "I-7 DATEV_Institutionen" }, Lookup(adapter, "+49309876543"));
            Assert.Empty(Lookup(adapter, "+49401111111"));
        }

        [Fact]
        public void CallStatesReachDatev()
        {
            TfTeamSIP adapter = Adapter();
            var call = new TfOLECallData { DatevCallID = "c1", CalledNumber = "+49891234567", CallDirection = 1, CallState = 2, AdressatenId = "1001" };
            adapter.DatevKlick(call);
            adapter.UpdateCallState("c1", 3);
            call.AdressatenId = "1002";
            adapter.UpdateAdressat(call);
            adapter.UpdateCallState("c1", 5);
            // A call that was never connected ends as absence.
            adapter.DatevKlick(new TfOLECallData { DatevCallID = "c2", CalledNumber = "+49309876543", CallState = 2 });
            adapter.UpdateCallState("c2", 5);

            Assert.Equal(new[] {
                "NewCall c1 eCSOffered +49891234567 1001",
                "CallStateChanged c1 eCSConnected +49891234567 1001",
                "CallAdressatChanged c1 eCSConnected +49891234567 1002",
                "CallStateChanged c1 eCSFinished +49891234567 1002",
                "NewCall c2 eCSOffered +49309876543 ",
                "CallStateChanged c2 eCSAbsence +49309876543 " }, Datev.Received);
        }

        [Fact]
        public void HistoryFileKeepsAndMergesEntries()
        {
            TfTeamSIP adapter = Adapter();
            adapter.UpdateCallHistory(new TfOLECallData { DatevCallID = "c1", CalledNumber = "+49891234567", CallDirection = 1, CallState = 5,
                Begin = "2026-03-02 10:00:00", End = "2026-03-02 10:01:35", AdressatenId = "1001", AdressatenName = "Müller" });
            adapter.SetCallHistory(new[] {
                new TfOLECallHistoryItem { Id = "ts-1", Zeitpunkt = "2026-03-02 10:00:05", Dauer = 95, Richtung = 1, Nummer = "+49891234567", FormatierteNummer = "+49891234567" },
                new TfOLECallHistoryItem { Id = "ts-2", Zeitpunkt = "2026-03-02 11:00:00", Dauer = 30, Richtung = 0, Nummer = "030 9876543", FormatierteNummer = "+49309876543" } });

            string[] entries = XElement.Load(HistoryFile).Elements("CallData").Select(c =>
                string.Join(" ", new[] { "DatevID", "TS2goID", "AdressatId", "Name", "Duration", "Direction" }.Select(e => (string)c.Element(e)))).ToArray();
            Assert.Equal("c1 ts-1 1001 Müller 95 IN", entries[0]);
            Assert.Equal("ts-2 I-7 Finanzamt 30 OUT", entries[1].Substring(entries[1].IndexOf(' ') + 1));
            Assert.Equal(2, entries.Length);
        }

        [Fact]
        public void DatevClickBeforeTheCallIsMatchedWhenTheHistoryComes()
        {
            TfTeamSIP adapter = Adapter();
            // A finished call without a DATEV call id carries the softphone's history id.
            adapter.DatevKlick(new TfOLECallData { DatevCallID = "", AdressatenId = "ts-9", CallState = 5 });
            adapter.DatevKlick(new TfOLECallData { DatevCallID = "", AdressatenId = "ts-never", CallState = 5 });
            Assert.Empty(Datev.Received);

            adapter.SetCallHistory(new[] {
                new TfOLECallHistoryItem { Id = "ts-9", Zeitpunkt = "2026-03-02 12:00:00", Dauer = 0, Richtung = 1, Nummer = "089 1234567", FormatierteNummer = "+49891234567" } });

            string received = Assert.Single(Datev.Received);
            Assert.StartsWith("NewCall ", received);
            Assert.EndsWith(" eCSAbsence 089 1234567 1002", received);
        }
    }
}
