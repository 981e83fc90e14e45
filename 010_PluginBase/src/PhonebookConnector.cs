using System;
using System.Collections.Generic;

namespace PluginBase {
	/// <summary>
	/// Capabilities of a Phonebook provider
	/// </summary>
	[Flags]
	public enum PhoneBookConnectorCaps {
		CanAddEntry = Plugin.Cap1,      // True, if the capability to add entry is present
		HasSettingsDialog = Plugin.Cap2, // True, if the interface provides a settings dialog
		HasGetList = Plugin.Cap3,        // True, if the interface provides a method to return all phonebook entries
	};

	/// <summary>
	/// Phonebook connector interface
	/// </summary>
	public interface IPhonebookConnector: IPlugin {
		/// <summary>
		/// Return all entries of the phonebook register
		/// </summary>
		/// <param name="context">Plugin context</param>
		/// <param name="firstChunk">if true, phonebook should be reloaded first (request = reload);
		/// if false, get next chunk of entries after incremental load</param>
		/// <returns>Phonebook entries. empty means end. null means problem with loading</returns>
		List<PhonebookEntry> GetList(string context, bool firstChunk);

		/// <summary>
		/// Search for keyword(s) in configured fields
		/// </summary>
		/// <param name="context">Plugin context</param>
		/// <param name="searchParams">keyword(s) to search for and max results</param>
		/// <returns>List of found phonebook entries, if any. null on problem</returns>
		List<PhonebookEntry> Search(string context, string searchParams);

		/// <summary>
		/// Open a parameter/setup dialog from the running plugin
		/// </summary>
		/// <param name="context">Plugin context</param>
		void OpenSettings(string context);

		/// <summary>
		/// Deletes the entry with specified key
		/// </summary>
		/// <param name="context">Plugin context</param>
		/// <param name="id">ID of the entry</param>
		/// <returns>true, if successful</returns>
		bool DeleteEntry(string context, int id);

		/// <summary>
		/// Update the specified entry
		/// </summary>
		/// <param name="context">Plugin context</param>
		/// <param name="entry">Entry that will be updated</param>
		/// <returns>True, if successful</returns>
		bool UpdateEntry(string context, PhonebookEntry entry);

		/// <summary>
		/// Creates a new entry in the phonebook
		/// </summary>
		/// <param name="context">Plugin context</param>
		/// <param name="entry">New phonebook entry</param>
		/// <returns>Created entry on success or null on error</returns>
		PhonebookEntry CreateEntry(string context, PhonebookEntry entry);
	}
}
