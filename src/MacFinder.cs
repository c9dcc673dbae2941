using System.Linq;
using System.Net.NetworkInformation;

/// <summary>
/// The machine's network interface addresses, as upper-case hex without separators, which is how the
/// licence server names the computer a key code is registered to.
/// </summary>
public class MacFinder
{
	public static string[] GetMacAddress ()
	{
		return NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).ToArray();
	}
}
