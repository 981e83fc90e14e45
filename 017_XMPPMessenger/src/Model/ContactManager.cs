/*
 * Keeps an in-memory contact store keyed by generated GUID ids, plus indexes that map a name,
 * phone number or bare Jid to a list of (source type, id) entries. Contacts enter it from a JSON
 * repository file, from a webservice participant list and from speeddials; the last two are loaded
 * by DoPostLoginTasks. FindContactAsync resolves a name/number/Jid triple through these indexes,
 * fills in missing fields on the contact it finds, and otherwise creates and indexes a temporary
 * contact. When several contacts share a key, GetContactByPrioFromIndex picks one by a fixed
 * source ranking. Every method that reads or changes the store takes the static single-slot
 * semaphore, which is shared by all instances.
 */
using log4net;
using Newtonsoft.Json;
using PhoneNumbers;
using Polly;
using StructureMap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TeamSIPHelper;
using XMPPMessenger.Model.DTO;
using XMPPMessenger.Tools;

namespace XMPPMessenger.Model
{
	public class ContactManager : IContactManager
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// SemaphoreSlim is not reentrant: a method that holds it must release it before calling
		/// another method here that waits on it.
		/// </summary>
		private static SemaphoreSlim mutex = new SemaphoreSlim(1, 1);
	
		/// <summary>
		/// Owns every ContactInfo; each loader adds the contact here before indexing it, so the ids
		/// held in the indexes resolve to entries here.
		/// </summary>
		private readonly Dictionary<string, ContactInfo> contacts = new Dictionary<string, ContactInfo>();

		/// <summary>
		/// A key can map to several contacts; each entry keeps the contact's source type as it was
		/// when the entry was added, plus the contact id.
		/// </summary>
		private Dictionary<string, List<Tuple<ContactIndexInfo, string>>> indexName = new Dictionary<string, List<Tuple<ContactIndexInfo, string>>>();
		private Dictionary<string, List<Tuple<ContactIndexInfo, string>>> indexNumber = new Dictionary<string, List<Tuple<ContactIndexInfo, string>>>();
		private Dictionary<string, List<Tuple<ContactIndexInfo, string>>> indexJid = new Dictionary<string, List<Tuple<ContactIndexInfo, string>>>();
		private Dictionary<string, List<Tuple<ContactIndexInfo, string>>> indexCompany = new Dictionary<string, List<Tuple<ContactIndexInfo, string>>>();

		private ApplicationBase applicationBase;
		private bool repositoryLoaded;

