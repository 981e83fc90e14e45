// Stands in for DATEV's data service client (Datev.Sdd.Data.ClientInterfaces and
// Datev.Sdd.Data.ClientPlugIn): a read request on a contract is answered with XML built from the
// contacts (contract Datev.Sdd.Contract.Browse.1.2, element KontaktDetail) and institutions
// (contract Datev.Inst.Contract.1.0, element TELEFONIE) held in Proxy.Instance.Datenbestand. The
// filter's ShowColumns and Order are applied to the contacts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Datev.Sdd.Data.ClientInterfaces;

namespace Datev.Sdd.Data.ClientInterfaces
{
    public class Request
    {
        public string ElementName;
        public string ContractIdentifier;
        public string DataEnvironment;
        public string FilterExpression;
    }

    public class Response : IDisposable
    {
        private readonly string xml;

        public Response(string xml)
        {
            this.xml = xml;
        }

        public bool HasData
        {
            get { return xml != null; }
        }

        public XmlReader CreateReader()
        {
            return XmlReader.Create(new StringReader(xml));
        }

        public void Dispose()
        {
        }
    }
}

namespace Datev.Sdd.Data.ClientPlugIn
{
    /// <summary>A contact or an institution of the stand-in's data, with its phone numbers.</summary>
    public class Eintrag
    {
        public string Id;
        public string Name;
        public List<string> Nummern = new List<string>();

        public Eintrag(string id, string name, params string[] nummern)
        {
            Id = id;
            Name = name;
            Nummern.AddRange(nummern);
        }
    }

    public class Datenbestand
    {
        public List<Eintrag> Adressaten = new List<Eintrag>();
        public List<Eintrag> Institutionen = new List<Eintrag>();
    }

    public class RequestHelper
    {
        public Request CreateDataObjectCollectionAccessReadRequest(string elementName, string contractIdentifier, string dataEnvironment, string filterExpression)
        {
            return new Request { ElementName = elementName, ContractIdentifier = contractIdentifier, DataEnvironment = dataEnvironment, FilterExpression = filterExpression };
        }
    }

    public class RequestHandler
    {
        private static readonly XNamespace ns = "http://xml.datev.de/bedi/tps/sdd";

        public Response Execute(Request request)
        {
            Datenbestand daten = Proxy.Instance.Datenbestand;
            if (request.ContractIdentifier == "Datev.Sdd.Contract.Browse.1.2" && request.ElementName == "KontaktDetail")
            {
                XElement filter = String.IsNullOrWhiteSpace(request.FilterExpression) ? null : XElement.Parse(request.FilterExpression);
                string[] columns = filter?.Element("ShowColumns")?.Attribute("list")?.Value.Split(',');
                IEnumerable<Eintrag> adressaten = daten.Adressaten;
                XElement order = filter?.Element("Order")?.Element("OrderField");
                if (order != null && order.Attribute("name").Value == "Kontakt/Langname")
                {
                    adressaten = order.Attribute("direction")?.Value == "DESCENDING"
                        ? adressaten.OrderByDescending(a => a.Name) : adressaten.OrderBy(a => a.Name);
                }
                return Answer("KontaktDetails", adressaten.Select(a => new XElement(ns + "KontaktDetail",
                    columns == null || columns.Contains("@ID") ? new XAttribute("ID", a.Id) : null,
                    new XElement(ns + "Kontakt",
                        columns == null || columns.Contains("Kontakt/Langname") ? new XElement(ns + "Langname", a.Name) : null,
                        columns == null || columns.Contains("Kontakt/Kommunikationen") ? Kommunikationen(a) : null))));
            }
            if (request.ContractIdentifier == "Datev.Inst.Contract.1.0" && request.ElementName == "TELEFONIE")
            {
                return Answer("Institutionen", daten.Institutionen.Select(i => new XElement(ns + "TELEFONIE", new XAttribute("ID", i.Id),
                    new XElement(ns + "Name", i.Name), Kommunikationen(i))));
            }
            return new Response(null);
        }

        // Medium 1 is the telephone.
        private static XElement Kommunikationen(Eintrag eintrag)
        {
            return new XElement(ns + "Kommunikationen", eintrag.Nummern.Select(n => new XElement(ns + "Kommunikation",
                new XElement(ns + "Medium", 1), new XElement(ns + "Nummer", n))));
        }

        private static Response Answer(string root, IEnumerable<XElement> items)
        {
            XElement[] list = items.ToArray();
            return new Response(list.Length == 0 ? null : new XElement(ns + root, list).ToString());
        }
    }

    public class Proxy
    {
        private static readonly Proxy instance = new Proxy();

        public static Proxy Instance
        {
            get { return instance; }
        }

        public RequestHelper RequestHelper { get; } = new RequestHelper();
        public RequestHandler RequestHandler { get; } = new RequestHandler();

        /// <summary>The data DATEV holds; the example and the tests fill it.</summary>
        public Datenbestand Datenbestand { get; set; } = new Datenbestand();
    }
}
