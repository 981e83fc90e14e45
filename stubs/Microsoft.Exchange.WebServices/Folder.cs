// Stands in for the EWS managed API's folders, views, search filters and property definitions
// (Microsoft.Exchange.WebServices.Data). Called members only; answers come from ExchangeServer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum WellKnownFolderName { Root, Contacts }

    public enum FolderTraversal { Shallow, Deep }

    public enum ItemTraversal { Shallow, Associated }

    public enum BasePropertySet { IdOnly, FirstClassProperties }

    public enum MapiPropertyType { Binary, String }

    public class FolderId
    {
        public readonly WellKnownFolderName FolderName;
        public readonly string Mailbox, UniqueId;

        public FolderId(WellKnownFolderName folderName, string mailbox = null)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        internal FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public override string ToString()
        {
            return UniqueId ?? FolderName.ToString();
        }
    }

    public class Folder
    {
        private ExchangeService service;
        private MailboxFolder data;

        internal static Folder Of(ExchangeService service, MailboxFolder data)
        {
            Folder folder = data.FolderClass == "IPF.Contact" ? new ContactsFolder() : new Folder();
            folder.service = service;
            folder.data = data;
            return folder;
        }

        public FolderId Id { get { return new FolderId(data.UniqueId); } }
        public string DisplayName { get { return data.DisplayName; } }
        public string FolderClass { get { return data.FolderClass; } }

        public static Folder Bind(ExchangeService service, FolderId id)
        {
            return service.Bind(id);
        }

        /// <summary>
        /// The folder's properties come from the server at each read; loading only signs in.
        /// </summary>
        public void Load()
        {
            service.Authenticate();
        }

        public FindFoldersResults FindFolders(FolderView view)
        {
            return FindFolders(null, view);
        }

        /// <summary>
        /// Internal here, whereas the EWS managed API makes this overload public.
        /// </summary>
        internal FindFoldersResults FindFolders(SearchFilter filter, FolderView view)
        {
            service.Authenticate();
            IEnumerable<MailboxFolder> found = view.Traversal == FolderTraversal.Deep ? data.Descendants() : data.Folders;
            FindFoldersResults results = new FindFoldersResults();
            results.Folders = view.Page(found.Select(f => Of(service, f)).Where(f => filter == null || filter.Matches(f)), out results.MoreAvailable);
            return results;
        }

        public FindItemsResults<Item> FindItems(ItemView view)
        {
            return FindItems(null, view);
        }

        public FindItemsResults<Item> FindItems(SearchFilter filter, ItemView view)
        {
            service.Authenticate();
            List<Item> found = view.Traversal == ItemTraversal.Associated ? data.AssociatedItems : data.Items;
            FindItemsResults<Item> results = new FindItemsResults<Item>();
            results.Items = view.Page(found.Where(i => filter == null || filter.Matches(i)), out results.MoreAvailable);
            return results;
        }
    }

    public class ContactsFolder : Folder
    {
        public static ContactsFolder Bind(ExchangeService service, WellKnownFolderName name)
        {
            return (ContactsFolder)service.Bind(new FolderId(name));
        }
    }

    public class FindFoldersResults
    {
        public List<Folder> Folders;
        public bool MoreAvailable;
    }

    public class FindItemsResults<TItem>
    {
        public List<TItem> Items;
        public bool MoreAvailable;
    }

    /// <summary>
    /// One page of a result: PageSize entries from Offset on.
    /// </summary>
    public abstract class PagedView
    {
        public int PageSize { get; set; }
        public int Offset { get; set; }
        public PropertySet PropertySet { get; set; }

        protected PagedView(int pageSize, int offset)
        {
            PageSize = pageSize;
            Offset = offset;
        }

        internal List<T> Page<T>(IEnumerable<T> all, out bool moreAvailable)
        {
            List<T> list = all.ToList();
            moreAvailable = Offset + PageSize < list.Count;
            return list.Skip(Offset).Take(PageSize).ToList();
        }
    }

    public class FolderView : PagedView
    {
        public FolderView(int pageSize, int offset = 0) : base(pageSize, offset) { }
        public FolderTraversal Traversal { get; set; }
    }

    public class ItemView : PagedView
    {
        public ItemView(int pageSize, int offset = 0) : base(pageSize, offset) { }
        public ItemTraversal Traversal { get; set; }
    }

    /// <summary>
    /// The properties a view asks for; the stand-in always returns whole folders and items.
    /// </summary>
    public class PropertySet : List<PropertyDefinitionBase>
    {
        public PropertySet(BasePropertySet basePropertySet) { }
    }

    public abstract class PropertyDefinitionBase
    {
        internal abstract object ValueOf(object owner);
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        private readonly Func<object, object> getter;

        internal PropertyDefinition(Func<object, object> getter)
        {
            this.getter = getter;
        }

        internal override object ValueOf(object owner)
        {
            return getter(owner);
        }
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition DisplayName = new PropertyDefinition(f => ((Folder)f).DisplayName);
        public static readonly PropertyDefinition FolderClass = new PropertyDefinition(f => ((Folder)f).FolderClass);
    }

    /// <summary>
    /// A MAPI property by its tag, read from an item's extended properties.
    /// </summary>
    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        private readonly int tag;

        /// <summary>
        /// mapiType is ignored here and not kept; in EWS it is stored as the definition's MAPI type
        /// and sent with the tag.
        /// </summary>
        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
        {
            this.tag = tag;
        }

        internal override object ValueOf(object owner)
        {
            object value;
            return ((Item)owner).ExtendedProperties.TryGetValue(tag, out value) ? value : null;
        }
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(object owner);

        public class IsEqualTo : SearchFilter
        {
            private readonly PropertyDefinitionBase property;
            private readonly object value;

            public IsEqualTo(PropertyDefinitionBase propertyDefinition, object value)
            {
                property = propertyDefinition;
                this.value = value;
            }

            internal override bool Matches(object owner)
            {
                return Equals(property.ValueOf(owner), value);
            }
        }
    }
}
