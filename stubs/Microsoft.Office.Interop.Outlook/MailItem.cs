// Stands in for Outlook's mail item (Microsoft.Office.Interop.Outlook): sender and recipients as
// the host sets them (an unsent mail, with neither set, has no Sender); a recipient's
// PropertyAccessor answers the SMTP address property with the recipient's address.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public class MailItem
    {
        public string Subject { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public AddressEntry Sender => SenderName == null && SenderEmailAddress == null ? null : new AddressEntry { Name = SenderName, Address = SenderEmailAddress };
        public Recipients Recipients { get; } = new Recipients();
    }

    public class AddressEntry
    {
        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> recipients = new List<Recipient>();

        public int Count => recipients.Count;

        public Recipient Add(string Name)
        {
            var recipient = new Recipient { Name = Name };
            recipients.Add(recipient);
            return recipient;
        }

        public IEnumerator GetEnumerator() => recipients.GetEnumerator();
    }

    public class Recipient
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public PropertyAccessor PropertyAccessor => new PropertyAccessor(this);
    }

    public class PropertyAccessor
    {
        private readonly Recipient recipient;

        internal PropertyAccessor(Recipient recipient)
        {
            this.recipient = recipient;
        }

        /// <summary>
        /// PR_SMTP_ADDRESS (".../proptag/0x39FE001E") is the recipient's address; other properties
        /// are not held.
        /// </summary>
        public object GetProperty(string SchemaName)
        {
            if (SchemaName.EndsWith("0x39FE001E", StringComparison.OrdinalIgnoreCase))
            {
                return recipient.Address;
            }
            throw new ArgumentException("Property not held: " + SchemaName);
        }
    }
}
