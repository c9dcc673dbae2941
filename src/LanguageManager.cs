/*
 * Picks a per-platform folder for language text files and creates it, then runs StartSequence.
 * That sequence copies the bundled language files into the folder where they are missing, loads
 * the default language, checks a server version list to download newer files, reloads the language
 * and sets allDone. LoadLanguage parses "key = text" lines into langPack, which GetText reads. All
 * of these share the static langspath, separator, langPack and loadedLang, so Start must run
 * before any load.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// A language number is an index into this array, and the name plus ".txt" is its file name, so
	/// lang 1 reads "French.txt".
	/// </summary>
	static public string[] langNames = new string[] {"English", "French", "German", "Italian", "Portuguese", "Spanish", "Russian", "Japanese", "Chinese", "Korean", "Arabic", "Hindi"};
	static public Hashtable langPack = new Hashtable();

	static public string gameName = "Tico";
	public TextAsset[] langFiles;
	static public string langspath;
	/// <summary>
	/// This is "/" on every platform except the Windows player, which uses "\\".
	/// </summary>
	static public string separator;

	private string langsURL;
	static public bool allDone;
	private bool getDone;
	static public int loadedLang;

	public void Start () 
	{
		langsURL = "http://www.gamestudio.example/" + gameName + "/Languages/";
		getDone = false;
		allDone = false;
		separator = "/";

		// Only these six platforms assign langspath; on any other, it keeps whatever value it
		// already had.
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			langspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/"+"Languages";
			if (!Directory.Exists(langspath)) Directory.CreateDirectory(langspath);
		}

		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			langspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/"+"Languages";
			if (!Directory.Exists(langspath)) Directory.CreateDirectory(langspath);
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			langspath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Library/Caches") + "/" + gameName + "/"+"Languages"; //Documents folder is under backups. Best to save assets on Caches
			if (!Directory.Exists(langspath)) Directory.CreateDirectory(langspath);
		}

		if (Application.platform == RuntimePlatform.Android) 
		{
			langspath = Application.persistentDataPath + "/Languages";
			if (!Directory.Exists(langspath)) Directory.CreateDirectory(langspath);
		}

		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			string tmp = Application.dataPath;
			// Application.dataPath uses forward slashes, so they are converted to match the
			// Windows separator.
			tmp = tmp.Replace("/","\\");
			langspath = tmp + "\\Languages";
			separator = "\\";
			// Directory.CreateDirectory does nothing when the folder already exists, so no
			// existence check is needed here.
			Directory.CreateDirectory(langspath);
		}

		if (Application.platform == RuntimePlatform.LinuxPlayer)
		{
			langspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/" + gameName + "/"+"Languages";
			if (!Directory.Exists(langspath)) Directory.CreateDirectory(langspath);
		}

		this.StartCoroutine(StartSequence());
	}

	public IEnumerator StartSequence ()
	{
		// This runs first so that a language file exists on disk before the first load reads it.
		SaveLangs();

		// This load is not awaited, so stored text becomes available while the download check is
		// still running.
		StartCoroutine(LoadLanguage(GUISettingss.defaultLanguage));

		StartCoroutine (GetNewLangs());
		while (!getDone) yield return null;

		// This reloads the language so that any file GetNewLangs has just rewritten takes effect.
		yield return StartCoroutine(LoadLanguage(GUISettingss.defaultLanguage));

		allDone = true;
			
	}
	
	public void SaveLangs ()
	{
		for (int i=0; i<langFiles.Length; i++)
		{
			// Existing files are never overwritten, so files downloaded earlier survive later
			// starts.
			if(!File.Exists(langspath + separator + langFiles[i].name + ".txt")) File.WriteAllBytes(langspath + separator + langFiles[i].name + ".txt", langFiles[i].bytes);
		}
	}

	public IEnumerator GetNewLangs()
	{
		WWW urllangs = new WWW (langsURL + "version.txt");
		yield return urllangs;
		if(!string.IsNullOrEmpty(urllangs.error)) {
			Debug.Log(urllangs.error);
		}
		else
		{
			
			string newLangVersions = urllangs.text;

			// The whole server list is compared as one string against the stored copy, and lines
			// are parsed only when the two differ.
			if(newLangVersions != GUISettingss.langsVersions) {
				// Each line of the version list is "name,version", and empty lines, such as the
				// one after a final newline, are left out. Lines are paired by index, so the server
				// list must have at least as many lines as the stored one, in the same order.
				string [] onlines = newLangVersions.Split(new char [] {'\n'}, System.StringSplitOptions.RemoveEmptyEntries);
				string [] lines = GUISettingss.langsVersions.Split(new char [] {'\n'}, System.StringSplitOptions.RemoveEmptyEntries);

				for(int i=0; i<lines.Length; i++) {

					string [] newLangInfo = onlines[i].Split(","[0]);

					string [] langInfo = lines[i].Split(","[0]);

					int newVer = int.Parse(newLangInfo[1]);
					int oldVer;

					// A stored line without a version counts as version 1, so a stored "French"
					// against a server "French,3" downloads French.txt.
					if(langInfo.Length > 1) oldVer = int.Parse(langInfo[1]);
					else oldVer = 1;

					// The file name comes from the stored line, and it is checked so that it can
					// only name a file inside langspath.
					if(newVer > oldVer && IsLangFileName(langInfo[0]))	{

						//download the new lang
						WWW www = new WWW (langsURL + langInfo[0] + ".txt");
						yield return www;
						if(!string.IsNullOrEmpty(www.error)) {
							Debug.Log(www.error);
						}
						else
						{
							byte [] theFile = www.bytes; 
							File.WriteAllBytes (langspath + separator + langInfo[0] + ".txt", theFile);
						}
					}
				}
				GUISettingss.langsVersions = newLangVersions;
				// The list is saved under "LangVersions" so that the next start compares the
				// server list against it.
				PlayerPrefs.SetString("LangVersions", newLangVersions);
			}
		}

		// This is set on both the error path and the success path, which lets StartSequence stop
		// waiting.
		getDone= true;

	}

	private static bool IsLangFileName(string name)
	{
		// This rejects an empty name, "." and "..", any character that is invalid in a file name,
		// and either slash.
		return !string.IsNullOrEmpty(name) && name != "." && name != ".."
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
			&& name.IndexOf('/') < 0 && name.IndexOf('\\') < 0;
	}

	static public IEnumerator LoadLanguage(int lang)
	{
		Hashtable newLangPack = new Hashtable();

		string filePath = langspath + separator + langNames[lang] + ".txt";
		WWW www = new WWW ("file://" + filePath);
		yield return www;
		string tex = www.text;

		string [] lines = tex.Split("\n"[0]);

		for(int i=0; i < lines.Length; i++)
		{
			if(lines[i].Contains(" = "))
			{
				// Only the text between the first and second " = " becomes the value, so "a = b =
				// c" stores key "a" with text "b".
				string Key = lines[i].Split(new string [] {" = "}, System.StringSplitOptions.None)[0];
				string Trn = lines[i].Split(new string [] {" = "}, System.StringSplitOptions.None)[1];
				Trn = Trn.Replace("#n","\n");
				// A repeated key keeps the text of its last line.
				newLangPack[Key] = Trn;
			}
		}

		// The finished table replaces the old one in a single assignment, so GetText never sees a
		// half-filled table.
		langPack = newLangPack;
		loadedLang = lang;
	}

	static public string GetText(string key)
	{
		string theText = (string)langPack[key];

		// A key with no entry returns the key itself, and only text that is found goes through the
		// Arabic fixer.
		if(theText == null) theText = key;
		else
		{
			if(langNames[loadedLang] == "Arabic") theText = ArabicSupport.ArabicFixer.Fix(theText);
		}

		return theText;
	}

	public static string HindiFixer (string originalText)
	{
		// Each space-separated word is handled on its own, and the words are joined back together
		// with single spaces.
		string[] parts = originalText.Split(' ');

		char stringToSearch = 'ि';
		string s = stringToSearch + string.Empty;

		for (int i = 0; i< parts.Length; i++)
		{
			if (parts[i].Contains(s))
			{
				char[] temp = parts[i].ToCharArray();
				// Each matching character is swapped with the one before it, which moves it one
				// place left, so "Xि" becomes "िX". The first character of a word is never moved.
				for (int j = 1; j < temp.Length; j++)
				{
					if (temp[j] == stringToSearch)
					{
						temp[j] = temp[j-1];
						temp[j-1] = stringToSearch;
					}
				}
				parts[i] = new string (temp);
			}
		}
		originalText = string.Join (" ", parts);
		return originalText;
	}
}
