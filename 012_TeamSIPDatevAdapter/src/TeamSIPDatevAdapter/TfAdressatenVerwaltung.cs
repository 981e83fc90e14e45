/*
 * Builds in-memory phone-number indexes of DATEV addressees and institutions and answers lookups
 * against them. FillAdressatenList and FillInstitutionenList each send a collection read request
 * through Proxy.Instance and parse the XML response. ReadKommunikationen collects the phone
 * entries of each record, and the fill method then keys that record by each of its numbers in
 * E.123 form with spaces removed. LookupAdressat reads both indexes. All three public methods take
 * the same lock, so a lookup waits while an index is being rebuilt and never sees a half-filled
 * dictionary; a lookup before the first fill finds nothing.
 */
using Datev.Sdd.Data.ClientInterfaces;
using Datev.Sdd.Data.ClientPlugIn;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace TeamSIPDatevAdapter
{

    /// <summary>
    /// Holds the two number indexes and rebuilds them only when one of the fill methods is called;
    /// nothing in this class refreshes them on its own.
    /// </summary>
    public class TfAdressatenVerwaltung
    {

        /// <summary>
        /// Maps a phone number in E.123 form without spaces, e.g. "+49711123456", to every
        /// addressee that has that number; null before the first fill and after a fill that threw.
        /// </summary>
        private Dictionary<string, List<TfAdressat>> AdressatenList;
        /// <summary>
        /// Same keying as AdressatenList, but for institutions filled by FillInstitutionenList.
        /// </summary>
        private Dictionary<string, List<TfInstitution>> InstitutionenList;

        // Request Parameter für Telefondetails
        private const string contractIdentifier = "Datev.Sdd.Contract.Browse.1.2"; // Adressatenliste
        private const string dataEnvironment = "Datev.DataEnvironment.Default";
        private const string elementName = "KontaktDetail";
        private const string filterExpressionEmpty = "";
        // Request Parameter für die Rückwärtssuche
        private const string elementNameForTelefonDownload = "SchnellInformation";
        private const string elementNameKontaktTelefonDetail = "KontaktDetail";

        // Request Parameter für Institutionen
        private const string contractIdentifierInst = "Datev.Inst.Contract.1.0";
        /// <summary>
        /// Used both as the requested element name and as the element searched for in the response.
        /// </summary>
        private const string elementNameInstTelefonie = "TELEFONIE";

        // FilterParameter für Telefondetails
        private const string filterExpressionForTelefonDetail = "\r\n" +
                                                                "\t\t\t\t\t<FilterExpression>\r\n" +
                                                                "\t\t\t\t\t  <ShowColumns  list=\"@ID,Kontakt/Langname,Kontakt/Kommunikationen\"/>\r\n" +
                                                                "\t\t\t\t\t  <Order><OrderField name=\"Kontakt/Langname\" direction=\"ASCENDING\"/></Order>\r\n" +
                                                                "\t\t\t\t\t</FilterExpression>";
        // FilterParameter für Telefondetails nur aktive Adressaten (MA-35204)
        private const string filterExpressionOnlyActiveAdressaten = "<FilterExpression>\r\n" +
                                                                    "                                                                        <ComparisonExpression operator=\"NOT EQUAL TO\"> \r\n" +
                                                                    "                                                                          <LeftOperand>\r\n" +
                                                                    "                                                                            <Field name=\"@Status\"/>\r\n" +
                                                                    "                                                                          </LeftOperand>\r\n" +
                                                                    "                                                                          <RightOperand>\r\n" +
                                                                    "                                                                            <Literal type=\"String\" value=\"0\"/>\r\n" +
                                                                    "                                                                          </RightOperand>\r\n" +
                                                                    "                                                                        </ComparisonExpression>\r\n" +
                                                                    "                                                                    </FilterExpression>";

        /// <summary>
        /// Guards both dictionaries; taken by both fill methods and by LookupAdressat.
        /// </summary>
        private object _sync = new object();

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Looks up nummer as an exact dictionary key, so the caller must pass it already in the
        /// spaceless E.123 form ReadKommunikationen stores; no formatting happens here. Returns
        /// true when either index matched; each out list is the list held in the index itself, or
        /// null when that index had no match.
        /// </summary>
        public bool LookupAdressat(string nummer, out List<TfAdressat> adressaten, out List<TfInstitution> institutionen)
        {
            log.Debug("");
            adressaten = null;
            institutionen = null;

            lock (_sync)
            {
                bool found = false;
                bool foundInstitution = false;

                // Blank input is never looked up, which also keeps numbers that failed to format,
                // stored under the empty key, from ever matching.
                if (!string.IsNullOrWhiteSpace(nummer))
                {
                    found = AdressatenList != null && AdressatenList.TryGetValue(nummer, out adressaten);
                    foundInstitution = InstitutionenList != null && InstitutionenList.TryGetValue(nummer, out institutionen);
                }

                // TryGetValue already yields null on a miss; the reset also covers a null
                // dictionary or blank input.
                if (!found)
                {
                    adressaten = null;
                }
                if (!foundInstitution)
                {
                    institutionen = null;
                }

                // False only when neither index matched; a match in one index alone counts as
                // found.
                if (!found && !foundInstitution)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Methode zum Holen aller Adressaten
        /// </summary>
        public void FillAdressatenList()
        {
            log.Debug("");

            lock (_sync)
            {
                // Cleared first so that, if the request or parsing throws, lookups find no
                // addressees rather than the old index.
                AdressatenList = null;
                List<TfAdressat> alleAdressaten = new List<TfAdressat>();

                // The filter limits the columns to ID, Langname and Kommunikationen and sorts by
                // Langname, so contacts sharing a number appear in their lists in name order.
                var request = Proxy.Instance.RequestHelper.CreateDataObjectCollectionAccessReadRequest(elementName, contractIdentifier, dataEnvironment, filterExpressionForTelefonDetail);
                var Adapter = Proxy.Instance.RequestHandler;
                // The response is disposed once parsing is done; the index is built afterwards
                // from the collected list.
                using (Response adressatenResponse = Adapter.Execute(request))
                {
                    // An empty response still leads to an empty, non-null index below, so lookups
                    // then return false.
                    if (adressatenResponse.HasData)
                    {
                        log.Info("Adressaten-Response hat Daten");
                        // The namespace is taken from the root so the element lookups below match
                        // whatever namespace the response uses.
                        XElement xdoc = XElement.Load(adressatenResponse.CreateReader());
                        if (xdoc == null) { throw new Exception("XElement inst ist NULL"); }

                        XElement owningElement;
                        XElement commElement;
                        XNamespace ns = xdoc.Name.Namespace;
                        // alle Eintraege auslesen, in denen eine ID vorhanden ist.
                        foreach (var a in xdoc.Descendants(ns + "KontaktDetail").Where(el => !string.IsNullOrEmpty((string)el.Attribute("ID"))))
                        {
                            // Only KontaktDetail elements with a non-empty ID reach here, and
                            // those without a Kontakt child are skipped entirely.
                            owningElement = a.Element(ns + "Kontakt");
                            if (owningElement != null)
                            {
                                TfAdressat dt = new TfAdressat()
                                {
                                    id = (string)a.Attribute("ID"),
                                    name = (string)owningElement.Element(ns + "Langname"),
                                };
                                commElement = owningElement.Element(ns + "Kommunikationen");
                                if (commElement != null)
                                {
                                    // ReadKommunikationen fills and returns the same object it was
                                    // given, so the cast matches.
                                    dt = (TfAdressat)ReadKommunikationen(dt, commElement);
                                }
                                alleAdressaten.Add(dt);
                            }
                        }
                    }
                    else
                    {
                        log.Info("Response hat keine Daten");
                    }
                }

                // Every number of a contact becomes a key: a contact with two numbers sits under
                // both keys, and two contacts sharing "+49711123456" end up in one list under that
                // key. Contacts without phone entries are not indexed at all.
                AdressatenList = new Dictionary<string, List<TfAdressat>>();
                foreach (var item in alleAdressaten)
                {
                    foreach (var nummer in item.nummern)
                    {
                        List<TfAdressat> adressaten;
                        var TelefonnummerE123 = nummer.TelefonnummerE123;
                        if (AdressatenList.TryGetValue(TelefonnummerE123, out adressaten))
                        {
                            adressaten.Add(item);
                            AdressatenList[TelefonnummerE123] = adressaten;
                        }
                        else
                        {
                            adressaten = new List<TfAdressat>();
                            adressaten.Add(item);
                            AdressatenList.Add(TelefonnummerE123, adressaten);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Methode zum Holen aller Institutionen
        /// </summary>
        public void FillInstitutionenList()
        {
            log.Debug("");

            lock (_sync)
            {
                // Cleared first for the same reason as in FillAdressatenList.
                InstitutionenList = null;
                List<TfInstitution> alleInstitutionen = new List<TfInstitution>();

                // No filter expression is given, so all TELEFONIE records with all their columns
                // are requested.
                var request = Proxy.Instance.RequestHelper.CreateDataObjectCollectionAccessReadRequest(elementNameInstTelefonie, contractIdentifierInst, dataEnvironment, string.Empty);
                var Adapter = Proxy.Instance.RequestHandler;
                using (var response = Adapter.Execute(request))
                {
                    if (response == null)
                        throw new ArgumentNullException("response");

                    // As with addressees, a response without data still yields an empty index
                    // below.
                    if (response.HasData)
                    {
                        log.Info("Institutionen-Response hat Daten");
                        XElement xinst = XElement.Load(response.CreateReader());
                        if (xinst == null) { throw new Exception("XElement inst ist NULL"); }

                        XElement commElement;
                        XNamespace ns = xinst.Name.Namespace;
                        // alle Eintraege auslesen, in denen eine ID vorhanden ist.
                        foreach (var a in xinst.Descendants(ns + elementNameInstTelefonie).Where(el => !string.IsNullOrEmpty((string)el.Attribute("ID"))))
                        {
                            // A missing Name element leaves name null; records without ID were
                            // already filtered out.
                            TfInstitution dt = new TfInstitution()
                            {
                                id = (string)a.Attribute("ID"),
                                name = (string)a.Element(ns + "Name"),
                            };
                            commElement = a.Element(ns + "Kommunikationen");
                            if (commElement != null)
                            {
                                dt = (TfInstitution)ReadKommunikationen(dt, commElement);
                            }
                            alleInstitutionen.Add(dt);
                        }
                    }
                    else
                        Console.WriteLine("Response has no data");
                }

                // Indexed the same way as addressees: one key per number, several institutions per
                // key possible.
                InstitutionenList = new Dictionary<string, List<TfInstitution>>();
                foreach (var item in alleInstitutionen)
                {
                    foreach (var nummer in item.nummern)
                    {
                        List<TfInstitution> institutionen;
                        var TelefonnummerE123 = nummer.TelefonnummerE123;
                        if (InstitutionenList.TryGetValue(TelefonnummerE123, out institutionen))
                        {
                            institutionen.Add(item);
                            InstitutionenList[TelefonnummerE123] = institutionen;
                        }
                        else
                        {
                            institutionen = new List<TfInstitution>();
                            institutionen.Add(item);
                            InstitutionenList.Add(TelefonnummerE123, institutionen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// read telephone information from xml
        /// </summary>
        private TfContact ReadKommunikationen(TfContact contact, XElement kommunikationen)
        {
            // Adds one Kommunikation for each Kommunikation child whose Medium is 1 and whose
            // Nummer is not blank, keeping the raw number, its spaceless E.123 form,
            // NormierteNummer and Notiz. It mutates and returns the given contact, whose nummern
            // collection must already exist.
            XNamespace nameSpaceKomm = kommunikationen.Name.Namespace;
            // An entry without a Medium element casts to null and is skipped.
            foreach (XElement kommunikation in kommunikationen.Elements(nameSpaceKomm + "Kommunikation").Where(el => (int?)el.Element(nameSpaceKomm + "Medium") == 1))
            {
                Kommunikation komm = new Kommunikation();

                // The raw number is kept unchanged beside the formatted dictionary key.
                komm.Telefonnummer = (string)kommunikation.Element(nameSpaceKomm + "Nummer");
                string laender, vorwahl, nummer;
                // Numbers without "+" are parsed as German; e.g. "0711 123456" may give "+49 711
                // 123456", stored as "+49711123456". Invalid or unparsable numbers give an empty
                // string.
                komm.TelefonnummerE123 = TfUtil.FormatNumber_E123(komm.Telefonnummer, out laender, out vorwahl, out nummer, "DE").Replace(" ", "");
                komm.DatevNormierteNummer = (string)kommunikation.Element(nameSpaceKomm + "NormierteNummer");
                komm.TelefonBemerkung = (string)kommunikation.Element(nameSpaceKomm + "Notiz");
                // Checked after formatting; a blank number already produced an empty E.123 form
                // and is dropped here.
                if (!string.IsNullOrWhiteSpace(komm.Telefonnummer))
                {
                    contact.nummern.Add(komm);
                }
            }
            return contact;
        }
    }
}
