/*
 * Holds one contact as a generated id, last and first name, optional Jid, source type and a set of
 * phone numbers, with helpers that decide whether a number belongs to the contact and whether any
 * identifying data is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TeamSIPHelper;

namespace XMPPMessenger.Model
{
	public class ContactInfo
	{
		/// <summary>
		/// Source of a contact; ContactManager ranks lookups by these values in its own priority
		/// order, not by their numeric order.
		/// </summary>
		public enum ContactSourceType
		{
			Other				= 0,
			Temporary			= 1,
			Participants  = 2,
			Speeddials		= 3,
			Outlook				= 4,
			Teambase			= 5,
			Favorite			= 6,
			ODBC					= 7,
			Datev					= 8,
			Callhistory		= 9,
			ExchangeWebService		= 10,
			FallbackSpeeddials 	= 11,
		}

		private string id;
		private HashSet<string> numbers = new HashSet<string>();

		public ContactInfo(string id)
		{
			this.id = id;
		}

		public string Id
		{
			get
			{
				return this.id;
			}
		}

		public string Name
		{
			get;
			set;
		}

		public string Firstname
		{
			get;
			set;
		}

		public Jid Jid
		{
			get;
			set;
		}

    public ContactSourceType ContactSource
		{
			get;
			set;
		}

    /// <summary>
    /// Replacing the set through the setter does not update any index that already holds this
    /// contact.
    /// </summary>
    public HashSet<string> Numbers { get { return this.numbers; } set { this.numbers = value; } }

    /// <summary>
    /// Returns the bare Jid when one is set; otherwise the first number the set enumerates, or an
    /// empty string if there are none.
    /// </summary>
    public string AdditionalInfo
		{
			get
			{
        string tmp = string.Empty;
      if (this.Jid != null)
        {
          tmp = this.Jid.Bare;
        }
        else
        {
          if (this.Numbers.Count > 0)
          {
            tmp = this.Numbers.ElementAt(0);
          }
        }

      return tmp;
			}
		}

		/// <summary>
		/// Matches either a stored number exactly or the user part of the Jid, so an extension such
		/// as "123" matches a Jid whose user is "123".
		/// </summary>
		public bool HasNumber(string number)
		{
      if (this.numbers.Contains(number))
      {
        return true;
      }

      if (this.Jid?.User == number)
      {
        return true;
      }

      return false;
		}

    /// <summary>
    /// Empty means no usable Jid username, no non-blank name or first name, and no numbers.
    /// </summary>
    public bool IsEmpty()
    {
      if ((this.Jid != null) && (!string.IsNullOrWhiteSpace(this.Jid.Username)))
      { 
        return false;
      }

      if((!string.IsNullOrWhiteSpace(this.Name)) || (!string.IsNullOrWhiteSpace(this.Firstname)))
      { 
        return false;
      }

      if(this.numbers.Count > 0)
      { 
        return false;
      }

      return true;
    }
	}
}
