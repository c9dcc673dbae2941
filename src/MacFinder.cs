using System.Linq;
using System.Net.NetworkInformation;

/// <summary>
/// The machine's network interface addresses, as upper-case hex without separators, which is how the
/// licence server names the computer a key code is registered to. Interfaces without one, such as
/// loopback, are left out, so an empty answer never matches.
/// </summary>
public class MacFinder
{
	public static string[] GetMacAddress ()
	{
		return NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).Where(a => a.Length > 0).ToArray();
	}
}
