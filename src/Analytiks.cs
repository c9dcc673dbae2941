/// <summary>
/// Usage counts that the intro keeps in PlayerPrefs.
/// </summary>
public class Analytiks
{
	public static int runs;
	public static int totalsessions;
}
