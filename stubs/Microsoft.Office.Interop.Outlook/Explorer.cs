// Stands in for Outlook's main window (Microsoft.Office.Interop.Outlook): the selection, which the
// host changes with AddToSelection, the command bars, and the navigation pane,
// whose contacts and calendar modules hold one group per store listing that store's folders of
// contacts or appointments.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    public enum OlNavigationModuleType
    {
        olModuleCalendar = 1,
        olModuleContacts = 2,
    }

    public class Explorer
    {
        internal Explorer(NameSpace session)
        {
            NavigationPane = new NavigationPane(session);
        }

        public Selection Selection { get; } = new Selection();
        public CommandBars CommandBars { get; } = new CommandBars();
        public NavigationPane NavigationPane { get; }

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;

        public void AddToSelection(object Item)
        {
            Selection.items.Add(Item);
            SelectionChange?.Invoke();
        }
    }

    public class Selection : IEnumerable
    {
        internal readonly List<object> items = new List<object>();

        public int Count => items.Count;

        // Outlook collections start at 1.
        public object this[object Index] => items[(int)Index - 1];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class NavigationPane
    {
        internal NavigationPane(NameSpace session)
        {
            Modules = new NavigationModules(session);
        }

        public NavigationModules Modules { get; }
    }

    public class NavigationModules
    {
        private readonly NameSpace session;

        internal NavigationModules(NameSpace session)
        {
            this.session = session;
        }

        public NavigationModule GetNavigationModule(OlNavigationModuleType ModuleType)
        {
            // Every module type but calendar gives a contacts module here; Outlook returns its own
            // module for mail, tasks, notes and the other module types.
            NavigationModule module = ModuleType == OlNavigationModuleType.olModuleCalendar ? (NavigationModule)new CalendarModule() : new ContactsModule();
            OlItemType itemType = ModuleType == OlNavigationModuleType.olModuleCalendar ? OlItemType.olAppointmentItem : OlItemType.olContactItem;
            foreach (MAPIFolder store in session.Folders)
            {
                var group = new NavigationGroup { Name = store.Name };
                AddFolders(store, itemType, group.NavigationFolders);
                module.NavigationGroups.groups.Add(group);
            }
            return module;
        }

        private static void AddFolders(MAPIFolder parent, OlItemType itemType, NavigationFolders folders)
        {
            foreach (MAPIFolder folder in parent.Folders)
            {
                if (folder.DefaultItemType == itemType)
                {
                    folders.folders.Add(new NavigationFolder { DisplayName = folder.Name, Folder = folder });
                }
                AddFolders(folder, itemType, folders);
            }
        }
    }

    public abstract class NavigationModule
    {
        public NavigationGroups NavigationGroups { get; } = new NavigationGroups();
    }

    public class ContactsModule : NavigationModule
    {
    }

    public class CalendarModule : NavigationModule
    {
    }

    public class NavigationGroups : IEnumerable
    {
        internal readonly List<NavigationGroup> groups = new List<NavigationGroup>();

        public IEnumerator GetEnumerator() => groups.GetEnumerator();
    }

    public class NavigationGroup
    {
        public string Name { get; internal set; }
        public NavigationFolders NavigationFolders { get; } = new NavigationFolders();
    }

    public class NavigationFolders
    {
        internal readonly List<NavigationFolder> folders = new List<NavigationFolder>();

        public int Count => folders.Count;

        // Outlook collections start at 1.
        public NavigationFolder this[object Index] => folders[(int)Index - 1];
    }

    public class NavigationFolder
    {
        public string DisplayName { get; internal set; }
        public MAPIFolder Folder { get; internal set; }
    }
}
