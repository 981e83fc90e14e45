/*
 * Models a chat message that carries a file attachment. It holds the attachment's display name,
 * stored name and size, and derives from them the full path, whether it is a voice message, and an
 * icon image. The icon comes from a cache in the application data, looked up first by file name
 * and then by extension. On a cache miss it is built from the file on disk, from the extension, or
 * from a packaged resource, and then cached. A second constructor fills the fields from a stored
 * record.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using XMPPMessenger.Model;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;
using Icon = System.Drawing.Icon;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
    public class FileMessage : Message
    {
        private string filename;
        public string Filename
        {
            get => filename;
            set
            {
                filename = value;
                OnPropertyChanged(nameof(Filename));
            }
        }

        public string Filepath
        {
            // Outgoing messages resolve to the sent-attachments folder and every other direction
            // to the received one; e.g. an outgoing "a.pdf" becomes SentAttachmentsPath +
            // "\a.pdf".
            get => (Direction == CommonDefines.Direction.Outgoing ? Constants.SentAttachmentsPath : Constants.AttachmentsPath) + @"\" + filenameOnDisk;
        }

        private string filenameOnDisk;
        public string FilenameOnDisk
        {
            get => filenameOnDisk;
            set
            {
                filenameOnDisk = value;
                OnPropertyChanged(nameof(FilenameOnDisk));
            }
        }

        private long filesize;
        public long Filesize
        {
            get => filesize;
            set
            {
                filesize = value;
                OnPropertyChanged(nameof(Filesize));
            }
        }

        public bool IsVoicemessage
        {
            get
            {
                // Any exception from the check is treated as not a voice message, so this getter
                // does not throw for it.
                try
                {
                    return Utils.IsVoicemessageFile(filename);
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        public ImageSource FileIcon
        {
            get
            {
                if (filename == null && filenameOnDisk == null)
                {
                    return null;
                }

                var applicationBase = ((App)System.Windows.Application.Current).ApplicationBase;
                string filepath = filenameOnDisk ?? filename;
                // A stored name without a backslash is a bare file name and gets the folder for
                // its direction; a name with one is used as a full path, and when only filename is
                // set it is used unchanged.
                if (filepath.IndexOf(@"\") == -1 && filenameOnDisk != null)
                {
                    filepath = (Direction == CommonDefines.Direction.Incoming ? Constants.AttachmentsPath : Constants.SentAttachmentsPath) + @"\" + filenameOnDisk;
                }

                var f = Path.GetFileName(filepath);
                ImageSource imageSource;
                // Executables are cached under their whole file name, so this first lookup is the
                // one that finds them, e.g. "setup.exe".
                if (applicationBase.AppData.fileIconCache.TryGetValue(f, out imageSource))
                {
                    return imageSource;
                }

                var ext = Path.GetExtension(f);
                // Other files share one entry per extension: once a ".pdf" icon is built, every
                // later ".pdf" message returns here.
                if (applicationBase.AppData.fileIconCache.TryGetValue(ext, out imageSource))
                {
                    return imageSource;
                }

                Icon icon = null;
                string ext_ = null;
                // An existing file gives its own shell icon; a missing one falls back to an icon
                // looked up by its extension alone.
                if (File.Exists(filepath))
                {
                    icon = IconReader.GetFileIcon(filepath, IconReader.IconSize.Large, false);
                }
                else
                {
                    icon = ExtensionIconHelper.GetIcon(Path.GetExtension(filepath));
                }

                // The comparison is case-sensitive, so only ".exe" gets a per-file key and ".EXE"
                // is keyed by extension.
                if (Path.GetExtension(filepath) == ".exe")
                {
                    ext_ = Path.GetFileName(filepath);
                }
                else
                {
                    ext_ = Path.GetExtension(filepath);
                }

                // With no icon available, a packaged resource image chosen by extension is used
                // and cached under the extension.
                if (icon == null)
                {
                    imageSource = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Resources/" + Utils.GetFileIconImageString(Path.GetExtension(filepath))));

                    if (!applicationBase.AppData.fileIconCache.ContainsKey(Path.GetExtension(filepath)))
                    {
                        applicationBase.AppData.fileIconCache.Add(Path.GetExtension(filepath), imageSource);
                    }

                    return imageSource;
                }

                imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(icon.ToBitmap().GetHbitmap(),
                    System.IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                // Files without an extension get the empty string as key, so they all share one
                // cached icon.
                if (!applicationBase.AppData.fileIconCache.ContainsKey(ext_ ?? ""))
                {
                    applicationBase.AppData.fileIconCache.Add(ext_ ?? "", imageSource);
                }

                return imageSource;
            }
        }

        public FileMessage() : base()
        {

        }

        public FileMessage(MessageStore message, TeamSIPHelper.Jid otherParty)
            : base(message)
        {
            Type = (CommonDefines.MessageType)message.Type;
            Filename = message.Filename;
            FilenameOnDisk = message.FilenameOnDisk;
            Filesize = message.Filesize;

            this.OtherParty = otherParty;
            // Cleared after all the assignments above, so a message built from a stored record
            // starts unmodified.
            dirty = false;
        }
    }
}
