/*
 * Looks up the library's messages by key in the Messages resource that ships with the assembly and
 * fills their {0}-style places with the given arguments.
 */
using System.Globalization;
using System.Resources;

namespace Sysalin.FastInfoset
{
	internal class CommonResourceBundle
	{
		private static readonly ResourceManager _resourceManager = new ResourceManager("Sysalin.FastInfoset.Messages", typeof(CommonResourceBundle).Assembly);
		
		public static string GetString(string key)
		{
			return _resourceManager.GetString(key, CultureInfo.InvariantCulture);
		}
		
		public static string GetString(string key, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, GetString(key), args);
		}
	}
}
