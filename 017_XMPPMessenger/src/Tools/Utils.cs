/*
 * Provides shared static helpers for the messenger client. They start and stop a separate
 * XMPPService process, build Jids, initials and file names, walk the WPF visual tree, capture and
 * save screen images, and create working folders. xmppProcess is the only state that spans calls:
 * StartXmppService sets it when it launches a process, and StopXmppService kills it and clears it.
 * Most file and parsing helpers catch their own exceptions and log them, returning false, null or
 * an empty string, so callers must check results rather than rely on exceptions.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TeamSIPHelper;
using XMPPMessenger.Model;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.SQLite;
using BitmapEncoder = System.Windows.Media.Imaging.BitmapEncoder;
using TeamSIPUtilities;
using System.Threading.Tasks;
using System.Text;

namespace XMPPMessenger.Tools
{
	public static class Utils
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Set only when StartXmppService launches the process itself. An instance that was already
		/// running is never stored here, so StopXmppService cannot kill it.
		/// </summary>
		public static System.Diagnostics.Process xmppProcess;
		/// <summary>
		/// One shared generator for RandomString, so rapid calls do not reuse the same time-based
		/// seed.
		/// </summary>
		private static readonly Random random = new Random();

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam); // API
		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);
		[DllImport("gdi32.dll")]
		internal static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Returns true only when it started a new process. It returns false when an XMPPService
		/// process owned by the current user already runs, or when no executable is found.
		/// </summary>
		public static bool StartXmppService()
		{
			bool canStart = true;
			System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("XMPPService");
			log.Debug("Process count: " + Convert.ToString(processes.Length));
			foreach (var item in processes)
			{
				string owner = string.Empty;
				try
				{
					// Processes whose owner cannot be read, for example those of other users
					// without access rights, are skipped and do not block the start.
					owner = item.WindowsIdentity().Name;
				}
				catch (Exception)
				{
					continue;
				}
				string currentIdentityName = WindowsIdentity.GetCurrent().Name;
				log.Debug("Current user: " + currentIdentityName);
                if (owner.Contains(Environment.UserName))
                {
                    canStart = false;
                    break;
                }
			}

			if (canStart)
			{
				var xmppService = new System.Diagnostics.ProcessStartInfo();

				// Relative paths resolve against the current working directory, so the debug build
				// output is preferred over a copy next to the client.
				if (File.Exists("..\\..\\..\\..\\XMPPService\\bin\\x86\\Debug\\XMPPService.exe"))
				{
					xmppService.FileName = "..\\..\\..\\..\\XMPPService\\bin\\x86\\Debug\\XMPPService.exe";
				}
				else if (File.Exists("XMPPService.exe"))
				{
					xmppService.FileName = "XMPPService.exe";
				}
				else
				{
					return false;
				}
				// UseShellExecute must be false when standard output is redirected, or
				// Process.Start throws.
				xmppService.UseShellExecute = false;
				xmppService.RedirectStandardOutput = true;
				xmppProcess = System.Diagnostics.Process.Start(xmppService);
			}
			return canStart;
		}

		public static void StopXmppService()
		{
			if (xmppProcess != null)
			{
				try
				{
					// Kill throws if the process has already exited. That exception is ignored,
					// and the field is cleared either way.
					xmppProcess.Kill();
				}
				catch (Exception)
				{
				}
				xmppProcess = null;
			}
		}

		public static string RandomString(int length)
		{
			// Draws each of the length characters independently from the 62 letters and digits. A
			// length of 0 gives an empty string.
			return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", length).Select(s => s[random.Next(s.Length)]).ToArray());
		}

        public static string UniqueString()
        {
            // A 16-byte GUID encodes to 24 Base64 characters ending in "==". The result can
            // contain '+' and '/', so it is not suited to file names without SanitiseFileName.
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        }

		public static string SanitiseFileName(string filename)
		{
            // Removes characters rather than replacing them, e.g. "a/b:c?.txt" becomes "abc.txt".
            // A null argument throws NullReferenceException.
            return filename
                .Replace("\"", "")
                .Replace("'", "")
                .Replace("\\", "")
                .Replace("/", "")
                .Replace("*", "")
                .Replace("?", "")
                .Replace(":", "")
                .Replace("|", "")
                .Replace("<", "")
                .Replace(">", "");
		}

		/// <summary>
		/// Returns null for null or empty input. Any address containing '@' is taken as a full Jid.
		/// A bare name is prefixed with MyContext and suffixed with "@" plus MyXmppServer, e.g.
		/// "bob" becomes MyContext + "bob@" + MyXmppServer.
		/// </summary>
		public static Jid CreateJid(string imAddress)
		{
			Jid jid = null;
			if (!string.IsNullOrEmpty(imAddress))
			{
				if(imAddress.IndexOf("@") != -1)
				{
                    // valid jid
                    jid = new Jid(imAddress);
				}
				else
				{
                    // only username -> build new jid
                    jid = new Jid(((App)Application.Current)?.ApplicationBase.AppData.MyContext + imAddress + "@" + ((App)Application.Current)?.ApplicationBase.AppData.MyXmppServer);
				}
			}

			return jid;
		}

		public static string GetFileIconImageString(string extension)
		{
			// The match is case-sensitive and includes the leading dot, so ".JPG" or "jpg" falls
			// to the default "file.png".
			switch (extension)
			{
				case ".bmp":
				case ".tiff":
				case ".tif":
				case ".jpg":
				case ".png":
					return "image.png";
				case ".pdf":
					return "pdf.png";
				case ".txt":
					return "txt.png";
				case ".docx":
				case ".doc":
					return "word.png";
				case ".xlsx":
				case ".xls":
					return "excel.png";
				case ".pptx":
				case ".ppt":
					return "powerpoint.png";
				case ".wav":
				case ".mp3":
					return "sound.png";
				default:
					return "file.png";
			}
		}

		public static bool IsMediaFile(string filename)
		{
			try
			{
				string extension = Path.GetExtension(filename);
				// The extension comparison is case-sensitive, so "song.MP3" is not a media file.
				if (extension == ".mpg" ||
					extension == ".mpeg" ||
					extension == ".mp3" ||
					extension == ".opus" ||
                    extension == ".wav"
                    )
				{
					return true;
				}
			}
			catch (Exception notSupported)
			{
				log.Error("", notSupported);
			}
			return false;
		}
		
		public static bool IsVoicemessageFile(string filename)
		{
			try
			{
				string identificator = "VM~";
				string fileName = Path.GetFileName(filename) ?? "";
				// The name must be longer than the "VM~" prefix, so "VM~" alone is false while
				// "VM~1.opus" is true. Only the file name is checked, not the directory part.
				if (fileName.Length > identificator.Length && fileName?.Substring(0, identificator.Length) == identificator)
				{
					return true;
				}
			}
			catch (Exception notSupported)
			{
				log.Error("", notSupported);
			}
			return false;
		}

		/// <summary>
		/// Depth-first, pre-order search that tests each child before its descendants. It returns
		/// the first T found or null, and never returns depObj itself.
		/// </summary>
		public static T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj == null)
			{
				return null;
			}
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
			{
				var child = VisualTreeHelper.GetChild(depObj, i);

				var result = (child as T) ?? GetChildOfType<T>(child);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Starts at the parent, so child itself is never returned even if it is a T. It climbs
		/// until GetParent yields null at the root.
		/// </summary>
		public static T FindParentOfType<T>(this DependencyObject child) where T : DependencyObject
		{
			DependencyObject parentObject = child;

			do
			{
				parentObject = VisualTreeHelper.GetParent(parentObject);
				T parent = parentObject as T;
				if (parent != null)
					return parent;
			} while (parentObject != null);

			return null;
		}

		public static bool ApplicationIsActivated()
		{
			var activatedHandle = GetForegroundWindow();
			if (activatedHandle == IntPtr.Zero)
			{
				return false;       // No window is currently activated
			}
			var procId = System.Diagnostics.Process.GetCurrentProcess().Id;
			int activeProcId;
			// Compares the owning process of the foreground window with this process, so any
			// window of this process counts as active.
			GetWindowThreadProcessId(activatedHandle, out activeProcId);
			return activeProcId == procId;
		}


		/// <summary>
		/// Splits the text chunks wich containing only plaintext
		/// </summary>
		/// <param name="pattern">Represents the regular expression pattern to match if an attribute from the given chunk text</param>
		/// <param name="patternType">Type of pattern to set on new created chunks</param>
		/// <param name="chunks">holds the parsed textchunks</param>
		public static void SplitText(string pattern, TextChunk.ChunkType patternType, ref List<TextChunk> chunks)
		{
			// Rewrites chunks in place. Each non-empty Text chunk is replaced by the chunks
			// TokenizeTextChunks produces for pattern, and chunks of other types are left as they
			// are.
			for (int chunkCount = 0; chunkCount < chunks.Count; chunkCount++)
			{
				TextChunk chunk = chunks[chunkCount];

				if (chunk.Type == TextChunk.ChunkType.Text &&
					!string.IsNullOrEmpty(chunk.Text))
				{
					var chunkList = RegularExpression.TokenizeTextChunks(chunk.Text, pattern, patternType);

					chunks.RemoveAt(chunkCount);

					foreach (TextChunk currentChunk in chunkList)
					{
						// The post-increment moves chunkCount past each inserted chunk, so the
						// newly inserted chunks are not tokenized again in this pass.
						chunks.Insert(chunkCount++, currentChunk);
					}
				}
			}
		}

		public static void SafeReleaseComObject(object o)
		{
			try
			{
				// Any failure, for example an object that is not a COM wrapper, is swallowed, so
				// this can be called unconditionally during cleanup.
				Marshal.ReleaseComObject(o);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Depth-first search. With an empty or null childName the first T found wins. With a name,
		/// a T whose Name differs is skipped together with its whole subtree, because the search
		/// only recurses into children that are not T.
		/// </summary>
		public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
		{
			T foundChild = null;

			if (parent == null)
			{
				return null;
			}

			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childrenCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				var childType = child as T;
				if (childType == null)
				{
					// recursively drill down the tree
					foundChild = FindChild<T>(child, childName);

					// If the child is found, break so we do not overwrite the found child. 
					if (foundChild != null) break;
				}
				else if (!string.IsNullOrEmpty(childName))
				{
					var frameworkChildName = child as FrameworkElement;
					// If the child's name is set for search
					if (frameworkChildName != null && frameworkChildName.Name == childName)
					{
						// if the child's name is of the request name
						foundChild = (T)child;
						break;
					}
				}
				else
				{
					// child element found
					foundChild = (T)child;
					break;
				}
			}

			return foundChild;
		}

        /// <summary>
        /// Captures only the primary screen, from its top-left corner. The size comes from
        /// SystemParameters, scaled from WPF device-independent units to pixels by the screen DPI.
        /// </summary>
        public static BitmapSource GetScreenImage()
        {
            BitmapSource result = null;

            int width, height;
            using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
            {
                // SystemParameters reports device-independent units at 96 per inch, e.g. 1280
                // units at 144 DPI gives 1280 * 144 / 96 = 1920 pixels.
                width = (int)Math.Round(SystemParameters.PrimaryScreenWidth * screen.DpiX / 96.0);
                height = (int)Math.Round(SystemParameters.PrimaryScreenHeight * screen.DpiY / 96.0);
            }

            using (var bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(0, 0, 0, 0, bitmap.Size);

                    IntPtr hBitmap = bitmap.GetHbitmap();
                    try
                    {
                        result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                hBitmap,
                                IntPtr.Zero,
                                Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        // GetHbitmap creates a GDI object that the garbage collector does not
                        // free. The finally block releases it even if the conversion throws.
                        DeleteObject(hBitmap);
                    }
                }
            }

            return result;
        }

        public static void SaveImageToFile(BitmapSource bmp, string format, string filepath)
        {
            if (bmp == null)
            {
                return;
            }

			try
			{
                using (var fileStream = new FileStream(filepath, FileMode.Create))
                {
                    BitmapEncoder encoder = null;
                    // Format keys are lowercase and have no dot, e.g. "png", not ".png".
                    switch (format)
                    {
                        case "bmp":
                            encoder = new BmpBitmapEncoder();
                            break;
                        case "png":
                            encoder = new PngBitmapEncoder();
                            break;
                        case "gif":
                            encoder = new System.Windows.Media.Imaging.GifBitmapEncoder();
                            break;
                        case "jpg":
                            encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                            break;
                        case "tif":
                            encoder = new TiffBitmapEncoder();
                            break;
                    }

                    if (encoder != null)
                    {
                        encoder.Frames.Add(BitmapFrame.Create(bmp));
                        encoder.Save(fileStream);
                    }
                    else
                    {
                        log.Error("Unable to save file. Unsupported format: " + format);
                    }
                }
            }
			catch (Exception ex)
			{
				log.Error("", ex);
			}
        }

        /// <summary>
        /// Removes all folders and files for the given path
        /// </summary>
        /// <param name="folderPath">Root path</param>
        public static void EmptyFolder(string folderPath)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(folderPath);
                // Deletes the contents but keeps folderPath itself. The first failure stops the
                // rest of the deletion and is only logged.
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }

		/// <summary>
		/// Traces: "john smith" becomes "JS" (first letter plus first letter of the last word).
		/// "alice" becomes "ALI". "ab" becomes "AB". "123" stays "123". "12345", "a@b", "+49..."
		/// and "john 42" all become "#".
		/// </summary>
		public static string CreateInitials(string value)
		{
            if (string.IsNullOrWhiteSpace(value))
            {
                return "";
            }

            value = value.Trim().ToUpper();

            if (value.IndexOf("@") != -1)
            {
                return "#";
            }

            if (value.Length > 0)
            {
                if (value.Substring(0, 1) == "+" || value.Substring(0, 1) == "*")
                {
                    return "#";
                }
            }

			if(value.IndexOf(' ') == -1)
			{
                // The pattern is unanchored, so it matches when any letter appears anywhere, e.g.
                // "1A" passes and is returned as "1A".
                if (Regex.IsMatch(value, @"[a-zA-Z].*", RegexOptions.ExplicitCapture))
                {
					if(value.Length < 3)
					{
						return value.Substring(0, value.Length);
					}
                    return value.Substring(0, 3);
                }
                else
                {
                    // A value with no space and no letter is kept only when it is at most 3
                    // characters long. Longer ones fall through to "#".
                    if (value.Length > 0 && value.Length <= 3)
                    {
                        return value;
                    }
                }
            }

			if (value.IndexOf(' ') != -1 && Regex.IsMatch(value, @"[a-zA-Z].*", RegexOptions.ExplicitCapture))
			{
				int index = value.LastIndexOf(' ')+1;
                string name = value.Substring(index, value.Length - index);

				if (Regex.IsMatch(name, @"[a-zA-Z].*", RegexOptions.ExplicitCapture))
                {
                    return value.Substring(0, 1) + name.Substring(0, 1);
                }
			}

			return "#";
		}

		/// <summary>
		/// Parsing the callerId string which must be delivered into Name and Number-Part
		/// </summary>
		/// <param name="callerId"></param>
		/// <returns></returns>
		public static Tuple<string, string> ParseVoicemailCallerId(string callerId)
		{
			string name = callerId;
			string number = callerId;

			// Matches a quoted name followed by an angle-bracketed number, e.g. "\"Office\" <100>"
			// gives ("Office", "100"). Without a match, both parts are the whole input.
			string pattern = "(\\\"(?<Name>.+)\\\" \\<(?<Number>.+)\\>)";
			Match match = Regex.Match(callerId, pattern, RegexOptions.ExplicitCapture);

			if (match.Success)
			{
				name = match.Groups["Name"].Value;
				number = match.Groups["Number"].Value;
			}

			return new Tuple<string, string>(name, number);
		}

		/// <summary>
		/// Copies a given fileinfo into the sent attachment path including filename bizarrenesses
		/// </summary>
		/// <param name="fileInfo">Fileinfo of the file who has to be saved</param>
		/// <returns>Fullname of the new path</returns>
		public static string SaveSentItem(FileInfo fileInfo)
		{
			int count = 0;
			// The target is always the sent-attachments folder, whatever folder the source file is
			// in.
			FileInfo newFileInfo = new FileInfo(Constants.SentAttachmentsPath + "\\" + fileInfo.Name);
			String fileName = newFileInfo.FullName;

			try
			{
				// The counter suffix is rebuilt from the original name each time, so "a.txt" is
				// tried as "a(1).txt", then "a(2).txt", never "a(1)(2).txt".
				while (File.Exists(fileName))
				{
					count++;
					string name = newFileInfo.Name.Substring(0, newFileInfo.Name.Length - newFileInfo.Extension.Length);
					fileName = newFileInfo.DirectoryName + "\\" + name + "(" + Convert.ToString(count) + ")" + newFileInfo.Extension;
				}

				File.Copy(fileInfo.FullName, fileName);
			}
			catch (Exception exception)
			{
				log.Error("", exception);
				// An empty string signals failure to callers, instead of an exception.
				return string.Empty;
			}

			return fileName;
		}

		/// <summary>
		/// n counts from 1, e.g. GetNthIndex("a.b.c", '.', 2) returns 3. Returns -1 when there are
		/// fewer than n matches or when n is 0 or less.
		/// </summary>
		public static int GetNthIndex(string s, char t, int n)
		{
			int count = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == t)
				{
					count++;
					if (count == n)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public static string CreateFingerprint(byte[] bytes)
		{
			// A 32-byte SHA-256 becomes 32 uppercase hex pairs joined by colons, 95 characters in
			// all.
			return BitConverter.ToString(CreateSHA256(bytes)).Replace("-", ":");
		}

		public static byte[] CreateSHA256(byte[] bytes)
		{
			using (SHA256 mySHA256 = SHA256.Create())
			{
				return mySHA256.ComputeHash(bytes);
			}
		}

		public static void SendAppMessage(Visual visual, uint message)
		{
			HwndSource hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
			// FromVisual yields null when the visual is not attached to a window. In that case
			// nothing is sent.
			if(hwndSource != null)
			{
				// The caller's message value travels as wParam, with lParam zero.
				SendMessage(hwndSource.Handle, 274u, (IntPtr)message, IntPtr.Zero);
			}
		}

		public static void BringToFront(Window window)
		{
			// Invoke runs synchronously on the UI thread, so this may be called from any thread.
			Application.Current.Dispatcher.Invoke(() =>
			{
				window.Show();
				window.Activate();
				if (window.WindowState == WindowState.Minimized)
				{
					window.WindowState = WindowState.Normal;
				}
				else
				{
					// Minimizing and then restoring a window that is not minimized forces it to be
					// redrawn and raised.
					window.WindowState = WindowState.Minimized;
					window.WindowState = WindowState.Normal;
				}
			});
		}

		public static bool IsNumeric(string value)
		{
			long retNum;
			// Accepts only whole numbers that fit in a long, so "12.5" and values beyond the range
			// of long return false.
			return long.TryParse(value, out retNum);
		}

		public static string WhitelabelProductname
		{
			get
			{
				return ((App)Application.Current)?.ApplicationBase.CONFIG.WhitelabelProductName + " Messenger";
			}
		}

		public static ChatDevice CreateChatDevice(DeviceInfo deviceInfo)
		{
			ChatDevice result = new ChatDevice();
			// IdentityKey must be valid Base64, otherwise Convert.FromBase64String throws
			// FormatException, which is not caught here.
			byte[] bytes = Convert.FromBase64String(deviceInfo.IdentityKey);
			result.Fingerprint = Utils.CreateFingerprint(bytes);
			result.Name = deviceInfo.DeviceName;
			result.Id = deviceInfo.DeviceId;
			// Times are converted to local time. A missing value shows "N/A".
			result.CreationTime = deviceInfo.CreationTime == null ? "N/A" : deviceInfo.CreationTime.Value.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
			result.LastEncrypted = deviceInfo.LastEncryptionTime == null ? "N/A" : deviceInfo.LastEncryptionTime.Value.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
			result.LastDecrypted = deviceInfo.LastDecryptionTime == null ? "N/A" : deviceInfo.LastDecryptionTime.Value.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
			return result;
		}
		public static async Task<string> ReadFileStringAsync(string path, Encoding encoding)
		{
			return await Task.Run(() =>
			{
				string result = string.Empty;
				try
				{
					using (var platformFile = new StreamReader(path, encoding))
					{
						result = platformFile.ReadToEnd();
					}
				}
				catch (Exception e)
				{
					// Any read failure is rethrown wrapped in a new exception, and it surfaces at
					// the awaiting caller.
					throw new Exception("Unable reading file content", e);
				}
				return result;
			});

		}
		/// <summary>
		/// Creates all necessary folders for handling attachments and sent attachments
		/// </summary>
		public static void CreateWorkingFoldersAndOtherTasks()
		{
			// create user specific roaming folder
			string userRoaming = Constants.AppDataRoamingPath + "\\" + ((App)Application.Current)?.ApplicationBase.AppData.MyUsername;
			if (!Directory.Exists(userRoaming))
			{
				Directory.CreateDirectory(userRoaming);
			}

			#region Create Attachment Pathes
			if (!Directory.Exists(Constants.AttachmentsPath))
			{
				Directory.CreateDirectory(Constants.AttachmentsPath);
			}

			if (!Directory.Exists(Constants.SentAttachmentsPath))
			{
				Directory.CreateDirectory(Constants.SentAttachmentsPath);
			}

			if (!Directory.Exists(Constants.VoicemessagesPath))
			{
				Directory.CreateDirectory(Constants.VoicemessagesPath);
			}
			// Runs after the folders exist.
			SettingsDatabaseManager.CheckDatabaseVersion();
			#endregion
		}

		public static string BuildErrorText(TextMessage message)
		{
			string text = message.Text;
			// A text of two or more characters starting with "-" is treated as an error code, e.g.
			// "-5" on an incoming message becomes the decrypt error text, a line break, the error
			// code label and ": -5".
			if (message.Text.Length > 1 && message.Text.Substring(0, 1) == "-")
			{
				if (message.Direction == CommonDefines.Direction.Incoming)
				{
					text = Language.GetString("Error_Decrypt_Message");
				}
				else
				{
					text = Language.GetString("Error_Sending_Message");
				}
				text += "\r\n";
				text += Language.GetString("Error_ErrorCode");
				text = text + ": " + message.Text;
			}
			return text;
		}
	}
}
