using System;
using System.Linq;
using EWSConnector;
using Microsoft.Exchange.WebServices.Data;

namespace SoftphoneHost
{
    static partial class Program
    {
        // ews-directory <context> [password=geheim] [tf-directory options]
        // Fills the EWS stand-in's server: Anna's mailbox with her contacts, a "Kunden" subfolder and
        // a notes folder; Bob's contacts and his "Team" subfolder, which Anna opened as shared
        // contacts (Common Views). Stores the connector's settings for the context (Anna's sign-in
        // with the password given, the server's URL, "Kunden" and both of Bob's folders chosen),
        // then runs tf-directory on EWSConnector.Class.
        static int EwsDirectory(string[] args)
        {
            ExchangeServer.Url = new Uri("https://mail.example.test/EWS/Exchange.asmx");
            Mailbox anna = ExchangeServer.AddMailbox("anna@example.test", "anna", "geheim");
            Mailbox bob = ExchangeServer.AddMailbox("bob@example.test", "bob", "secret");
            anna.Contacts.Items.Add(NewContact("Anna", "Schwester", "", "Berlin", "030 555 0100"));
            MailboxFolder kunden = anna.Contacts.AddFolder("Kunden");
            kunden.Items.Add(NewContact("Max", "Mustermann", "Muster AG", "Köln", "0221 123456"));
            kunden.Items.Add(NewContact("Erika", "Musterfrau", "Beispiel GmbH", "Hamburg", "040 987654"));
            anna.Contacts.AddFolder("Notizen", "IPF.Note").Items.Add(new Item { Subject = "Notiz" });
            bob.Contacts.Items.Add(NewContact("Bernd", "Brot", "Bäckerei Brot", "München", "089 111222"));
            MailboxFolder team = bob.Contacts.AddFolder("Team");
            team.Items.Add(NewContact("Tina", "Team", "Bob & Co", "Bonn", "0228 3344"));
            anna.Share("Bob Meier", bob.Address, "Freigegebene Kontakte");
            anna.Share("Bob Meier - Team", bob.Address, "Freigegebene Kontakte");

            string password = args.Where(a => a.StartsWith("password=")).Select(a => a.Substring(9)).FirstOrDefault() ?? "geheim";
            Class.username = anna.User;
            Class.password = password;
            Class.url = ExchangeServer.Url.ToString();
            Class.emailAddress = anna.Address;
            Class.folders = string.Join(",", kunden.UniqueId, bob.Contacts.UniqueId, team.UniqueId);
            TfUtils.SaveValues(args[0]);
            return TfDirectory(new[] { "EWSConnector.Class" }.Concat(args.Where(a => !a.StartsWith("password="))).ToArray());
        }

        static Contact NewContact(string givenName, string surname, string company, string city, string phone)
        {
            var contact = new Contact { GivenName = givenName, Surname = surname, CompanyName = company };
            contact.PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry { City = city };
            contact.PhoneNumbers[PhoneNumberKey.BusinessPhone] = phone;
            contact.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(givenName.ToLower() + "@example.test");
            return contact;
        }
    }
}
