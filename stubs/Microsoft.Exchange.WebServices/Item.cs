// Stands in for the EWS managed API's items and contacts (Microsoft.Exchange.WebServices.Data).
// Called members only.
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ImAddressKey { ImAddress1, ImAddress2, ImAddress3 }

    public enum EmailAddressKey { EmailAddress1, EmailAddress2, EmailAddress3 }

    public enum PhysicalAddressKey { Business, Home, Other }

    public enum PhoneNumberKey
    {
        AssistantPhone, BusinessPhone, BusinessPhone2, Callback, CarPhone, CompanyMainPhone, HomePhone,
        HomePhone2, Isdn, MobilePhone, OtherTelephone, PrimaryPhone, RadioPhone
    }

    public class Item
    {
        public string Subject { get; set; }

        /// <summary>
        /// MAPI properties by tag.
        /// </summary>
        public readonly Dictionary<int, object> ExtendedProperties = new Dictionary<int, object>();

        public bool TryGetProperty(PropertyDefinitionBase propertyDefinition, out object value)
        {
            value = propertyDefinition.ValueOf(this);
            return value != null;
        }
    }

    /// <summary>
    /// Unlike the EWS dictionary classes, which are not Dictionary subclasses, these open every
    /// Dictionary member.
    /// </summary>
    public class DictionaryProperty<TKey, TEntry> : Dictionary<TKey, TEntry>
    {
        public bool Contains(TKey key)
        {
            return ContainsKey(key);
        }
    }

    public class PhysicalAddressEntry
    {
        public string City { get; set; }
    }

    public class Contact : Item
    {
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string CompanyName { get; set; }
        public string FileAs { get; set; }
        public DictionaryProperty<PhoneNumberKey, string> PhoneNumbers { get; } = new DictionaryProperty<PhoneNumberKey, string>();
        public DictionaryProperty<EmailAddressKey, EmailAddress> EmailAddresses { get; } = new DictionaryProperty<EmailAddressKey, EmailAddress>();
        public DictionaryProperty<ImAddressKey, string> ImAddresses { get; } = new DictionaryProperty<ImAddressKey, string>();
        public DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry> PhysicalAddresses { get; } = new DictionaryProperty<PhysicalAddressKey, PhysicalAddressEntry>();
    }
}
