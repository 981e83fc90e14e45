/*
 * Holds one phone number with its type and a default flag.
 */
namespace PluginBase {
	public class PhoneNumber {
		public bool IsDefault { get; set; }
		public PhoneNumberType Type { get; set; }
		public string Number { get; set; }
		public string UnknownTypeString { get; set; }
	}
}
