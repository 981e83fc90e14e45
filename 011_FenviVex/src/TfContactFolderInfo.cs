/*
 * Holds three strings given at construction: a navigation group name, a folder name and a path
 * prefix.
 */
namespace FenviVex
{
    public class TfContactFolderInfo
    {
        public string navGroupName;
        public string navFolderName;
        public string pathPrefix;

        public TfContactFolderInfo(string group, string folder, string path)
        {
            navGroupName = group;
            navFolderName = folder;
            pathPrefix = path;
        }
    }
}
