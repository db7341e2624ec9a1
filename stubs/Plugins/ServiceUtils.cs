// Stand-in for the promo plug-in's service helpers (PromoPlugin): the running platform's name.
using System.Linq;
using System.Runtime.InteropServices;

namespace PromoPlugin
{
	public static class ServiceUtils
	{
		public static string GetPlatformName(int platform)
		{
			var all = new[] { OSPlatform.Windows, OSPlatform.OSX, OSPlatform.Linux, OSPlatform.FreeBSD };
			return all.FirstOrDefault(RuntimeInformation.IsOSPlatform).ToString();
		}
	}
}
