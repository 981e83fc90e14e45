using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace PluginBase {
	public class PluginManager {
		private readonly Dictionary<string, PluginInfo> plugins = new Dictionary<string, PluginInfo>();
		public Dictionary<string, PluginInfo> Plugins {
			get { return this.plugins; }
			private set { }
		}

		public PluginManager() {
 
		}

		/// <summary>
		/// Get plugins by type: PhoneBookConnector, EventConnector, ...
		/// </summary>
		/// <param name="type">Requested type</param>
		/// <returns>plugin collection</returns>
		public Dictionary<string, PluginInfo> GetPluginsForType(Plugin.PluginType type) {
			Dictionary<string, PluginInfo> ret = new Dictionary<string, PluginInfo>();

			foreach (KeyValuePair<string, PluginInfo> entry in this.plugins) {
				if (entry.Value.Type == type) {
					ret.Add(entry.Key, entry.Value);
				}
			}

			return ret;
		}

		/// <summary>
		/// Get plugin by unique Id
		/// </summary>
		/// <param name="uniqueId">Id</param>
		/// <returns>plugin info object or null</returns>
		public PluginInfo GetPlugin(string uniqueId) {
			foreach (KeyValuePair<string, PluginInfo> entry in this.plugins) {
				if (entry.Value.UniqueId == uniqueId)
					return entry.Value;
			}
			return null;
		}

		/// <summary>
		/// Load dll's in given path
		/// </summary>
		/// <param name="pluginPath">path to load</param>
		/// <returns>-1 on error or number of loaded plugins</returns>
		public int LoadPlugins(string pluginPath) {
			string[] files = null;

			try {
				files = Directory.GetFiles(pluginPath);
			} catch(Exception) {
				return -1;
			}

			foreach (string file in files) {
				try {
					if (file.Length > 4 && file.Substring(file.Length - 4, 4) == ".dll") {
						Assembly plugin = Assembly.LoadFile(file);

						// get namespace by filename (without extension .dll)
						string namespaceName = Path.GetFileNameWithoutExtension(file);

						// construct plugin info
						PluginInfo pluginInfo = new PluginInfo();
						pluginInfo.NamespaceName = namespaceName;
						pluginInfo.PluginAssembly = plugin;
						pluginInfo.Type = (Plugin.PluginType) this.Call(plugin, namespaceName, "PluginType_8778DB2A_15FD_441E_AD47_B8DADE876F69");
						pluginInfo.Version = (int)this.Call(plugin, namespaceName, "GetVersion");
						pluginInfo.Capabilities = (int)this.Call(plugin, namespaceName, "GetCapabilities");
						pluginInfo.Name = (string)this.Call(plugin, namespaceName, "GetPluginName");
						pluginInfo.UniqueId = (string)this.Call(plugin, namespaceName, "GetUniqueId");
						this.plugins.Add(pluginInfo.UniqueId, pluginInfo);
					}
				} catch(ArgumentException) {
					// ignore invalid assemblies
				} catch(PluginException) {
					// ignore invalid plugins
				} catch(Exception) {
					// strange/unexpected exception
				}
			}

			return this.plugins.Count;
		}

		/// <summary>
		/// Calls a plugin's static method
		/// </summary>
		/// <param name="plugin">Plugin assembly</param>
		/// <param name="namespaceName">Plugin's namespace member</param>
		/// <param name="methodName">Method to be called with empty parameters</param>
		private object Call(Assembly plugin, string namespaceName, string methodName) {
			if (plugin == null || string.IsNullOrWhiteSpace(methodName))
				throw new ArgumentException();

			Type t = plugin.GetType(namespaceName + ".PluginImpl");

			if (t == null)
				throw new PluginException("Invalid Plugin: " + plugin.GetName());

			MethodInfo m = t.GetMethod(methodName);
			if (m == null)
				throw new PluginException("Method not found: " + methodName);

			object o = Activator.CreateInstance(t);
			return m.Invoke(o, null);
		}

		/// <summary>
		/// Calls a generic method of a plugin
		/// </summary>
		/// <param name="pluginId">ID of the plugin</param>
		/// <param name="methodName">Method to call</param>
		/// <returns>Method's return value</returns>
		public object Call(string pluginId, string methodName) {
			if (string.IsNullOrWhiteSpace(pluginId) || string.IsNullOrWhiteSpace(methodName))
				throw new ArgumentException();

			PluginInfo plugin;
			if (this.plugins.TryGetValue(pluginId, out plugin)) {
				Type t = plugin.PluginAssembly.GetType(plugin.NamespaceName + ".PluginImpl");

				if (t == null)
					throw new PluginException("Invalid Plugin: " + plugin.PluginAssembly.GetName());

				MethodInfo m = t.GetMethod(methodName);
				if (m == null)
					throw new PluginException("Method not found: " + methodName);

				object o = Activator.CreateInstance(t);
				return m.Invoke(o, null);
			} else
				throw new PluginException("Plugin not found: " + pluginId);
		}

		/// <summary>
		/// Calls a generic method of a plugin
		/// </summary>
		/// <param name="pluginId">ID of the plugin</param>
		/// <param name="methodName">Method to call</param>
		/// <param name="parameterTypes">Parameter types</param>
		/// <param name="parameters">Parameters</param>
		/// <returns>Method's return value</returns>
		public object Call(string pluginId, string methodName, Type[] parameterTypes, object[] parameters) {
			if (string.IsNullOrWhiteSpace(pluginId) || string.IsNullOrWhiteSpace(methodName))
				throw new ArgumentException();

			PluginInfo plugin;
			if (this.plugins.TryGetValue(pluginId, out plugin)) {
				Type t = plugin.PluginAssembly.GetType(plugin.NamespaceName + ".PluginImpl");

				MethodInfo m = t.GetMethod(methodName, parameterTypes);
				if (m == null)
					throw new PluginException("Method not found: " + methodName);

				object o = Activator.CreateInstance(t);
				return m.Invoke(o, parameters);
			} else
				throw new PluginException("Plugin not found: " + pluginId);
		}
	}
}
