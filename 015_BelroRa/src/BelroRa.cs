using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when a DTO is inherited from another DTO.
#pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword." when a DTO is inherited from another DTO.
#pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'true' since a value of type 'Int32' is never equal to 'null' of type 'Int32?' / 'bool' is never equal to 'null' of type 'bool?'" which happens for "[Required] int foo { get; set; }"
#pragma warning disable 1573 // Disable "CS1573: Parameter '...' has no matching param tag in the XML comment" (bug: https://roslyn.codeplex.com/workitem/445)
#pragma warning disable 1591 // Disable "CS1591: Missing XML comment for publicly visible type or member"

namespace BelroRa
{
    using System = global::System;

    /// <summary>Representation of a Secure Messaging pre-key. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SecureMessagingDevicePreKeyModel
    {
        /// <summary>Gets or sets the unique identifier of the Secure Messaging pre-key. </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? Id { get; set; }
    
        /// <summary>Gets or sets the Secure Messaging pre-key. </summary>
        [JsonProperty("key", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SecureMessagingDevicePreKeyModel FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureMessagingDevicePreKeyModel>(data);
        }
    }
        
    /// <summary>Response containing the Secure Messaging device. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SecureMessagingDeviceResponse
    {
        /// <summary>Gets or sets the authorization of the device. </summary>
        [JsonProperty("authorization", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Authorization { get; set; }
    
        /// <summary>Date when the device was created. </summary>
        [JsonProperty("created", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Created { get; set; }
    
        /// <summary>Gets or sets the device identifier. </summary>
        [JsonProperty("deviceId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceId { get; set; }
    
        /// <summary>Gets or sets the device name. </summary>
        [JsonProperty("deviceName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceName { get; set; }
    
        /// <summary>Gets or sets the hardware identifier of the device. </summary>
        [JsonProperty("hardwareIdentifier", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string HardwareIdentifier { get; set; }
    
        /// <summary>Gets or sets the sign-key of the device. </summary>
        [JsonProperty("signKey", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string SignKey { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SecureMessagingDeviceResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureMessagingDeviceResponse>(data);
        }
    }
        
    /// <summary>Representation of the Secure Messaging device's signed key. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SecureMessagingDeviceSignedKeyModel
    {
        /// <summary>Gets or sets the unique identifier of the Secure Messaging device's signed key. </summary>
        [JsonProperty("id", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? Id { get; set; }
    
        /// <summary>Gets or sets the Secure Messaging device's signed key. </summary>
        [JsonProperty("key", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; set; }
    
        /// <summary>Gets or sets the signature of the Secure Messaging device's signed key. </summary>
        [JsonProperty("signature", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Signature { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SecureMessagingDeviceSignedKeyModel FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureMessagingDeviceSignedKeyModel>(data);
        }
    }
        
    /// <summary>Request payload containing the Secure Messaging device's data. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SecureMessagingDeviceUpdatePutRequest
    {
        /// <summary>Gets or sets the authorization of the device. </summary>
        [JsonProperty("authorization", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Authorization { get; set; }
    
        /// <summary>Gets or sets the device name. </summary>
        [JsonProperty("deviceName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string DeviceName { get; set; }
    
        /// <summary>Gets or sets the sign-key of the device. </summary>
        [JsonProperty("signKey", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string SignKey { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SecureMessagingDeviceUpdatePutRequest FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureMessagingDeviceUpdatePutRequest>(data);
        }
    }
        
    /// <summary>Response containing the Secure Messaging devices list. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SecureMessagingDevicesResponse
    {
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SecureMessagingDevicesResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureMessagingDevicesResponse>(data);
        }
    
        /// <summary>Gets the available Secure Messaging devices. </summary>
        [JsonProperty("devices", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<SecureMessagingDeviceResponse> Devices { get; set; } = new System.Collections.ObjectModel.Collection<SecureMessagingDeviceResponse>();
    }
        
    /// <summary>Response containing the Secure Messaging key bundle. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SecureMessagingKeyBundleResponse
    {
        /// <summary>Gets or sets the Secure Messaging identity. </summary>
        [JsonProperty("identity", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Identity { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SecureMessagingKeyBundleResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureMessagingKeyBundleResponse>(data);
        }
    
        /// <summary>Gets a pre-key. </summary>
        [JsonProperty("preKey", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public SecureMessagingDevicePreKeyModel PreKey { get; set; } = new SecureMessagingDevicePreKeyModel();
    
        /// <summary>Gets a signed key. </summary>
        [JsonProperty("signed", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public SecureMessagingDeviceSignedKeyModel Signed { get; set; } = new SecureMessagingDeviceSignedKeyModel();
    }
        
    /// <summary>Response containing the number of pre-keys on the server. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SecureMessagingNumberOfPreKeysResponse
    {
        /// <summary>Gets or sets the number of pre-keys available on the server. </summary>
        [JsonProperty("available", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? Available { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SecureMessagingNumberOfPreKeysResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SecureMessagingNumberOfPreKeysResponse>(data);
        }
    }
        
    /// <summary>Response containing the SIP Account. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SipAccountResponse
    {
        /// <summary>Gets or sets authorize status  of account for client registration. </summary>
        [JsonProperty("extensionInUse", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public bool? ExtensionInUse { get; set; }
    
        /// <summary>Gets or sets the readable name of the SIP Account. </summary>
        [JsonProperty("readableName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string ReadableName { get; set; }
    
        /// <summary>Gets or sets the user agent address of the SIP Account. </summary>
        [JsonProperty("userAgent", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UserAgent { get; set; }
    
        /// <summary>Gets or sets the user name of the SIP Account. </summary>
        [JsonProperty("userName", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string UserName { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SipAccountResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SipAccountResponse>(data);
        }
    }
        
    /// <summary>SIP Voice Codec - response. </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SipCodecResponse
    {
        /// <summary>Gets or sets the name of the selected codec.</summary>
        [JsonProperty("codecName", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(2147483647, MinimumLength = 1)]
        public string CodecName { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SipCodecResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SipCodecResponse>(data);
        }
    }
        
    /// <summary>Provisioning request for a certain devicetype.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SipMobileProvisioningRequest
    {
        /// <summary>Gets or sets the readablename of the account this device is related to.</summary>
        [JsonProperty("readableName", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string ReadableName { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SipMobileProvisioningRequest FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SipMobileProvisioningRequest>(data);
        }
    }
        
    /// <summary>Returns the needed SIP profile data for registration of the device.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class SipMobileProvisioningResponse
    {
        /// <summary>Gets or sets the devicetype in this the configuration is returned for.</summary>
        [JsonProperty("device", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        [JsonConverter(typeof(StringEnumConverter))]
        public SipMobileProvisioningResponseDevice Device { get; set; }
    
        /// <summary>Gets or sets the sip password.</summary>
        [JsonProperty("password", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string Password { get; set; }
    
        /// <summary>Gets or sets the readablename of the account this device is related to.</summary>
        [JsonProperty("readableName", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string ReadableName { get; set; }
    
        /// <summary>Gets or sets the sip tls port.</summary>
        [JsonProperty("sipTlsPort", Required = Required.Always)]
        public int SipTlsPort { get; set; }
    
        /// <summary>Gets or sets the sip url - including port and protocol parameters.</summary>
        [JsonProperty("sipUrl", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string SipUrl { get; set; }
    
        /// <summary>Gets or sets a value indicating whether srtp is supported.</summary>
        [JsonProperty("srtpSupported", Required = Required.Always)]
        public bool SrtpSupported { get; set; }
    
        /// <summary>Gets or sets a value indicating whether tls is supported.</summary>
        [JsonProperty("tlsSupported", Required = Required.Always)]
        public bool TlsSupported { get; set; }
    
        /// <summary>Gets or sets the sip user name.</summary>
        [JsonProperty("userName", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string UserName { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static SipMobileProvisioningResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SipMobileProvisioningResponse>(data);
        }
    }
        
    /// <summary>Version of the installed server.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class VersionResponse
    {
        /// <summary>Gets or sets the api version.</summary>
        [JsonProperty("apiVersion", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Range(1, 10000)]
        public int ApiVersion { get; set; }
    
        /// <summary>Gets or sets the build informations.</summary>
        [JsonProperty("buildInfos", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(2147483647, MinimumLength = 1)]
        public string BuildInfos { get; set; }
    
        /// <summary>Gets or sets the server version.</summary>
        [JsonProperty("serverVersion", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(2147483647, MinimumLength = 1)]
        public string ServerVersion { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static VersionResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<VersionResponse>(data);
        }
    }
        
    /// <summary>Represents the availability of the configured voice mails.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class VoiceMailConfigurationAvailabilityResponse
    {
        /// <summary>Gets or sets a value indicating whether at least one personal server mail box is configured.</summary>
        [JsonProperty("configurationAvailable", Required = Required.Always)]
        public bool ConfigurationAvailable { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static VoiceMailConfigurationAvailabilityResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<VoiceMailConfigurationAvailabilityResponse>(data);
        }
    }
        
    /// <summary>Represents an available VoiceMessage.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class VoiceMessageResponse
    {
        /// <summary>Gets or sets the caller unique identifier.</summary>
        [JsonProperty("callerId", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string CallerId { get; set; }
    
        /// <summary>Gets or sets the callers name.</summary>
        [JsonProperty("callerName", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string CallerName { get; set; }
    
        /// <summary>Gets or sets the callers phonenumber.</summary>
        [JsonProperty("callerNumber", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string CallerNumber { get; set; }
    
        /// <summary>Gets or sets the voice mail duration in [ms].</summary>
        [JsonProperty("duration", Required = Required.Always)]
        public int Duration { get; set; }
    
        /// <summary>Gets or sets the estimated email associated with the voice mail owner.</summary>
        [JsonProperty("estimatedEmail", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string EstimatedEmail { get; set; }
    
        /// <summary>Gets or sets the estimated full phone number of the caller.</summary>
        [JsonProperty("estimatedFullNumber", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string EstimatedFullNumber { get; set; }
    
        /// <summary>Gets or sets the Voice Message identifier.</summary>
        [JsonProperty("id", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Range(1D, 2147483647D)]
        public long Id { get; set; }
    
        /// <summary>Gets or sets the number of the voice message.</summary>
        [JsonProperty("messageNumber", Required = Required.Always)]
        public long MessageNumber { get; set; }
    
        /// <summary>Gets or sets a value indicating whether a new message is available.</summary>
        [JsonProperty("newMessage", Required = Required.Always)]
        public bool NewMessage { get; set; }
    
        /// <summary>Gets or sets the timestamp fot the voice message (&amp;quot;2017-05-16T10:18:05.804634+02:00&amp;quot;).</summary>
        [JsonProperty("originTime", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string OriginTime { get; set; }
    
        /// <summary>Gets or sets the origin queue identifier.</summary>
        [JsonProperty("queueId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int? QueueId { get; set; }
    
        /// <summary>Gets or sets the queue of the voice mail message.</summary>
        [JsonProperty("queueName", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string QueueName { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static VoiceMessageResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<VoiceMessageResponse>(data);
        }
    }
        
    /// <summary>Request for update a voice message.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class VoiceMessageUpdateRequest
    {
        /// <summary>Gets or sets the voice message identifier to modify.</summary>
        [JsonProperty("id", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Range(1D, 2147483647D)]
        public long Id { get; set; }
    
        /// <summary>Gets or sets a new message status. Only true is allowed to mark a voicemessage as read.</summary>
        [JsonProperty("read", Required = Required.Always)]
        public bool Read { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static VoiceMessageUpdateRequest FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<VoiceMessageUpdateRequest>(data);
        }
    }
        
    /// <summary>Content of the CTI call.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class VoipCtiCallRequest
    {
        /// <summary>Gets or sets the own VOIP number. This will be the second call leg. Included ExtensionOnMobileNumber. Empty = Extension used if user has a primary.</summary>
        [JsonProperty("ownNumber", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=true)]
        public string OwnNumber { get; set; }
    
        /// <summary>Gets or sets the destination number. This will be the second call leg. Normal dialable phone number.</summary>
        [JsonProperty("targetNumber", Required = Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(2147483647, MinimumLength = 1)]
        public string TargetNumber { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static VoipCtiCallRequest FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<VoipCtiCallRequest>(data);
        }
    }
        
    /// <summary>Response to a requested CTI call.</summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public class VoipCtiCallResponse
    {
        /// <summary>Gets or sets a value indicating whether the call was successfully forwarded to the VoIP core(!) not dialed out.</summary>
        [JsonProperty("success", Required = Required.Always)]
        public bool Success { get; set; }
    
        /// <returns>A JSON representation of the current object.</returns>
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    
        /// <param name="data">A JSON String that represents the input data stream.</param>
        /// <returns>The object deserialized from the input data.</returns>
        public static VoipCtiCallResponse FromJson(string data) 
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<VoipCtiCallResponse>(data);
        }
    }
        
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum Anonymous
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Outgoing")]
        Outgoing = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Incoming_Missed")]
        Incoming_Missed = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Incoming_Received")]
        Incoming_Received = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Outgoing_Forbidden")]
        Outgoing_Forbidden = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Private_Call")]
        Private_Call = 4,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Enum_Call")]
        Enum_Call = 5,
    
    }
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum CallHistoryResponseStatus
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Outgoing")]
        Outgoing = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Incoming_Missed")]
        Incoming_Missed = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Incoming_Received")]
        Incoming_Received = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Outgoing_Forbidden")]
        Outgoing_Forbidden = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Unknown")]
        Unknown = 4,
    
    }
}

#pragma warning restore  1591
#pragma warning restore  1573
#pragma warning restore  472
#pragma warning restore  114
#pragma warning restore  108
