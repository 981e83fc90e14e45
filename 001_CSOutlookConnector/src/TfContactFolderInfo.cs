/*
 * Holds a contact folder's navigation group name, folder name and path prefix, the values in the
 * dictionary returned by TfUtils.GetContactFolders.
 */
namespace CSOutlookConnector
{
    public class TfContactFolderInfo
    {
        public TfContactFolderInfo(string group, string folder, string path)
        {
            this.navGroupName = group;
            this.navFolderName = folder;
            this.pathPrefix = path;
        }

        public string navGroupName;
        public string navFolderName;
        public string pathPrefix;
    }
}
