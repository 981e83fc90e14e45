/*
 * Defines one-bit capability constants (Cap3 = 4) for OR-combining, and the plugin kinds that
 * PluginManager filters by.
 */
using System.Security;

namespace PluginBase {
	public class Plugin {
		public const int Cap1 = (1 << 0);
		public const int Cap2 = (1 << 1);
		public const int Cap3 = (1 << 2);
		public const int Cap4 = (1 << 3);
		public const int Cap5 = (1 << 4);

		public enum PluginType {
			PhoneBookConnector,
			EventConnector,
		}
	}
}
