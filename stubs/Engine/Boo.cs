// Stand-in for Boo.Lang's Builtins, which no registry serves here: shell runs a program and returns
// what it printed.
using System.Diagnostics;

namespace Boo.Lang
{
	public class Builtins
	{
		public static string shell (string filename, string arguments)
		{
			using Process process = Process.Start(new ProcessStartInfo(filename, arguments) { RedirectStandardOutput = true });
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}
}
