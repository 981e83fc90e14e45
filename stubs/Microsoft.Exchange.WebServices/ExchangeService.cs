// Stands in for the EWS managed API's ExchangeService (Microsoft.Exchange.WebServices.Data): it
// answers from the in-memory ExchangeServer instead of sending requests. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Only Exchange2010 exists in this stub, while the EWS enum has a value for each supported
    /// server version.
    /// </summary>
    public enum ExchangeVersion { Exchange2010 }

    public enum ResolveNameSearchLocation { DirectoryOnly }

    public delegate bool AutodiscoverRedirectionUrlValidationCallback(string redirectionUrl);

    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : base(message) { }
    }

    public class WebCredentials
    {
        public readonly string User, Password;

        public WebCredentials(string username, string password)
        {
            User = username;
            Password = password;
        }
    }

    public class EmailAddress
    {
        public readonly string Address;

        public EmailAddress(string address)
        {
            Address = address;
        }

        public override string ToString()
        {
            return Address;
        }
    }

    public class NameResolution
    {
        public EmailAddress Mailbox { get; internal set; }
    }

    public class NameResolutionCollection : List<NameResolution> { }

    public class ExchangeService
    {
        /// <summary>
        /// The stub drops requestedServerVersion, while the EWS API keeps it as the service's
        /// RequestedServerVersion.
        /// </summary>
        public ExchangeService(ExchangeVersion requestedServerVersion) { }

        public Uri Url { get; set; }
        public WebCredentials Credentials { get; set; }
        public bool UseDefaultCredentials { get; set; }

        /// <summary>
        /// Finds the server of the address's mailbox. The answer is reached by a redirect to the
        /// server's autodiscover endpoint, which the callback must accept.
        /// </summary>
        public void AutodiscoverUrl(string emailAddress, AutodiscoverRedirectionUrlValidationCallback validateRedirectionUrlCallback)
        {
            if (ExchangeServer.Url == null || ExchangeServer.Find(emailAddress) == null)
            {
                throw new ServiceRequestException("The Autodiscover service couldn't be located.");
            }
            Uri redirection = new Uri(ExchangeServer.Url, "/autodiscover/autodiscover.xml");
            if (!validateRedirectionUrlCallback(redirection.ToString()))
            {
                throw new ServiceRequestException("Autodiscover blocked a potentially insecure redirection to " + redirection);
            }
            Url = ExchangeServer.Url;
        }

        /// <summary>
        /// The mailbox the credentials sign in to; Windows sign-in is the mailbox of the user
        /// running the process.
        /// </summary>
        internal Mailbox Authenticate()
        {
            if (Url == null || Url != ExchangeServer.Url)
            {
                throw new ServiceRequestException("The request failed. Unable to connect to the remote server");
            }
            Mailbox mailbox = UseDefaultCredentials
                ? ExchangeServer.Mailboxes.Find(m => m.User == Environment.UserName)
                : ExchangeServer.Mailboxes.Find(m => Credentials != null && m.User == Credentials.User && m.Password == Credentials.Password);
            if (mailbox == null)
            {
                throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
            }
            return mailbox;
        }

        internal Folder Bind(FolderId id)
        {
            Mailbox mailbox = Authenticate();
            if (id.Mailbox != null)
            {
                mailbox = ExchangeServer.Find(id.Mailbox);
            }
            if (mailbox == null)
            {
                throw new ServiceRequestException("The SMTP address has no mailbox associated with it.");
            }
            return Folder.Of(this, id.FolderName == WellKnownFolderName.Root ? mailbox.Root : mailbox.Contacts);
        }

        public FindFoldersResults FindFolders(FolderId parentFolderId, SearchFilter searchFilter, FolderView view)
        {
            return Bind(parentFolderId).FindFolders(searchFilter, view);
        }

        /// <summary>
        /// Directory lookup: mailboxes whose address starts with the name.
        /// </summary>
        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
        {
            // The EWS API resolves names against directory names and aliases and can return
            // contact details. This stub only matches address prefixes, ignores searchScope and
            // returnContactDetails, and gives an empty collection for an empty name.
            Authenticate();
            NameResolutionCollection found = new NameResolutionCollection();
            found.AddRange(ExchangeServer.Mailboxes
                .Where(m => nameToResolve.Length > 0 && m.Address.StartsWith(nameToResolve, StringComparison.OrdinalIgnoreCase))
                .Select(m => new NameResolution { Mailbox = new EmailAddress(m.Address) }));
            return found;
        }
    }
}
