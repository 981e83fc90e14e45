// Stands in for Outlook's folders and item collections (Microsoft.Office.Interop.Outlook): held
// in memory; Restrict and Find evaluate the filter against the items (see Filter.cs).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public class MAPIFolder
    {
        internal MAPIFolder(NameSpace session, string name, string parentPath)
        {
            Name = name;
            FolderPath = parentPath + "\\" + name;
            EntryID = (++session.folderCount).ToString("X8");
            Folders = new Folders(session, this);
            Items = new Items(new List<object>());
        }

        public string Name { get; }
        public string EntryID { get; }
        public string FolderPath { get; }
        public OlItemType DefaultItemType { get; } = OlItemType.olContactItem;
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

        public MAPIFolder Add(string Name)
        {
            var folder = new MAPIFolder(session, Name, parent == null ? "\\" : parent.FolderPath);
            folders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => folders.GetEnumerator();
    }

    public class Items
    {
        private readonly List<object> items;

        internal Items(List<object> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        // Outlook collections start at 1.
        public object this[object Index] => items[(int)Index - 1];

        public object Add(object Type)
        {
            var item = new ContactItem();
            items.Add(item);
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
