/*
 * Plays the intro sound while it restores saved settings and checks the stored email and key code,
 * then moves on to the next scene. Start marks mobile platforms, resets the version fields and
 * starts the InitializeGame coroutine. The coroutine loads player preferences and picks a
 * language. If the stored key code matches a generated password, it validates the code against the
 * subscription, pay-per-play or per-game server. It then sets the shared static flags in GUIAbout
 * and the message shown by OnGUI, and finally sets allchecks. Update waits for the sound to end
 * and for allchecks before loading "About" or "Game", or forces that choice after fifteen seconds.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class PlayIntroSound : MonoBehaviour
{
	public GUIStyle CustomText;
	/// <summary>
	/// Message drawn by OnGUI. Later assignments in InitializeGame overwrite earlier ones, so the
	/// last matching case is the one shown.
	/// </summary>
	string messageString = string.Empty;
	/// <summary>
	/// Last server reply after parsing, or "Error" when the request failed.
	/// </summary>
	string theresult;
	
  /// <summary>
  /// Static fields stay alive across scene loads, so other scenes can read them after this one
  /// loads "Game" or "About".
  /// </summary>
  public static string theemail = string.Empty;
  public static string thecode = string.Empty; 
  public static string publishedversion;
  public static string gameversion = "5.1.0.0"; 
  public static string mayorversion; 
  public static string publmayorversion;
  public static string gameNameKEY = "Tico"; 
  public static string gameNameURL = "Tico"; 
  public static string gameNameZIP = "Tico"; 
  public static bool allchecks;
  public GUISkin skinrest;
  public AppStore appStore;

  public static bool mobile;
  
  public void Awake()
  {
    // Store values 1 through 5 turn on GUIAbout.unibill. 0 and anything above 5 turn it off.
    if ((int)appStore>0 && (int)appStore<6)
      GUIAbout.unibill = true;
    else GUIAbout.unibill = false;
    GUIAbout.appStore = appStore;
  }

  public void Start()
  {
	if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) mobile = true;

    // Resets the local versions each start. InitializeGame copies them into the published fields,
    // which only the website check replaces.
    gameversion = "5.1.0.0"; 
    mayorversion = "15";
    allchecks = false;
	GUISettingss.gamePad = InputManager.SetPad();
    StartCoroutine(InitializeGame());
  }
	
  public IEnumerator InitializeGame()
  {
    // Starts the intro sound if it is not already playing. Update uses the end of this sound as
    // its signal to leave the scene.
    if (!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();

    publishedversion = gameversion;
    publmayorversion = mayorversion;

    GUIAbout.coincharged = false;

    theemail = string.Empty;
    thecode = string.Empty;
    
    // OPTION: Load Saved Options
	GUISettingss.volumeFX = PlayerPrefs.GetFloat("VolumeFX",1f);
	GUISettingss.volumeBG = PlayerPrefs.GetFloat("VolumeBG",0.5f);
	  GUISettingss.selectionLevel = PlayerPrefs.GetInt("Level",1);
	GUISettingss.showInstructions = (PlayerPrefs.GetInt("ShowInstructions",1)==1);
	GUISettingss.showControls = (PlayerPrefs.GetInt("ShowControls",1)==1);
	GUISettingss.relaxMode = (PlayerPrefs.GetInt("RelaxMode",0)==1);
	GUISettingss.counterRotation = (PlayerPrefs.GetInt("CounterRotation",0)==1);
	GUISettingss.classicGame = (PlayerPrefs.GetInt("ClassicGame",0)==1);
	GUISettingss.username = PlayerPrefs.GetString("Username","Username");
	GUISettingss.slideControl = (PlayerPrefs.GetInt("SlideControl",0)==1);

    Analytiks.runs = PlayerPrefs.GetInt("Runs", 0);
    // Adds one to the launch count and saves it straight away, so it counts each start of this
    // scene.
    Analytiks.runs++;
    PlayerPrefs.SetInt("Runs", Analytiks.runs);
    Analytiks.totalsessions = PlayerPrefs.GetInt("TotalSessions",0);
    
    // Language index defaults to 0, or 5 for TresDm. A system language found in
    // LanguageManager.langNames replaces it, with the last match winning, and a saved "Language"
    // preference overrides both.
    int idioma = 0;
    if (appStore == AppStore.TresDm) idioma = 5;
    string cSystemLang = Application.systemLanguage.ToString();
    for (int i=0;i<LanguageManager.langNames.Length;i++)
      if (LanguageManager.langNames[i]==cSystemLang)
        idioma = i;
    GUISettingss.defaultLanguage = PlayerPrefs.GetInt("Language",idioma);
    
    // LANGUAGES VERSIONS
    string defaultversions = "Arabic,1\nChinese,1\nEnglish,1\nFrench,1\nGerman,1\nHindi,1\nItalian,1\nJapanese,1\nKorean,1\nPortuguese,1\nRussian,1\nSpanish,1";
    GUISettingss.langsVersions = PlayerPrefs.GetString("LangVersions",defaultversions);
    // A saved list shorter than 50 characters is treated as unusable and replaced by the
    // twelve-line default.
    if (GUISettingss.langsVersions.Length<50) GUISettingss.langsVersions = defaultversions;
    if (GUISettingss.langsVersions == null) GUISettingss.langsVersions = defaultversions;

		// LOAD SITE VARIABLES
		theemail = PlayerPrefs.GetString("Email", string.Empty);
		thecode = PlayerPrefs.GetString("KeyCode", string.Empty);
    yield return new WaitForSeconds(1*Time.timeScale);
	// Only an email longer than six characters triggers validation. Otherwise the else branch at
	// the end just locks the game.
	if (theemail.Length > 6)
	  {
	  string[] macAddresses;
	  // On mobile the list has one null entry, so Containss never matches, and only
	  // SystemInfo.deviceUniqueIdentifier can match the reply.
	  if (mobile) macAddresses = new string[1];
	  else macAddresses = MacFinder.GetMacAddress();
	  string laversiondevalidacion = null;
	  string estaexpirado = null;
	  // The key code is checked against passwords for "Subscription", then "PayPerPlay", then
	  // gameNameKEY. The first match chooses which server is asked.
	  if (GUIAbout.generatePassword(theemail,"Subscription") == thecode)
	    {
	    WWWForm form = new WWWForm();
	    form.AddField("id","null");
	    form.AddField("Key", thecode);
	    WWW www = new WWW(GUIAbout.thesaddress, form);
	    yield return www;
	    if (!string.IsNullOrEmpty(www.error)) theresult = "Error";
	    else
	      {
	      theresult = www.text;
	      if (theresult!=null && theresult != string.Empty)
	        {
	        // Parses a reply such as "x<br>ID<br>D<br>VALID". Removing "<br" leaves
	        // "x>ID>D>VALID", and splitting on '>' gives [x, ID, D, VALID]: the device id, the
	        // validation value and the state.
	        theresult = theresult.Replace("<br",string.Empty);
	        string[] separadores = theresult.Split(">"[0]);
	        theresult = separadores[1];
	        laversiondevalidacion = separadores[2];
	        estaexpirado = separadores[3];
	        }
	      }
	    // Retries once, only when the reply text was null. The request starts immediately, and the
	    // coroutine also waits two seconds before yielding on it.
	    if (theresult==null)
	      {
	      www = new WWW(GUIAbout.thesaddress, form);
	      yield return new WaitForSeconds(2*Time.timeScale);
	      yield return www;
	      if (!string.IsNullOrEmpty(www.error)) theresult = "Error";
	      else
	        {
	        theresult = www.text;
	        if (theresult!=null && theresult != string.Empty)
	          {
	          theresult = theresult.Replace("<br",string.Empty);
	          string[] separadores = theresult.Split(">"[0]);
	          theresult = separadores[1];
	          laversiondevalidacion = separadores[2];
	          estaexpirado = separadores[3];
		      }
	        }
	      }
	    if (theresult==string.Empty) messageString = LanguageManager.GetText("IntroNotRegistered");
	    if (theresult=="Error") messageString = LanguageManager.GetText("IntroValidate");
		// A reply naming this machine counts only with a state of "EXPIRED" or "VALID". VALID
		// unlocks and keeps the second field as the expiration.
		if (Containss(macAddresses,theresult.ToUpper()) || theresult==SystemInfo.deviceUniqueIdentifier)
		if (estaexpirado=="EXPIRED") messageString = LanguageManager.GetText("IntroExpired");
	    if (Containss(macAddresses,theresult.ToUpper()) || theresult==SystemInfo.deviceUniqueIdentifier)
		if (estaexpirado=="VALID")
			{
		    GUIAbout.unlocked = true;
		    GUIAbout.expiration = laversiondevalidacion;
		    }
	    // A reply that is some other non-empty device id, and not "Unassigned", means the code is
	    // registered to another computer.
	    if (theresult!=null)
	      if (theresult!="Error")
	        if (!Containss(macAddresses,theresult.ToUpper()))
	          if (theresult != SystemInfo.deviceUniqueIdentifier)
	            if (theresult!=string.Empty)
	              if (theresult!="Unassigned")
	                messageString = LanguageManager.GetText("IntroComputer");
	    Debug.Log("Subscription Unlocked: "+GUIAbout.unlocked);
	    }
	  else 
	  {
	  GUIAbout.koins = 0;
	  int monedas = 0;
	  // Pay-per-play replies carry a coin count in the third field, parsed as an int.
	  if (GUIAbout.generatePassword(theemail,"PayPerPlay") == thecode)
	  {
	    WWWForm form = new WWWForm();
	    form.AddField("id","null");
	    form.AddField("Key", thecode);
	    WWW www = new WWW(GUIAbout.thepaddress, form);
	    yield return www;
	    if (!string.IsNullOrEmpty(www.error)) theresult = "Error";
	    else
	      {
	      theresult = www.text;
	      if (theresult!=null && theresult != string.Empty)
	        {
	        theresult = theresult.Replace("<br",string.Empty);
	        string[] separadores = theresult.Split(">"[0]);
	        theresult = separadores[1];
	        monedas = int.Parse(separadores[2]);
	        }
	      }
	    if (theresult==null)
		    {
		    www = new WWW(GUIAbout.thepaddress, form);
		    yield return new WaitForSeconds(2*Time.timeScale);
		    yield return www;
	        if (!string.IsNullOrEmpty(www.error)) theresult = "Error";
	        else
	        {
	        theresult = www.text;
	        if (theresult!=null && theresult != string.Empty)
	          {
	          theresult = theresult.Replace("<br",string.Empty);
	          string[] separadores = theresult.Split(">"[0]);
	          theresult = separadores[1];
	          monedas = int.Parse(separadores[2]);
		      }
	        }
		    }
		  if (theresult == string.Empty) messageString = LanguageManager.GetText("IntroNotRegistered");
		  if (theresult == "Error") messageString = LanguageManager.GetText("IntroCoinsValidate");
		  if (Containss(macAddresses,theresult.ToUpper()) || theresult==SystemInfo.deviceUniqueIdentifier)
		    {
		    GUIAbout.koins = monedas;
		    // A matching device with fewer than one coin gets the finished message, and koins is
		    // set to 0.
		    if (monedas<1) 
		      {
              messageString = LanguageManager.GetText("IntroCoinsFinished");
		      GUIAbout.koins = 0;
		      }
		    }
	    if (theresult!=null)
	      if (theresult!="Error")
	        if (!Containss(macAddresses,theresult.ToUpper()))
	          if (theresult != SystemInfo.deviceUniqueIdentifier)
	            if (theresult!=string.Empty)
	              if (theresult!="Unassigned")
	                messageString = LanguageManager.GetText("IntroComputer");
	    Debug.Log("Koins Unlocked: "+GUIAbout.koins);
	    }
	  else
	  if (GUIAbout.generatePassword(theemail,gameNameKEY) != thecode) 
	    {
	    GUIAbout.unlocked = false;
	    if (!GUIAbout.unibill)
	      messageString = LanguageManager.GetText("IntroEmailKeyCode");
	    }
	  else if (Application.platform == RuntimePlatform.OSXDashboardPlayer)
	    GUIAbout.unlocked = true;
	  else
	    {
	    WWWForm form = new WWWForm();
	    form.AddField("id","null");
	    form.AddField("Game",gameNameKEY);
	    form.AddField("Key", thecode);
	    WWW www = new WWW(GUIAbout.themaddress, form);
	    yield return www;
	    if (!string.IsNullOrEmpty(www.error)) theresult = "Error";
	    else theresult = www.text;
	    if (theresult==null)
		    {
		    www = new WWW(GUIAbout.themaddress, form);
		    yield return new WaitForSeconds(2*Time.timeScale);
		    yield return www;
	        if (!string.IsNullOrEmpty(www.error)) theresult = "Error";
	        else theresult = www.text;
		    }
		  if (theresult==string.Empty) 
		    {
		    messageString = LanguageManager.GetText("IntroNotRegistered");
		    GUIAbout.unlocked = false;
		    }
		  // A failed request unlocks rather than locks, so a network error does not block a player
		  // whose key already matched locally.
		  if (theresult=="Error")  GUIAbout.unlocked = true;
		  if (Containss(macAddresses,theresult.ToUpper()) || theresult==SystemInfo.deviceUniqueIdentifier) GUIAbout.unlocked = true;
	      if (theresult!=null)
	        if (theresult!="Error")
	          if (!Containss(macAddresses,theresult.ToUpper()))
	            if (theresult != SystemInfo.deviceUniqueIdentifier)
	              if (theresult!=string.Empty)
	                if (theresult!="Unassigned")
	  		          {
	                  messageString = LanguageManager.GetText("IntroComputer");
				      GUIAbout.unlocked=false;
				      }
	    }
	  }
      }
    else 
    {
    GUIAbout.unlocked = false;
    }
    
//PUBLISHED VERSION and MAYOR VERSION
    if (appStore == AppStore.WebSite)
    {
    WWW www2 = new WWW("http://www.gamesite.example/"+gameNameURL+"/downloads/version.txt");
    yield return www2;
    if (string.IsNullOrEmpty(www2.error)) publishedversion = www2.text;
    www2 = new WWW("http://www.gamesite.example/"+gameNameURL+"/downloads/mayorversion.txt");
    yield return www2;
    if (string.IsNullOrEmpty(www2.error)) publmayorversion = www2.text;
    }

    // Tells Update that validation has finished.
    allchecks = true;
    yield return null;
  }
  
  public void OnGUI()
  {
  int theWidth = Screen.width;
  int theHeight = Screen.height;
	// On screens narrower than widthLimit, the GUI is drawn at widthLimit width and scaled down.
	// For example, with a limit of 800 on a 400x300 screen the scale is 0.5, theWidth is 800 and
	// theHeight is 600.
	if (Screen.width<GUISettingss.widthLimit) 
    {
	GUI.matrix = Matrix4x4.TRS(Vector3.zero,Quaternion.AngleAxis(0,new Vector3(0,1,0)),new Vector3(1f*Screen.width/GUISettingss.widthLimit,1f*Screen.width/GUISettingss.widthLimit,1));
	theWidth = GUISettingss.widthLimit;
	theHeight = GUISettingss.widthLimit*Screen.height/Screen.width;
    }
	GUI.skin = skinrest;
	GUI.skin.label.alignment = TextAnchor.UpperCenter;
	GUI.Label(new Rect(theWidth/2-200,theHeight*0.1f,400,50), messageString);
	GUI.skin.label.alignment = TextAnchor.UpperLeft;

	if (appStore == AppStore.WebSite)
	if (publmayorversion != mayorversion)
	  if (GUI.Button(new Rect(theWidth/2-130,theHeight-80,260,60), LanguageManager.GetText("Download New Version")))
		{
		if (Application.platform == RuntimePlatform.OSXPlayer)
		  Application.OpenURL("http://www.gamesite.example/"+gameNameURL+"/downloads/MacOSX/"+gameNameZIP+".zip");
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		  Application.OpenURL("http://www.gamesite.example/"+gameNameURL+"/downloads/Windows/"+gameNameZIP+".zip");
		if (Application.platform == RuntimePlatform.LinuxPlayer)	  
		  Boo.Lang.Builtins.shell("xdg-open", "http://www.gamesite.example/"+gameNameURL+"/downloads/Linux/"+gameNameZIP+".zip");
		}
  }
  
  public void Update()
  {
  // The else pairs with the TresDm check, so once the sound ends and both flags are set, a locked
  // TresDm build goes to "About" and every other case goes to "Game". This runs every frame until
  // the level changes.
  if (!GetComponent<AudioSource>().isPlaying) 
    if (allchecks)
      if (LanguageManager.allDone)
        if (appStore==AppStore.TresDm && !GUIAbout.unlocked) 
          Application.LoadLevel("About");
        else 
          Application.LoadLevel("Game");
  // After fifteen seconds scaled by timeScale, it stops waiting. The unlock is recomputed only
  // from the local gameNameKEY password, and the same scene choice is made.
  if (Time.time > 15*Time.timeScale)
      {
      GUIAbout.unlocked = false;
      if (theemail.Length > 6)
        {
        string thepassword = GUIAbout.generatePassword(theemail,gameNameKEY);
        if (thepassword == thecode) GUIAbout.unlocked = true;
        }
      else GUIAbout.unlocked = false;
      if (appStore==AppStore.TresDm && !GUIAbout.unlocked)
        Application.LoadLevel("About");
      else Application.LoadLevel("Game");
      }
  }
  
  /// <summary>
  /// Linear scan that returns true if any element equals the word, and false for an empty array. It
  /// keeps scanning after a match.
  /// </summary>
  public bool Containss(string[] arreglo, string palabra)
    {
    bool resultado = false;
    for (int i=0;i<arreglo.Length;i++)
      if (arreglo[i]==palabra)
      resultado = true;
    return resultado;
    }
  
}
