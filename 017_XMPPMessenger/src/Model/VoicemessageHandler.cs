using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model {
    public class VoicemessageHandler : IVoicemessageHandler {
        #region log4net
        /// <summary>log4net logger</summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Fields
        private HashSet<long> runningDownloads = new HashSet<long>();
        private static object runningDownloadsListLock = new object();
        #endregion

        #region Constructor
        public VoicemessageHandler() {
        }
        #endregion

        public void StartDownloadVoicemessage(long voicemessageId) {
            Task.Run(async () => {
                lock (runningDownloadsListLock) {
                    runningDownloads.Add(voicemessageId);
                }
                try {
                    string filePath = Constants.VoicemessagesPath + "\\" + voicemessageId.ToString() + ".wav";

                    if (!File.Exists(filePath)) {
                        var result = await ((App)System.Windows.Application.Current)?.Container.GetInstance<IWebservice>().GetVoicemessageDataAsync(voicemessageId, ((App)System.Windows.Application.Current).ApplicationBase.ApplicationShutdowncancellationToken, false);
                        if (result != null) {
                            File.WriteAllBytes(filePath, result);
                        }
                    }
                } catch (Exception e) {
                    log.Error("Error downloading voicemessage ID: " + voicemessageId.ToString(), e);
                }

                lock (runningDownloadsListLock) {
                    runningDownloads.Remove(voicemessageId);
                }
            });
        }
    }
}
