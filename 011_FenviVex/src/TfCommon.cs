/*
 * Helpers for an Outlook add-in. They collect phone numbers for one contact or for the sender and
 * recipients of a mail, map number-type tags to localized labels, and turn icons into COM
 * IPictureDisp objects. Numbers for one contact come back as a fixed-order list of tags plus a map
 * from tag to number. Numbers for a mail are grouped per person name, and each person is searched
 * across the contact folders returned by TfUtils. OutlookVersion must be set before any mail
 * lookup, because it decides how sender and recipient addresses are read.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TeamSIP.Properties;
using System.Text;
using System.Diagnostics;

namespace FenviVex {
    public class TfCommon
    {
        public bool m_MailItemSelected = false;
        /// <summary>
        /// Decides which Outlook object members FillContactNumbersForMailContact uses: sender
        /// fields on v2007 and the SMTP property only from v2010 up.
        /// </summary>
        public OlVersion OutlookVersion;

        /// <summary>
        /// Fills the two collections for one contact. ContactNumbersIndex holds the tags in the
        /// fixed order checked below, and ContactNumbers maps each tag to its number. The tags are
        /// the keys that GetStringForNumberType turns into labels.
        /// </summary>
        public void FillContactNumbersForContact(ContactItem contact, ref List<string> ContactNumbersIndex, ref Dictionary<string, string> ContactNumbers)
        {
            // Both collections are cleared first, so a null contact leaves them empty. Because
            // each tag appears only once per call, Add never hits a duplicate key.
            ContactNumbersIndex.Clear();
            ContactNumbers.Clear();
            if (contact != null)
            {
                // Only null fields are skipped. A field holding an empty string is still listed.
                if (contact.BusinessTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Business");
                    ContactNumbers.Add("Business", contact.BusinessTelephoneNumber);
                }
                if (contact.MobileTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Mobile");
                    ContactNumbers.Add("Mobile", contact.MobileTelephoneNumber);
                }
                if (contact.Business2TelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Business2");
                    ContactNumbers.Add("Business2", contact.Business2TelephoneNumber);
                }
                if (contact.AssistantTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Assistent");
                    ContactNumbers.Add("Assistent", contact.AssistantTelephoneNumber);
                }
                if (contact.CarTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Car");
                    ContactNumbers.Add("Car", contact.CarTelephoneNumber);
                }
                if (contact.CompanyMainTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Company");
                    ContactNumbers.Add("Company", contact.CompanyMainTelephoneNumber);
                }
                if (contact.HomeTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Private");
                    ContactNumbers.Add("Private", contact.HomeTelephoneNumber);
                }
                if (contact.Home2TelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Private2");
                    ContactNumbers.Add("Private2", contact.Home2TelephoneNumber);
                }
                if (contact.ISDNNumber != null)
                {
                    ContactNumbersIndex.Add("ISDN");
                    ContactNumbers.Add("ISDN", contact.ISDNNumber);
                }
                if (contact.OtherTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Other");
                    ContactNumbers.Add("Other", contact.OtherTelephoneNumber);
                }
                if (contact.CallbackTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Callback");
                    ContactNumbers.Add("Callback", contact.CallbackTelephoneNumber);
                }
                if (contact.PrimaryTelephoneNumber != null)
                {
                    ContactNumbersIndex.Add("Primary");
                    ContactNumbers.Add("Primary", contact.PrimaryTelephoneNumber);
                }
            }
        }

        /// <summary>
        /// Maps a tag produced by FillContactNumbersForContact to its localized label resource.
        /// </summary>
        public string GetStringForNumberType(string numberType)
        {
            switch (numberType)
            {
                case "Business": return Resources.IDS_NUMBERTYPE_BUSINESS;
                case "Business2": return Resources.IDS_NUMBERTYPE_BUSINESS2;
                case "Mobile": return Resources.IDS_NUMBERTYPE_MOBILE;
                case "Assistent": return Resources.IDS_NUMBERTYPE_ASSISTENT;
                case "Car": return Resources.IDS_NUMBERTYPE_CAR;
                case "Company": return Resources.IDS_NUMBERTYPE_COMPANY;
                case "Private": return Resources.IDS_NUMBERTYPE_PRIVATE;
                case "Private2": return Resources.IDS_NUMBERTYPE_PRIVATE2;
                case "ISDN": return Resources.IDS_NUMBERTYPE_ISDN;
                case "Other": return Resources.IDS_NUMBERTYPE_OTHER;
                case "Callback": return Resources.IDS_NUMBERTYPE_CALLBACK;
                case "Primary": return Resources.IDS_NUMBERTYPE_PRIMARY;
                // Any tag not listed, including null, gives an empty label.
                default: return "";
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted Items.Find filter. For
        /// example, O'Brien becomes O''Brien. Null passes through as null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Searches every contact folder and merges the numbers, keyed by number with a "Type:
        /// number" label as value; a number found twice (in two fields or folders) keeps the first.
        /// </summary>
        private Dictionary<string, string> GetTelephoneNumbers4EmailContact(string name, string email)
        {
            System.Diagnostics.Trace.WriteLine(System.Reflection.MethodBase.GetCurrentMethod().Name);

            Dictionary<string, string> ContactNumbers = new Dictionary<string, string>();

            Dictionary<MAPIFolder, TfContactFolderInfo> contactFolders = TfUtils.GetContactFolders(false);
            foreach (KeyValuePair<MAPIFolder, TfContactFolderInfo> folder in contactFolders)
            {
                ContactItem item = null;
                // Tries a name match only for a non-empty name without '@'. FullName is tried
                // first, then FileAs. Find returns at most one item, so only the first match per
                // folder counts.
                if (!string.IsNullOrEmpty(name) && (name.IndexOf("@") == -1))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("[FullName]='");
                    sb.Append(EscapeFilterValue(name));
                    sb.Append("'");
                    item = folder.Key.Items.Find(sb.ToString()) as ContactItem;
                    if (item == null)
                    {
                        sb = new StringBuilder();
                        sb.Append("[FileAs]='");
                        sb.Append(EscapeFilterValue(name));
                        sb.Append("'");
                        item = folder.Key.Items.Find(sb.ToString()) as ContactItem;
                    }
                }
                if ((item == null) && (!string.IsNullOrEmpty(email) || (name.IndexOf("@") != -1)))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("[Email1Address]='");
                    sb.Append(EscapeFilterValue(!string.IsNullOrEmpty(email) ? email : name));
                    sb.Append("' OR [Email2Address]='");
                    sb.Append(EscapeFilterValue(!string.IsNullOrEmpty(email) ? email : name));
                    sb.Append("' OR [Email3Address]='");
                    sb.Append(EscapeFilterValue(!string.IsNullOrEmpty(email) ? email : name));
                    sb.Append("'");
                    item = folder.Key.Items.Find(sb.ToString()) as ContactItem;
                }
                if (item != null)
                {
                    foreach (KeyValuePair<string, string> telephone in TfUtils.GetContactTelephoneNumbers(item))
                    {
                        string key = telephone.Key + ": " + telephone.Value;
                        if (!ContactNumbers.ContainsKey(telephone.Value))
                        {
                            ContactNumbers.Add(telephone.Value, key);
                        }
                    }
                    // Each folder's match is released before the next folder is searched.
                    TfUtils.SafeReleaseComObject(item);
                    item = null;
                }
            }
            return ContactNumbers;
        }

        /// <summary>
        /// Lists the mail's sender and then each recipient not already listed. Each person becomes
        /// one entry in tempEmailContactIndex and one entry, keyed by name, in
        /// tempEmailContactNumbers, holding the numbers found in the contact folders. Both
        /// collections are cleared first, so a null mail leaves them empty.
        /// </summary>
        public void FillContactNumbersForMailContact(MailItem mail, ref List<string> tempEmailContactIndex, ref Dictionary<string, Dictionary<string, string>> tempEmailContactNumbers)
        {
            tempEmailContactIndex.Clear();
            tempEmailContactNumbers.Clear();
            if (mail != null)
            {
                List<TfContact> mailContacts = new List<TfContact>();
                // On v2007 the sender comes from SenderName and SenderEmailAddress. Otherwise it
                // comes from mail.Sender, and no sender entry is added when Sender is null.
                if (this.OutlookVersion == OlVersion.v2007)
                {
                    mailContacts.Add(new TfContact(mail.SenderName, mail.SenderEmailAddress));
                }
                else if (mail.Sender != null)
                {
                    mailContacts.Add(new TfContact(mail.Sender.Name, mail.Sender.Address));
                }
                Recipients recipients = mail.Recipients;
                const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

                foreach (Recipient recipient in recipients)
                {
                    string recipientEmailAddress = string.Empty;
                    // Before v2010 the address stays empty, so recipients are matched by name
                    // only.
                    if (this.OutlookVersion >= OlVersion.v2010)
                        recipientEmailAddress = recipient.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS).ToString();
                    bool found = false;
                    foreach (TfContact contact in mailContacts)
                    {
                        // Skips recipients that match an existing entry by name or address, so the
                        // sender is not listed twice when also a recipient.
                        // An empty address (always so before Outlook 2010) matches nothing.
                        if ((contact.name == recipient.Name) || (contact.email == recipient.Name) || (recipientEmailAddress != string.Empty && ((contact.name == recipientEmailAddress) || (contact.email == recipientEmailAddress))))
                        {
                            found = true;
                            break;
                        }
                    }
                    // Any recipient whose name equals a listed name is skipped above, so the names
                    // used as keys in the final loop are distinct.
                    if (!found)
                    {
                        TfContact item = new TfContact(recipient.Name, recipientEmailAddress);
                        mailContacts.Add(item);
                    }
                }
                foreach (TfContact contact in mailContacts)
                {
                    // Runs one contact-folder search per person, so a mail with many recipients
                    // means many Items.Find calls.
                    Dictionary<string, string> ContactNumbers = this.GetTelephoneNumbers4EmailContact(contact.name, contact.email);
                    tempEmailContactIndex.Add(contact.name);
                    tempEmailContactNumbers.Add(contact.name, ContactNumbers);
                }
            }
        }

        /// <summary>
        /// Scales the icon to size by size pixels through an ImageList at 24-bit depth and converts
        /// the result to an IPictureDisp. On any error it shows the message in a dialog and returns
        /// null.
        /// </summary>
        public stdole.IPictureDisp GetResourceIcon(Icon icon, int size)
        {
            stdole.IPictureDisp pictureDisp = null;
            try
            {
                var imageList = new ImageList { ImageSize = new Size(size, size), ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit, TransparentColor = Color.FromArgb(211, 211, 211) };
                imageList.Images.Add(icon);
                pictureDisp = TfCommon.ConvertImage.Convert(imageList.Images[0]);
            }
            catch (System.Exception ex)
            {
                // Errors go to a message box, not to the caller, which only sees the null result.
                MessageBox.Show(ex.Message);
            }
            return pictureDisp;
        }
        
        /// <summary>
        /// Builds a black-and-white mask the same size as the scaled icon, for use with the picture
        /// from GetResourceIcon. On error it shows a dialog and returns null.
        /// </summary>
        public stdole.IPictureDisp GetMask(Icon icon, int size)
        {
            stdole.IPictureDisp pictureDisp = null;
            try
            {
                var imageList = new ImageList { ImageSize = new Size(size, size), ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit };
                imageList.Images.Add(icon);

                // Works on a clone, so the pixel writes below do not change the ImageList's own
                // image.
                Bitmap bmp = (Bitmap)imageList.Images[0].Clone();
                for (int i = 0; i < size; i++)
                {
                    for (int j = 0; j < size; j++)
                    {
                        // Pixels equal to Color.Transparent, or whose colour name is "0", become
                        // white. All others become black.
                        bmp.SetPixel(i, j, (bmp.GetPixel(i, j) == Color.Transparent) || (bmp.GetPixel(i, j).Name == "0") ? Color.White : Color.Black);
                    }
                }
                pictureDisp = TfCommon.ConvertImage.Convert(bmp);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return pictureDisp;
        }

        /// <summary>
        /// Subclasses AxHost only to reach its protected static GetIPictureDispFromPicture.
        /// </summary>
        public class ConvertImage : System.Windows.Forms.AxHost
        {
            /// <summary>
            /// The private constructor keeps the class from being created, so only the static
            /// Convert is used.
            /// </summary>
            private ConvertImage() : base(null) { }

            static public new stdole.IPictureDisp Convert(Image image)
            {
                return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
            }
        }
    }
}
