/*
 * An exception that carries only a message, which it passes unchanged to Exception.
 */
using System;

namespace PluginBase {
	public class PluginException : Exception {
		public PluginException(string message) : base(message) {
		}
	}
}
