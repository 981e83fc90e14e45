using System;
using System.Security;
using PluginBase;

namespace PluginBase {
	/// <summary>
	/// Common interface description for all plugin types
	/// </summary>
	public interface IPlugin {
		Enum PluginType_8778DB2A_15FD_441E_AD47_B8DADE876F69();

		/// <summary>
		/// Return the user viewable name of the plugin
		/// </summary>
		/// <returns>Name</returns>
		string GetPluginName();

		/// <summary>
		/// Return unique id of the plugin type
		/// </summary>
		/// <returns>Unique ID</returns>
		string GetUniqueId();

		/// <summary>
		/// Return version of the plugin
		/// </summary>
		/// <returns>Version info</returns>
		int GetVersion();

		/// <summary>
		/// Return capabilities of the plugin
		/// </summary>
		/// <returns>Capabilities</returns>
		int GetCapabilities();

		/// <summary>
		/// Set the printed language for messages
		/// </summary>
		/// <param name="languagecode">Language code e.g. de-DE</param>
		void SetLanguage(string languagecode);

		/// <summary>
		/// Deletes a configuration instance by deleting all associated
		/// parameters and data.
		/// </summary>
		/// <param name="context">Plugin context</param>
		void Delete(string context);
	};
}
