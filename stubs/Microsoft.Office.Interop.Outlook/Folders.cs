// Stands in for Outlook's folders and item collections (Microsoft.Office.Interop.Outlook): held
// in memory; Restrict and Find evaluate the filter against the items (see Filter.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public class MAPIFolder
    {
        internal MAPIFolder(NameSpace session, string name, string parentPath, OlItemType itemType)
        {
            DefaultItemType = itemType;
            Name = name;
            FolderPath = parentPath + "\\" + name;
            EntryID = (++session.folderCount).ToString("X8");
            Folders = new Folders(session, this);
            Items = new Items(new List<object>()) { itemType = itemType };
        }

        public string Name { get; }
        public string EntryID { get; }
        public string FolderPath { get; }
        public OlItemType DefaultItemType { get; }
        public Folders Folders { get; }
        public Items Items { get; }
    }

    public class Folders : IEnumerable
    {
        private readonly List<MAPIFolder> folders = new List<MAPIFolder>();
        private readonly NameSpace session;
        private readonly MAPIFolder parent;

        internal Folders(NameSpace session, MAPIFolder parent)
        {
            this.session = session;
            this.parent = parent;
        }

        public int Count => folders.Count;

        // Outlook collections start at 1.
        public MAPIFolder this[object Index] => folders[(int)Index - 1];

        /// <summary>
        /// A folder of contacts, or of the items of the OlDefaultFolders type given.
        /// </summary>
        public MAPIFolder Add(string Name, object Type = null)
        {
            var folder = new Folder(session, Name, parent == null ? "\\" : parent.FolderPath, NameSpace.ItemTypeOf(Type));
            folders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => folders.GetEnumerator();
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();

    public class Folder : MAPIFolder
    {
        internal Folder(NameSpace session, string name, string parentPath, OlItemType itemType) : base(session, name, parentPath, itemType)
        {
        }
    }

    public class Items : IEnumerable
    {
        private readonly List<object> items;
        internal OlItemType itemType;

        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        public event ItemsEvents_ItemChangeEventHandler ItemChange;
        public event ItemsEvents_ItemRemoveEventHandler ItemRemove;

        /// <summary>
        /// Kept for the caller; the items held here have no recurrences to expand.
        /// </summary>
        public bool IncludeRecurrences { get; set; }

        public IEnumerator GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// Sorts the items by a property named "[Start]", ascending unless Descending is true.
        /// </summary>
        public void Sort(string Property, object Descending = null)
        {
            string name = Property.Trim('[', ']');
            items.Sort((a, b) => Comparer<object>.Default.Compare(a.GetType().GetProperty(name).GetValue(a), b.GetType().GetProperty(name).GetValue(b)));
            if (Descending is bool && (bool)Descending) items.Reverse();
        }

        internal Items(List<object> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        // Outlook collections start at 1.
        public object this[object Index] => items[(int)Index - 1];

        /// <summary>
        /// A new item of the type given, or of the folder's type; raises ItemAdd.
        /// </summary>
        public object Add(object Type = null)
        {
            OlItemType type = Type is OlItemType ? (OlItemType)Type : itemType;
            object item = type == OlItemType.olMailItem ? new MailItem() : type == OlItemType.olAppointmentItem ? (object)new AppointmentItem() : new ContactItem();
            items.Add(item);
            ItemAdd?.Invoke(item);
            return item;
        }

        /// <summary>
        /// The items that match a Jet filter ("[LastName] >= 'M'") or a DASL filter ("@SQL=...").
        /// </summary>
        public Items Restrict(string Filter)
        {
            return new Items(items.Where(Outlook.Filter.Parse(Filter)).ToList());
        }

        public object Find(string Filter)
        {
            return items.FirstOrDefault(Outlook.Filter.Parse(Filter));
        }
    }
}
