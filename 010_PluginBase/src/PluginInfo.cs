/*
 * Records what PluginManager.LoadPlugins reads from each plugin assembly; UniqueId is also its key
 * in the manager's dictionary.
 */
using System.Reflection;

namespace PluginBase {
	public class PluginInfo {
		public Assembly PluginAssembly { get; set; }

		public Plugin.PluginType Type { get; set; }
		public string UniqueId { get; set; }
		public string Name { get; set; }
		public string NamespaceName { get; set; }
		public int Version { get; set; }
		public int Capabilities { get; set; }
	}
}
