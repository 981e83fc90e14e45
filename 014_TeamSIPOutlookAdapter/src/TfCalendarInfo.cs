/*
 * Describes one calendar found by TfUtil.GetCalendars: its navigation-pane group name, its folder
 * display name and the first segment of its folder path.
 */
namespace TeamSIPOutlookAdapter
{
    class TfCalendarInfo
    {
        public string navGroupName;
        public string navFolderName;
        public string pathPrefix;

        public TfCalendarInfo(string group, string folder, string path)
        {
            this.navGroupName = group;
            this.navFolderName = folder;
            this.pathPrefix = path;
        }
    }
}
