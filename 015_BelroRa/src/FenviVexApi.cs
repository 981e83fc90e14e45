namespace BelroRa
{
	using System = global::System;
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PhoneBookGlobalPhoneNumberType
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"UNKNOWN")]
		UNKNOWN = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"BUSINESS")]
		BUSINESS = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"BUSINESS_2")]
		BUSINESS_2 = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PRIVATE")]
		PRIVATE = 3,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PRIVATE_2")]
		PRIVATE_2 = 4,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER")]
		OTHER = 5,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER_2")]
		OTHER_2 = 6,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER_3")]
		OTHER_3 = 7,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER_4")]
		OTHER_4 = 8,
		
		[System.Runtime.Serialization.EnumMember(Value = @"FAX_PRIVATE")]
		FAX_PRIVATE = 9,
		
		[System.Runtime.Serialization.EnumMember(Value = @"FAX_BUSINESS")]
		FAX_BUSINESS = 10,
		
		[System.Runtime.Serialization.EnumMember(Value = @"FAX_OTHER")]
		FAX_OTHER = 11,
		
		[System.Runtime.Serialization.EnumMember(Value = @"ISDN")]
		ISDN = 12,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PAGER")]
		PAGER = 13,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MAIN")]
		MAIN = 14,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MOBILE")]
		MOBILE = 15,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MOBILE_2")]
		MOBILE_2 = 16,
		
		[System.Runtime.Serialization.EnumMember(Value = @"COMPANY")]
		COMPANY = 17,
		
		[System.Runtime.Serialization.EnumMember(Value = @"CAR")]
		CAR = 18,
		
		[System.Runtime.Serialization.EnumMember(Value = @"ASSISTANT")]
		ASSISTANT = 19,
		
		[System.Runtime.Serialization.EnumMember(Value = @"RADIO")]
		RADIO = 20,
		
		[System.Runtime.Serialization.EnumMember(Value = @"TELEX")]
		TELEX = 21,
		
		[System.Runtime.Serialization.EnumMember(Value = @"TEXTPHONE")]
		TEXTPHONE = 22,
		
		[System.Runtime.Serialization.EnumMember(Value = @"CALLBACK")]
		CALLBACK = 23,
		
		[System.Runtime.Serialization.EnumMember(Value = @"INTERN")]
		INTERN = 24,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PhoneBookPrivatePhoneNumberType
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"UNKNOWN")]
		UNKNOWN = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"BUSINESS")]
		BUSINESS = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"BUSINESS_2")]
		BUSINESS_2 = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PRIVATE")]
		PRIVATE = 3,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PRIVATE_2")]
		PRIVATE_2 = 4,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER")]
		OTHER = 5,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER_2")]
		OTHER_2 = 6,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER_3")]
		OTHER_3 = 7,
		
		[System.Runtime.Serialization.EnumMember(Value = @"OTHER_4")]
		OTHER_4 = 8,
		
		[System.Runtime.Serialization.EnumMember(Value = @"FAX_PRIVATE")]
		FAX_PRIVATE = 9,
		
		[System.Runtime.Serialization.EnumMember(Value = @"FAX_BUSINESS")]
		FAX_BUSINESS = 10,
		
		[System.Runtime.Serialization.EnumMember(Value = @"FAX_OTHER")]
		FAX_OTHER = 11,
		
		[System.Runtime.Serialization.EnumMember(Value = @"ISDN")]
		ISDN = 12,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PAGER")]
		PAGER = 13,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MAIN")]
		MAIN = 14,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MOBILE")]
		MOBILE = 15,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MOBILE_2")]
		MOBILE_2 = 16,
		
		[System.Runtime.Serialization.EnumMember(Value = @"COMPANY")]
		COMPANY = 17,
		
		[System.Runtime.Serialization.EnumMember(Value = @"CAR")]
		CAR = 18,
		
		[System.Runtime.Serialization.EnumMember(Value = @"ASSISTANT")]
		ASSISTANT = 19,
		
		[System.Runtime.Serialization.EnumMember(Value = @"RADIO")]
		RADIO = 20,
		
		[System.Runtime.Serialization.EnumMember(Value = @"TELEX")]
		TELEX = 21,
		
		[System.Runtime.Serialization.EnumMember(Value = @"TEXTPHONE")]
		TEXTPHONE = 22,
		
		[System.Runtime.Serialization.EnumMember(Value = @"CALLBACK")]
		CALLBACK = 23,
		
		[System.Runtime.Serialization.EnumMember(Value = @"INTERN")]
		INTERN = 24,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PhoneClassifier
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneA")]
		PhoneA = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneB")]
		PhoneB = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneC")]
		PhoneC = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneD")]
		PhoneD = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PhoneClassifier2
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneA")]
		PhoneA = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneB")]
		PhoneB = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneC")]
		PhoneC = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneD")]
		PhoneD = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum ProvisionAwayMessageResponseProvisionLevel
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"Global")]
		Global = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"Customer")]
		Customer = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"Section")]
		Section = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"Sip")]
		Sip = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum ProvisionSettingResponseProvisionLevel
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"Global")]
		Global = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"Customer")]
		Customer = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"Section")]
		Section = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"Sip")]
		Sip = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PushTokenRequestSipDevice
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneA")]
		PhoneA = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneB")]
		PhoneB = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneC")]
		PhoneC = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneD")]
		PhoneD = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PushTokenResponsePushType
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"Android")]
		Android = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSApp")]
		IOSApp = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSVoIP")]
		IOSVoIP = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSWatch")]
		IOSWatch = 3,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSFileProvider")]
		IOSFileProvider = 4,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSComplication")]
		IOSComplication = 5,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PushTokenResponseSipDevice
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneA")]
		PhoneA = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneB")]
		PhoneB = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneC")]
		PhoneC = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneD")]
		PhoneD = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PushType
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"Android")]
		Android = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSApp")]
		IOSApp = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSVoIP")]
		IOSVoIP = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSWatch")]
		IOSWatch = 3,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSFileProvider")]
		IOSFileProvider = 4,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSComplication")]
		IOSComplication = 5,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum PushType2
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"Android")]
		Android = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSApp")]
		IOSApp = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSVoIP")]
		IOSVoIP = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSWatch")]
		IOSWatch = 3,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSFileProvider")]
		IOSFileProvider = 4,
		
		[System.Runtime.Serialization.EnumMember(Value = @"iOSComplication")]
		IOSComplication = 5,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum QuickDiallingResponseOrigin
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"TelephoneSip")]
		TelephoneSip = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"TelephoneSection")]
		TelephoneSection = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"TelephoneCustomer")]
		TelephoneCustomer = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MobileSip")]
		MobileSip = 3,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MobileSection")]
		MobileSection = 4,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MobileCustomer")]
		MobileCustomer = 5,
		
		[System.Runtime.Serialization.EnumMember(Value = @"MobileGlobal")]
		MobileGlobal = 6,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum SipDevice
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneA")]
		PhoneA = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneB")]
		PhoneB = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneC")]
		PhoneC = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneD")]
		PhoneD = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum SipDevice2
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneA")]
		PhoneA = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneB")]
		PhoneB = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneC")]
		PhoneC = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneD")]
		PhoneD = 3,
	}
	
	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.23.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum SipMobileProvisioningResponseDevice
	{
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneA")]
		PhoneA = 0,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneB")]
		PhoneB = 1,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneC")]
		PhoneC = 2,
		
		[System.Runtime.Serialization.EnumMember(Value = @"PhoneD")]
		PhoneD = 3,
	}
}
