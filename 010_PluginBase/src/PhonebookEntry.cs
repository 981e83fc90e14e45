/*
 * A plain contact record: string fields plus a list of phone numbers. It holds no logic, and every
 * property, Numbers included, stays null until a caller sets it.
 */
using System.Collections.Generic;

namespace PluginBase {
	public class PhonebookEntry {
		public string Id { get; set; }
		public string Firstname { get; set; }
		public string Lastname { get; set; }
		public string Company { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string City { get; set; }
		public string PostalCode { get; set; }
		public string Email { get; set; }
		public string ImAddress { get; set; }
		public string DisplayAs { get; set; }
		public string Notes { get; set; }
		public List<PhoneNumber> Numbers { get; set; }
	}
}