		/// <summary>
		/// Ten retries 500 ms apart, so a file read is attempted up to 11 times over about five
		/// seconds of waiting.
		/// </summary>
		private Polly.Retry.AsyncRetryPolicy loadRepositoryretryPolicyAsync = Policy
				.Handle<Exception>()
				.WaitAndRetryAsync(new[]
				{
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500),
					TimeSpan.FromMilliseconds(500)
				});

		/// <summary>
		/// Casts Application.Current to App, so an instance can only be built while that App is
		/// running.
		/// </summary>
		public ContactManager()
		{
			this.applicationBase = ((App)Application.Current).ApplicationBase;
			this.repositoryLoaded = false;
		}

    /// <summary>
    /// Runs the participant load to completion before the speeddial load; each takes the semaphore
    /// on its own.
    /// </summary>
    public async Task DoPostLoginTasks()
    { 
      await this.LoadParticipantsAsync();
      await this.LoadFallBackSpeeddialsAsync();
    }

		/// <param name="name">mandatory</param>
		/// <param name="number">mandatory</param>
		/// <param name="jid">optional, if you want to match on jid instead of number and have no number, pass a empty string as number</param>
		public async Task<ContactInfo> FindContactAsync(string name, string number, Jid jid)
		{
      await mutex.WaitAsync();

      try
      {
        // Numbers longer than the maxinternlength registry setting are treated as external and
        // normalised to E.164; with a setting of 4, "1234" is kept as is while "0301234567" is
        // formatted.
        if (!string.IsNullOrWhiteSpace(number) && number.Length > TeamSIPUtilities.RegistryUtils.GetRegistryIntSetting("Software\\Quarolin\\TeamSIP 2go\\", "maxinternlength"))
        {
          number = Tools.Formatter.FormatPhonenumberE164(number);
         }

        // check in memory contact cache
        ContactInfo cachedContactInfo = this.FindContactInCache(name, number, jid);
        if (cachedContactInfo != null)
        {
          return cachedContactInfo;
        }

      // With a Jid but no number, the Jid's user part serves as the number for the index lookup.
      if ((jid != null) && string.IsNullOrWhiteSpace(number))
      {
        number = jid.User;
      }

      // check by number in real contacts
      List<Tuple<ContactIndexInfo, string>> list;
      if(!string.IsNullOrWhiteSpace(number))
      {
        number = number.Trim();
        if (indexNumber.TryGetValue(number, out list))
        {
          if(list.Count > 0)
          {
            ContactInfo contactInfo = this.GetContactByPrioFromIndex(list);
            if (contactInfo != null)
            {
              // A contact found by number picks up the caller's Jid and name only when it has
              // none, and the new value is indexed so later lookups by that key find it.
              if ((jid != null) && (contactInfo.Jid == null))
              {
                contactInfo.Jid = jid;
                InsertIndexJid(jid, contactInfo);
              }

              if(!string.IsNullOrWhiteSpace(name))
              {
                name = name.Trim();
                if(string.IsNullOrWhiteSpace(contactInfo.Name))
                {
                  contactInfo.Name = name;
                  InsertIndexName(name, contactInfo);
                }
              }

              return contactInfo;
            }
          }
        }
      }

      // check by jid in real contacts
      if((jid != null) && indexJid.TryGetValue(jid.Bare, out list))
      {
        if(list.Count > 0)
        {
          ContactInfo contactInfo = this.GetContactByPrioFromIndex(list);
          if (contactInfo != null)
          {
            // The name set here is not added to the name index, unlike the number below.
            if (string.IsNullOrWhiteSpace(contactInfo.Name) && (!string.IsNullOrWhiteSpace(name)))
            {
              contactInfo.Name = name.Trim();
            }

            if(!string.IsNullOrWhiteSpace(number))
            {
              contactInfo.Numbers.Add(number);
              InsertIndexNumber(number, contactInfo);
            }

            return contactInfo;
          }
        }
      }

      // check by name in real contacts
      if(!string.IsNullOrWhiteSpace(name))
      {
        name = name.Trim();
        if (indexName.TryGetValue(name, out list))
        {
          if(list.Count > 0)
          {
            ContactInfo contactInfo = this.GetContactByPrioFromIndex(list);
            if (contactInfo != null)
            {
              if (jid != null)
              {
                // A contact already bound to a different bare Jid is returned untouched, so a name
                // match never overwrites an existing Jid.
                if ((contactInfo.Jid != null) && (contactInfo.Jid.Bare != jid.Bare))
                {
                  return contactInfo;
                }
                else
                {
                  contactInfo.Jid = jid;
                  InsertIndexJid(jid, contactInfo);
                }
              }

              if(!string.IsNullOrWhiteSpace(number))
              {
                contactInfo.Numbers.Add(number);
                InsertIndexNumber(number, contactInfo);
              }

              return contactInfo;
            }
          }
        }
      }


      }
      catch(Exception )
      {
 
      }
      finally
      {
        // The semaphore must be released here because CreateTemporaryContactInfoAsync waits on the
        // same non-reentrant semaphore; an exception in the lookup above is swallowed, so it also
        // falls through to creating a temporary contact.
        mutex.Release();
      }

			// no info found in real contacts, create a new temporary one
			return await this.CreateTemporaryContactInfoAsync(name, number, jid);
		}

		/// <summary>
		/// Creates a contact of source Temporary under a new GUID and indexes it under whichever of
		/// number, name and Jid were supplied, so the next FindContactAsync for the same key finds
		/// it instead of creating another.
		/// </summary>
		private async Task<ContactInfo> CreateTemporaryContactInfoAsync(string name, string number, Jid jid)
		{
      await mutex.WaitAsync();

			string id = Guid.NewGuid().ToString();
			ContactInfo contactInfo = new ContactInfo(id);
      contactInfo.ContactSource = ContactInfo.ContactSourceType.Temporary;

			this.contacts.Add(id, contactInfo);

			// create index info by diffrent keys
			// number

			if (!string.IsNullOrWhiteSpace(number))
			{
				contactInfo.Numbers.Add(number);
				this.InsertIndexNumber(number, contactInfo);
			}

			if (!string.IsNullOrWhiteSpace(name))
			{
      if(string.IsNullOrWhiteSpace(contactInfo.Name))
        {
          contactInfo.Name = name;
        }

				this.InsertIndexName(name, contactInfo);
			}

      if(jid != null)
      {
        if(contactInfo.Jid == null)
        {
          contactInfo.Jid = jid;
        }

			  this.InsertIndexJid(jid, contactInfo);
      }

      mutex.Release();

			return contactInfo;
		}

		/// <summary>
		/// Tries source types in this order: Participants, Datev, Speeddials, Favorite, Teambase,
		/// ExchangeWebService, Outlook, ODBC, Callhistory, Other, Temporary, FallbackSpeeddials.
		/// For entries [(Outlook, a), (Participants, b)] it returns contact b; null comes back only
		/// when no entry yields a non-blank id.
		/// </summary>
		private ContactInfo GetContactByPrioFromIndex(List<Tuple<ContactIndexInfo, string>> keys)
		{
			string prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Participants);

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Datev);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Speeddials);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Favorite);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Teambase);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.ExchangeWebService);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Outlook);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.ODBC);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Callhistory);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Other);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.Temporary);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				prioKey = this.GetKeyForSourceType(keys, ContactInfo.ContactSourceType.FallbackSpeeddials);
			}

			if (string.IsNullOrWhiteSpace(prioKey))
			{
				return null;
			}
			else
			{
				return this.contacts[prioKey];
			}
		}

		/// <summary>
		/// Returns the id of the first entry with the given source, in insertion order, or an empty
		/// string when there is none; any exception during the search also yields an empty string.
		/// </summary>
		private string GetKeyForSourceType(List<Tuple<ContactIndexInfo, string>> keys, ContactInfo.ContactSourceType sourceType)
		{
			string value = string.Empty;
			try
			{
				var filteredList = keys.Where(t => t.Item1.ContactSource == sourceType);
				if (filteredList.Any())
				{
					value = filteredList.ElementAt(0)?.Item2;
				}
			}
			catch (Exception)
			{
			}
			return value;
		}

    /// <summary>
    /// The number is normalised as in FindContactAsync before HasNumber; the Jid comparison that
    /// follows uses the raw, unnormalised call history number.
    /// </summary>
    public bool Matches(CallHistoryItem callHistoryItem, Kontakt kontakt)
    {
      ContactInfo contact = kontakt.ContactInfo;
      string number = callHistoryItem.Nummer;

      if (!string.IsNullOrWhiteSpace(number) && number.Length > TeamSIPUtilities.RegistryUtils.GetRegistryIntSetting("Software\\Quarolin\\TeamSIP 2go\\", "maxinternlength"))
      {
        number = Tools.Formatter.FormatPhonenumberE164(callHistoryItem.Nummer);
      }
      
      if(contact.HasNumber(number))
      {
        return true;
      }

      if (callHistoryItem.Nummer == kontakt.ContactInfo.Jid?.User)
      {
       return true;
      }

      return false;
    }

    /// <summary>
    /// Only HasNumber decides here, which still compares the Jid user part against the normalised
    /// caller number.
    /// </summary>
    public bool Matches(VoicemessageItem voicemessageItem, Kontakt kontakt)
    {
      ContactInfo contact = kontakt.ContactInfo;
      string number = voicemessageItem.CallerNumber;
      
      if (!string.IsNullOrWhiteSpace(number) && number.Length > TeamSIPUtilities.RegistryUtils.GetRegistryIntSetting("Software\\Quarolin\\TeamSIP 2go\\", "maxinternlength"))
      {
        number = Tools.Formatter.FormatPhonenumberE164(voicemessageItem.CallerNumber);
      }

      if(contact.HasNumber(number))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Searches by number first, then by exact untrimmed name, then by bare Jid, and returns the
    /// first hit ranked by source priority. Unlike FindContactAsync, it fills in nothing except a
    /// missing Jid on a number match derived from that Jid.
    /// </summary>
    private ContactInfo FindContactInCache(string name, string number, Jid jid)
		{
      bool noNumberButJid = false;
      if ((jid != null) && string.IsNullOrWhiteSpace(number))
      {
        number = jid.User;
        noNumberButJid = true;
      }

      if(!string.IsNullOrWhiteSpace(number))
      {
        bool doMatchByNumber = true;

        // check in memory contact cache
        if (!string.IsNullOrWhiteSpace(number) && number.Length > TeamSIPUtilities.RegistryUtils.GetRegistryIntSetting("Software\\Quarolin\\TeamSIP 2go\\", "maxinternlength"))
        {
          number = Tools.Formatter.FormatPhonenumberE164(number);
        }
        else if(noNumberButJid)
        {
          // A short number taken from a Jid is matched as an extension only when the Jid is on the
          // user's own XMPP server and its username equals MyContext; otherwise the number step is
          // skipped and the name and Jid lookups still run.
          if((jid?.Server != this.applicationBase.AppData.MyXmppServer) || (jid.Username != this.applicationBase.AppData.MyContext))
          {
            doMatchByNumber = false;
          }
        }

        if(doMatchByNumber)
        {
          // query by number
          if (this.indexNumber.TryGetValue(number, out List<Tuple<ContactIndexInfo, string>> list) && list.Count > 0)
          {
            var contactInfo = this.GetContactByPrioFromIndex(list);
            if (contactInfo != null)
            {
              if(noNumberButJid)
              {
                if(contactInfo.Jid == null)
                {
                  contactInfo.Jid = jid;
                }
              }

              return contactInfo;
            }
          }
        }
      }

      if(!string.IsNullOrWhiteSpace(name))
      {
        // query by name
        if (this.indexName.TryGetValue(name, out List<Tuple<ContactIndexInfo, string>> list3) && list3.Count > 0)
        {
          var contactInfo = this.GetContactByPrioFromIndex(list3);
          if (contactInfo != null)
          {
            return contactInfo;
          }
        }
      }

      if (jid != null)
      {
        // query by jid
        if (this.indexJid.TryGetValue(jid.Bare, out List<Tuple<ContactIndexInfo, string>> list2) && list2.Count > 0)
        {
          var contactInfo = this.GetContactByPrioFromIndex(list2);
          if (contactInfo != null)
          {
            return contactInfo;
          }
        }
      }

			return null;
		}

    public async Task LoadContactRepositoryAsync()
    {
      // Runs on the thread pool. The lock is released on each exit path by hand, and an exception
      // while parsing or indexing the file releases it before propagating.
      await Task.Run(async () =>
      {
        await mutex.WaitAsync();
        // Each user has a separate repository file under the roaming app-data path.
        string filepath = Constants.AppDataRoamingPath + this.applicationBase.AppData.MyUsername + "\\" + "contactRepository.json";

        // A missing file leaves repositoryLoaded false and raises no change event.
        if (!File.Exists(filepath))
        {
          log.Error(string.Format("Error loading contact repository. File {0} not exists", filepath));
          mutex.Release();
          return;
        }

        string json = string.Empty;

        try
        {
          // If every retry fails, json stays an empty string and parsing still runs below.
          await loadRepositoryretryPolicyAsync.ExecuteAsync(async () =>
          {
            json = await Tools.Utils.ReadFileStringAsync(filepath, System.Text.Encoding.UTF8);
          });
        }
        catch (Exception exception)
        {
          log.Error(string.Format("Error reading json debugdata from file '{0}'", filepath), exception);
        }

        try
        {
          // A null result skips the loop but still marks the repository loaded and raises the
          // change event.
          DTO.JSONContactRepository result = JsonConvert.DeserializeObject<DTO.JSONContactRepository>(json);
          if (result != null)
          {
            foreach (DTO.JSONContact person in result.Contacts)
            {
              string id = Guid.NewGuid().ToString();
              ContactInfo kontakt = new ContactInfo(id);
              // Each call adds new GUID contacts without removing earlier ones, so loading twice
              // indexes every person twice.
              kontakt.ContactSource = this.DetectSourceType(person.Source, person.SourceType);

              this.contacts.Add(id, kontakt);

              kontakt.Firstname = person.Firstname;

              // create index infos for diffrent search criteria
              if (!string.IsNullOrWhiteSpace(person.Lastname))
              {
                kontakt.Name = person.Lastname;
                this.InsertIndexName(kontakt.Name, kontakt);
              }

              if (!string.IsNullOrWhiteSpace(person.Jid))
              {
                kontakt.Jid = new Jid(person.Jid);
                this.InsertIndexJid(kontakt.Jid, kontakt);
              }

              foreach (JSONNumber number in person.Numbers)
              {
                string num = number.Number;
                // Repository numbers are normalised with the same length rule used in
                // FindContactAsync, so both index and query keys take the same form.
                if (!string.IsNullOrWhiteSpace(number.Number) && number.Number.Length > TeamSIPUtilities.RegistryUtils.GetRegistryIntSetting("Software\\Quarolin\\TeamSIP 2go\\", "maxinternlength"))
                {
                  num = Tools.Formatter.FormatPhonenumberE164(num);
                }

                kontakt.Numbers.Add(num);
                this.InsertIndexNumber(num, kontakt);
              }
            }

          }

          this.repositoryLoaded = true;
          this.applicationBase.EVENTS.RaiseContactRepositoryChanged(new EventArgs());
        }
        catch
        {
          mutex.Release();
          throw;
        }

        mutex.Release();
      }).ConfigureAwait(false);
    }

    /// <summary>
    /// For type 1 the source code picks the concrete origin, for example (source 5, type 1) gives
    /// Datev. Unknown codes such as (source 9, type 1) or type 7 fall back to Other.
    /// </summary>
    private ContactInfo.ContactSourceType DetectSourceType(int clientSource, int clientSourceType)
		{
			switch (clientSourceType)
			{
				case 0:
					return ContactInfo.ContactSourceType.Other;

				case 1:
					switch (clientSource)
					{
						case 0:
							return ContactInfo.ContactSourceType.Other;
						case 1:
							return ContactInfo.ContactSourceType.Outlook;
						case 2:
							return ContactInfo.ContactSourceType.Teambase;
						case 3:
							return ContactInfo.ContactSourceType.Favorite;
						case 4:
							return ContactInfo.ContactSourceType.ODBC;
						case 5:
							return ContactInfo.ContactSourceType.Datev;
						case 6:
							return ContactInfo.ContactSourceType.Speeddials;
						case 7:
							return ContactInfo.ContactSourceType.Callhistory;
            case 8:
              return ContactInfo.ContactSourceType.ExchangeWebService;
					}
					break;

			case 2:
				return ContactInfo.ContactSourceType.Datev;

			case 3:
				return ContactInfo.ContactSourceType.Speeddials;

			case 4:
				return ContactInfo.ContactSourceType.Callhistory;
      }

			return ContactInfo.ContactSourceType.Other;
		}

    /// <summary>
    /// Participants are the highest-ranked source, so any contact loaded here wins over other
    /// contacts that share its name, number or Jid.
    /// </summary>
    private async Task LoadParticipantsAsync()
    {
      log.Debug("LoadParticipantsAsync");

      await Task.Run(async () =>
      {
        await mutex.WaitAsync();
        // If there is no App, the lookup yields null participants and no contacts are added.
        ICollection<Participant> participants = await (((App)Application.Current)?.Container.GetInstance<IWebservice>().FindParticipantsAsync(null, this.applicationBase.ApplicationShutdowncancellationToken, false) ?? Task.FromResult<ICollection<Participant>>(null));

        // The change event is raised only when a participant list was returned.
        if(participants != null)
        {
          foreach (Participant participant in participants)
          {
            string id = Guid.NewGuid().ToString();
            ContactInfo contactInfo = new ContactInfo(id);
            contactInfo.ContactSource = ContactInfo.ContactSourceType.Participants;

            this.contacts.Add(id, contactInfo);

            contactInfo.Firstname = participant.Firstname;

            // create index infos for diffrent search criteria
            if (!string.IsNullOrWhiteSpace(participant.Lastname))
            {
              contactInfo.Name = participant.Lastname;
              this.InsertIndexName(contactInfo.Name, contactInfo);
            }

            if (!string.IsNullOrWhiteSpace(participant.Jid))
            {
              contactInfo.Jid = new Jid(participant.Jid);
              this.InsertIndexJid(contactInfo.Jid, contactInfo);
            }

            foreach (ParticipantNumber number in participant.Numbers)
            {
              string num = number.Number;
              if(!string.IsNullOrWhiteSpace(number.Number) && number.Number.Length > TeamSIPUtilities.RegistryUtils.GetRegistryIntSetting("Software\\Quarolin\\TeamSIP 2go\\", "maxinternlength"))
              {
                num = Tools.Formatter.FormatPhonenumberE164(num);
              }

              contactInfo.Numbers.Add(num);
              this.InsertIndexNumber(num, contactInfo);
            }
          }

          this.applicationBase.EVENTS.RaiseContactRepositoryChanged(new EventArgs());
        }

        mutex.Release();
      });
    }

    /// <summary>
    /// These contacts rank lowest, so they are chosen only when no other source matches the same
    /// key.
    /// </summary>
    private async Task LoadFallBackSpeeddialsAsync()
    {
      await Task.Run(async () =>
      {
        await mutex.WaitAsync();

        // A null list releases the semaphore and returns without raising the change event.
        List<Kurzwahl> speeddials = await this.applicationBase.SpeeddialHandler.GetSpeeddialsAsync(false);

        if (speeddials == null)
        {
          mutex.Release();
          return;
        }

        foreach (Kurzwahl speeddial in speeddials)
        {
          string id = Guid.NewGuid().ToString();
          ContactInfo contactInfo = new ContactInfo(id);
          contactInfo.ContactSource = ContactInfo.ContactSourceType.FallbackSpeeddials;

          this.contacts.Add(id, contactInfo);

          // create index infos for diffrent search criteria
          contactInfo.Name = speeddial.Bezeichnung;
          // Any non-null label is indexed, including a blank one.
          if (contactInfo.Name != null)
          {
            this.InsertIndexName(contactInfo.Name, contactInfo);
          }

          if (!string.IsNullOrWhiteSpace(speeddial.Jid))
          {
            contactInfo.Jid = Tools.Utils.CreateJid(speeddial.Jid);
            this.InsertIndexJid(contactInfo.Jid, contactInfo);
          }

          // Speeddial numbers are indexed as given, without the length-based E.164 normalisation
          // the other loaders apply.
          if (!string.IsNullOrWhiteSpace(speeddial.Nummer))
          {
            contactInfo.Numbers.Add(speeddial.Nummer);
            this.InsertIndexNumber(speeddial.Nummer, contactInfo);
          }

        }

        this.applicationBase.EVENTS.RaiseContactRepositoryChanged(new EventArgs());

        mutex.Release();
      });
    }

    /// <summary>
    /// Indexes by the bare Jid, so full Jids that differ only in resource share one key. Adding the
    /// same contact twice appends a second entry.
    /// </summary>
    private void InsertIndexJid(Jid jid, ContactInfo contactInfo)
		{
			List<Tuple<ContactIndexInfo, string>> keys;

			if (!this.indexJid.TryGetValue(jid.Bare, out keys))
			{
				keys = new List<Tuple<ContactIndexInfo, string>>();
				this.indexJid[jid.Bare] = keys;
			}

			// The source type is copied at insertion, so a later change to
			// contactInfo.ContactSource does not affect this entry's ranking.
			keys.Add( new Tuple<ContactIndexInfo, string>( new ContactIndexInfo { ContactSource = contactInfo.ContactSource }, contactInfo.Id ) );
		}

		private void InsertIndexNumber(string number, ContactInfo contactInfo)
		{
			List<Tuple<ContactIndexInfo, string>> keys;

			if (!this.indexNumber.TryGetValue(number, out keys))
			{
				keys = new List<Tuple<ContactIndexInfo, string>>();
				this.indexNumber[number] = keys;
			}

			keys.Add(new Tuple<ContactIndexInfo, string>(new ContactIndexInfo { ContactSource = contactInfo.ContactSource }, contactInfo.Id));
		}

		private void InsertIndexName(string name, ContactInfo contactInfo)
		{
			List<Tuple<ContactIndexInfo, string>> keys;

			if (!this.indexName.TryGetValue(name, out keys))
			{
				keys = new List<Tuple<ContactIndexInfo, string>>();
				this.indexName[name] = keys;
			}

			keys.Add(new Tuple<ContactIndexInfo, string>(new ContactIndexInfo { ContactSource = contactInfo.ContactSource }, contactInfo.Id));
		}

		/// <summary>
		/// True once a repository file has been found and its parse step finished without an
		/// exception; it never returns to false.
		/// </summary>
		public bool RepositoryLoaded()
		{
			return this.repositoryLoaded;
		}
    }
}
