/*
 * Connects to Exchange Web Services and gathers contact folders and their contacts for syncing.
 * The constructor builds an ExchangeService from the static settings on Class and records whether
 * those settings were complete. Callers then pass a service to the static helpers.
 * GetAllContactsFolders collects shared contact folders through link items under the root's Common
 * Views folder, then adds the user's own contact folders, and GetAllContactsForFolder pages
 * through one folder. The Autodiscover helpers separately find an EWS URL for an email address,
 * accepting only HTTPS redirects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using log4net;

namespace EWSConnector
{
    public class EWSHandler
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null when the constructor found the settings incomplete; otherwise it holds the
        /// credentials and URL but has not contacted the server yet.
        /// </summary>
        public ExchangeService service;

        /// <summary>
        /// True only means the settings were present; the constructor sends no request, so a wrong
        /// URL or password still reports connected.
        /// </summary>
        private bool connected;
        public bool Connected { get { return connected; } }

        /// <summary>
        /// Shared by the constructor and AutoDiscoverAddress, so both services target the same
        /// schema version.
        /// </summary>
        private static ExchangeVersion version = ExchangeVersion.Exchange2010;

        public EWSHandler()
        {
            // Settings are complete when a URL is set and either Windows credentials are used or
            // both username and password are non-empty; with Windows credentials, username and
            // password are ignored.
            if ((!Class.useWindowsCredentials && (String.IsNullOrEmpty(Class.username) || String.IsNullOrEmpty(Class.password))) || String.IsNullOrEmpty(Class.url))
            {
                if (Class.useWindowsCredentials)
                {
                    log.Debug("Unable connecting to EWS. Empty URL.");
                }
                else
                {
                    log.Debug("Unable connecting to EWS. Empty URL, username or password.");
                }
                this.connected = false;
            }
            else
            {
                this.connected = true;
                service = new ExchangeService(version);

                if (Class.useWindowsCredentials)
                {
                    service.UseDefaultCredentials = true;
                }
                else
                {
                    service.Credentials = new WebCredentials(Class.username, Class.password);
                }

                // A malformed URL makes new Uri throw, so the constructor fails instead of
                // returning an unconnected handler.
                service.Url = new Uri(Class.url);
            }
        }

        /// <summary>
        /// Returns the EWS URL that Autodiscover finds for the address, or an empty string on any
        /// failure; the error is logged, not rethrown.
        /// </summary>
        public static string AutoDiscoverAddress(string emailAddress)
        {
            string address = string.Empty;

            try
            {
                ExchangeService autodiscoverService = new ExchangeService(version);

                autodiscoverService.AutodiscoverUrl(emailAddress, RedirectionUrlValidationCallback);

                address = autodiscoverService.Url.ToString();
            }
            catch (Exception e)
            {
                log.Error("Error autodiscovering address", e);
            }

            return address;
        }

        private static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            bool result = false;

            // The default for the validation callback is to reject the URL. 
            Uri redirectionUri = new Uri(redirectionUrl);

            // Validate the contents of the redirection URL. In this simple validation 
            // callback, the redirection URL is considered valid if it is using HTTPS 
            // to encrypt the authentication credentials. 
            if (redirectionUri.Scheme == "https")
            {
                result = true;
            }
            return result;
        } 

        /// <summary>
        /// Sends up to maxHops requests and returns the first response that isn't a redirect. The
        /// first request has a null Url, so the service locates the endpoint itself, and SCP lookup
        /// is allowed only on hops 0 and 1; with maxHops 3, hop 2 runs without it. Both redirect
        /// codes use RedirectTarget as the next endpoint.
        /// </summary>
        private static GetUserSettingsResponse GetUserSettings(AutodiscoverService autoService, string emailAddress, int maxHops, params UserSettingName[] settings)
        {
            Uri redirectionEndpoint = null;
            GetUserSettingsResponse response = null;
            for (int hopCount = 0; hopCount < maxHops; hopCount++)
            {
                autoService.Url = redirectionEndpoint;
                autoService.EnableScpLookup = (hopCount < 2);

                // This calls GetUserSettings(emailAddress, settings);
                response = autoService.GetUserSettings(emailAddress, settings);

                if (response.ErrorCode == AutodiscoverErrorCode.RedirectAddress)
                {
                    redirectionEndpoint = new Uri(response.RedirectTarget);
                }
                else if (response.ErrorCode == AutodiscoverErrorCode.RedirectUrl)
                {
                    redirectionEndpoint = new Uri(response.RedirectTarget);
                }
                else
                    return response;
            }

            // Reached when every response was a redirect, or at once when maxHops is zero or less.
            throw new Exception("No suitable Autodiscover endpoint was found.");
        }

        /// <summary>
        /// Returns contact folders that other users shared with this mailbox, each paired with a
        /// label taken from its link item's subject. The list is empty unless exactly one Common
        /// Views folder is found. Errors from that first search propagate, while an error on a
        /// single link item is printed and that item is skipped.
        /// </summary>
        private static List<Tuple<string, Folder>> GetSharedContactFolders(ExchangeService service)
        {
            //Prepare list for result.
            List<Tuple<string, Folder>> toSyncFolders = new List<Tuple<string, Folder>>();

            //Get section with session informations
            FolderId xmlFolduerId = new FolderId(WellKnownFolderName.Root);
            // Only one page of up to 1000 folders is read here.
            FolderView folderView = new FolderView(1000);

            SearchFilter sfSearchFilter = new SearchFilter.IsEqualTo(FolderSchema.DisplayName, "Common Views");
            FindFoldersResults findFoldersResults = service.FindFolders(xmlFolduerId, sfSearchFilter, folderView);
            if (findFoldersResults.Folders.Count == 1)
            {
                ExtendedPropertyDefinition PR_ADDITIONAL_REN_ENTRYIDS = new ExtendedPropertyDefinition(26708, MapiPropertyType.Binary);
                ExtendedPropertyDefinition PR_WLINK_ENTRYID = new ExtendedPropertyDefinition(26702, MapiPropertyType.Binary);
                ExtendedPropertyDefinition PR_WLINK_STORE_ENTRYID = new ExtendedPropertyDefinition(26703, MapiPropertyType.Binary);
                ExtendedPropertyDefinition PR_WLINK_FOLDER_TYPE = new ExtendedPropertyDefinition(26705, MapiPropertyType.String);

                PropertySet propertySet = new PropertySet(BasePropertySet.FirstClassProperties);
                propertySet.Add(PR_ADDITIONAL_REN_ENTRYIDS);
                propertySet.Add(PR_WLINK_STORE_ENTRYID);
                propertySet.Add(PR_WLINK_FOLDER_TYPE);
                propertySet.Add(PR_WLINK_ENTRYID);

                ItemView view = new ItemView(1000);
                view.PropertySet = propertySet;
                // Associated traversal searches the folder's hidden associated items, not its
                // normal contents.
                view.Traversal = ItemTraversal.Associated;

                // Search for sharedfolder entry in Common Views of sessions account
                string[] sharedFolderNameAlternatives = { "Freigegebene Kontakte", "Shared Contacts", "Contacts partagés", "Contatti condivisi" };

                FindItemsResults<Item> items = null;
                // Tries the localized folder-type names in order and stops at the first one with
                // matches; if none match, items holds the last, empty result and nothing is added.
                foreach (string sharedFolderName in sharedFolderNameAlternatives)
                {
                    SearchFilter filter = new SearchFilter.IsEqualTo(PR_WLINK_FOLDER_TYPE, sharedFolderName);
                    items = findFoldersResults.Folders[0].FindItems(filter, view);
                    if (items.Items.Count > 0)
                    {
                        break;
                    }
                }

                if (items is null)
                {
                    return null;
                }

                foreach (Item sharedFolderItem in items.Items)
                {
                    try
                    {
                        object obj;
                        if (sharedFolderItem.TryGetProperty(PR_WLINK_ENTRYID, out obj))
                        {
                            byte[] data = (byte[])obj;
                            string email = "";

                            // Parse OST into ID, find email address of folder owner and private subfolder records
                            int firstBreak = 0, secondBreak = 0;
                            // Entry IDs of 60 bytes or fewer are skipped. From index 60 on, the
                            // bytes between the first and second zero byte are read as ASCII:
                            // zeros at 70 and 85 give bytes 71 to 84, a 14-character address.
                            // Without a second zero, email stays empty.
                            if (data.Length > 60)
                            {
                                for (int i = 60; i < data.Length; i++)
                                {
                                    if (data[i] == '\0')
                                    {
                                        if (firstBreak == 0)
                                            firstBreak = i;
                                        else if (secondBreak == 0)
                                        {
                                            secondBreak = i;
                                            email = Encoding.ASCII.GetString(data, firstBreak + 1, secondBreak - firstBreak - 1);
                                            break;
                                        }
                                    }
                                }

                            }
                            else
                            {
                                continue;
                            }

                            bool isPrivateFolder = false;
                            string sharedFolderDisplayName = string.Empty;
                            string fullSharedFolderName = sharedFolderItem.Subject;
                            // A dash marks a link to a subfolder. For "Sales - Team", idxMinus is
                            // 6, so the display name is the first 5 characters, "Sales", which
                            // drops the character before the dash. The subfolder name becomes
                            // "Team". For "Sales -", nothing follows the dash, so the name
                            // searched stays "Sales -".
                            int idxMinus;

                            // Detect whether shared object is private subfolder
                            if ((idxMinus = fullSharedFolderName.IndexOf('-')) != -1)
                            {
                                isPrivateFolder = true;

                                // Extract displayed name
                                sharedFolderDisplayName = fullSharedFolderName.Substring(0, Math.Max(idxMinus - 1, 0));

                                // Extract subfolder name (if exists)
                                if (fullSharedFolderName.Length > idxMinus + 1)
                                {
                                    fullSharedFolderName = fullSharedFolderName.Substring(idxMinus + 1).Trim();
                                }
                            }
                            else
                            {
                                sharedFolderDisplayName = fullSharedFolderName;
                            }

                            // Searches the directory only; the first match's mailbox selects whose
                            // Contacts folder is opened, and with no match the item adds nothing.
                            NameResolutionCollection resolvedNames = service.ResolveName(email, ResolveNameSearchLocation.DirectoryOnly, true);
                            if (resolvedNames.Count > 0)
                            {
                                FolderId sharedFolderId = new FolderId(WellKnownFolderName.Contacts, resolvedNames[0].Mailbox.Address);
                                if (!isPrivateFolder)
                                {
                                    // A subject without a dash links the owner's whole Contacts
                                    // folder, so that folder is bound directly.
                                    Folder sharedFolder = Folder.Bind(service, sharedFolderId);
                                    toSyncFolders.Add(new Tuple<string, Folder>(sharedFolderDisplayName, sharedFolder));
                                    continue;
                                }

                                //Iterate over subfolders to find any of folstered contact folders
                                FolderView sharedFolderView = new FolderView(1000);
                                // Deep search below the owner's Contacts folder for folders named
                                // exactly like the subfolder; every match of class IPF.Contact is
                                // added, so same-named folders can all appear.
                                sharedFolderView.PropertySet = new PropertySet(BasePropertySet.IdOnly);
                                sharedFolderView.PropertySet.Add(FolderSchema.DisplayName);
                                sharedFolderView.PropertySet.Add(FolderSchema.FolderClass);
                                sharedFolderView.Traversal = FolderTraversal.Deep;

                                SearchFilter sharedFolderSearchFilter = new SearchFilter.IsEqualTo(FolderSchema.DisplayName, fullSharedFolderName);
                                FindFoldersResults folders = service.FindFolders(sharedFolderId, sharedFolderSearchFilter, sharedFolderView);

                                foreach (Folder folder in folders.Folders)
                                {
                                    if (folder.FolderClass == "IPF.Contact")
                                    {
                                        toSyncFolders.Add(new Tuple<string, Folder>(sharedFolderDisplayName, folder));
                                    }
                                }
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return toSyncFolders;
        }
        /// <summary>
        /// Collects every Contact in the folder in pages of 200 and skips other item types. An
        /// exception stops paging and returns the contacts gathered so far.
        /// </summary>
        public static List<Contact> GetAllContactsForFolder(Folder folder)
        {
            List<Contact> allContacts = new List<Contact>();

            int offset = 0;
            const int pageSize = 200;
            bool moreItems = true;

            ItemView view = new ItemView(pageSize, offset);

            while (moreItems)
            {
                try
                {
                    FindItemsResults<Item> p = folder.FindItems(view);

                    foreach (Item item in p.Items)
                    {
                        if (item is Contact)
                        {
                            var c = item as Contact;
                            allContacts.Add(c);
                        }
                    }

                    if (!p.MoreAvailable)
                        moreItems = false;
                    else
                    {
                        // After the first page, Offset becomes 200 and the message prints Page #1.
                        view.Offset += pageSize;
                        Console.WriteLine("Page #{0}", view.Offset / pageSize);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: {0}", ex.Message);
                    moreItems = false;
                }
            }

            return allContacts;
        }

        /// <summary>
        /// Builds the sync list. Shared folders come first with their link labels, then the user's
        /// Contacts folder and each contact subfolder below it, all with an empty label. An
        /// exception after the shared step is logged and returns null, discarding folders already
        /// found.
        /// </summary>
        public static List<Tuple<string, Folder>> GetAllContactsFolders(ExchangeService service)
        {
            log.Debug("");
            List<Tuple<string, Folder>> allContactsFolders = GetSharedContactFolders(service);

            try
            {
                ContactsFolder folder = ContactsFolder.Bind(service, WellKnownFolderName.Contacts);

                allContactsFolders.Add(new Tuple<string, Folder>(string.Empty, folder));
                log.Debug("Add folder: " + folder.DisplayName);

                int offset = 0;
                const int pageSize = 100;
                bool moreItems = true;

                FolderView folderView = new FolderView(pageSize, offset);
                // Deep traversal lists subfolders at every level, 100 per request, with IDs only,
                // so each folder is loaded below.
                folderView.Traversal = FolderTraversal.Deep;
                folderView.PropertySet = new PropertySet(BasePropertySet.IdOnly);

                while (moreItems)
                {
                    FindFoldersResults results = folder.FindFolders(folderView);

                    foreach (Folder sibling in results.Folders)
                    {
                        // One extra request per subfolder fetches FolderClass and DisplayName;
                        // subfolders of other classes are left out.
                        sibling.Load();

                        if (sibling.FolderClass == "IPF.Contact")
                        {
                            log.Debug("Add folder: " + sibling.DisplayName);
                            allContactsFolders.Add(new Tuple<string, Folder>(string.Empty, sibling));
                        }
                    }

                    if (!results.MoreAvailable)
                        moreItems = false;
                    else
                    {
                        folderView.Offset += pageSize;
                    }
                }
            }

            catch (Exception ex)
            {
                log.Error("Error loading contact folders.", ex);
                return null;
            }            

            return allContactsFolders;
        }       
    }    
}
