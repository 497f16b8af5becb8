/*
 * Named settings of the running process: values set in the application's runtimeconfig
 * (configProperties) or with AppContext.SetData before the library first reads them.
 */
namespace Sysalin.FastInfoset
{
	internal class System_Renamed
	{
		public static string getProperty(string name)
		{
			return getProperty(name, null);
		}
		
		/// <summary> The setting's text, or defaultValue when it is not set.</summary>
		public static string getProperty(string name, string defaultValue)
		{
			object value = System.AppContext.GetData(name);
			return (value == null) ? defaultValue : value.ToString();
		}
	}
}
