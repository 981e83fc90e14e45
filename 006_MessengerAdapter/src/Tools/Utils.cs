/*
 * Releases a COM object reference, ignoring any exception the release throws.
 */
using System;
using System.Runtime.InteropServices;

namespace MessengerAdapter.Tools
{
	public class Utils
	{
		public static void SafeReleaseComObject(object o)
		{
			try
			{
				Marshal.ReleaseComObject(o);
			}
			catch (Exception)
			{
			}
		}
	}
}
