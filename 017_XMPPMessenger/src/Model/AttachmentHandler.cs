using log4net;
using System;
using System.Reflection;

namespace XMPPMessenger.Model {
    public class AttachmentHandler {
        #region log4net
        /// <summary>log4net logger</summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        private static object attachmentLock = new object();

        public static void SaveAttachment(string messageId, string filename, string localFilePath, string attachmentDescriptor) {
            lock (attachmentLock) {
                try {
                    XMPPMessenger.SQLite.Store.SaveAttachment(messageId, filename, localFilePath, attachmentDescriptor);
                } catch (Exception e) {
                    log.Error("", e);
                }
            }
        }
        
        public static string GetAttachmentDescriptor(string messageId) {
            lock (attachmentLock) {
                try {
                    return XMPPMessenger.SQLite.Store.GetAttachmentDescriptor(messageId);
                } catch (Exception e) {
                    log.Error("", e);
                }

                return string.Empty;
            }
        }  
    }
}
