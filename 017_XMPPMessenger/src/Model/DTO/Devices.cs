using System;
using System.Collections.Generic;

namespace XMPPMessenger.Model.DTO
{
    /// <summary>
    /// One encryption device as the service reports it.
    /// </summary>
    public class DeviceInfo
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Base64 of the device's public identity key.
        /// </summary>
        public string IdentityKey { get; set; }
        public DateTime? CreationTime { get; set; }
        public DateTime? LastEncryptionTime { get; set; }
        public DateTime? LastDecryptionTime { get; set; }
    }

    public class DeviceInfos
    {
        public DeviceInfo Local { get; set; }
        public List<DeviceInfo> Others { get; set; } = new List<DeviceInfo>();
    }

    /// <summary>
    /// A device as shown in the lists, with times already formatted.
    /// </summary>
    public class ChatDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Fingerprint { get; set; }
        public string CreationTime { get; set; }
        public string LastEncrypted { get; set; }
        public string LastDecrypted { get; set; }
    }
}
