/*
 * Draws the options screen with Unity's immediate-mode GUI and keeps the chosen settings in public
 * static fields that other classes read and write. OnGUI runs on every GUI event. Each pass it
 * recomputes the layout size, shows sliders and toggles bound to those statics, offers a download
 * button when two version fields in PlayIntroSound differ, and draws a row of twelve flag buttons
 * that set defaultLanguage. Start must run before OnGUI so that isMobile and prevLang are set. A
 * language change is found by comparing with prevLang and starts LanguageManager.LoadLanguage as a
 * coroutine.
 */
using UnityEngine;

public class GUISettingss : MonoBehaviour {

	[System.NonSerialized]
	public static float volumeFX	  	= 1.0f;
	[System.NonSerialized]
	public static float volumeBG	  	= 0.5f;
	[System.NonSerialized]
	public static bool relaxMode;
	[System.NonSerialized]
	public static bool counterRotation;
	[System.NonSerialized]
	public static bool classicGame;
	
	[System.NonSerialized]
	public static int selectionLevel	= 1;
	[System.NonSerialized]
	public static bool startNewGame		= true;
	[System.NonSerialized]
	public static bool showInstructions = true;
	[System.NonSerialized]
	public static bool slideControl;
	[System.NonSerialized]
	public static bool showControls = true;
	[System.NonSerialized]
	public static bool lite;
		
	public	GUISkin skintop;
	public	GUISkin skinmiddle;
	public	GUISkin skinbottom;
	public	GUISkin skinrest;
	
	/// <summary>
	/// Size of the layout area in GUI units, recomputed at the start of every OnGUI; it equals the
	/// screen size unless the scaled branch replaces it.
	/// </summary>
	private int maxwidth;
	private int maxheight;
	
	[System.NonSerialized]
	public  static int defaultLanguage = 0;
	[System.NonSerialized]
	public  static int widthLimit = 1280;
	[System.NonSerialized]
	public  static string username = string.Empty;	
	[System.NonSerialized]
	public  static string langsVersions;

	/// <summary>
	/// One skin per flag button; OnGUI indexes entries 0 through 11, so the array needs at least
	/// twelve elements.
	/// </summary>
	public GUISkin[] skinFlags;
	/// <summary>
	/// Language seen on the previous OnGUI pass; it is seeded in Start so the starting language
	/// does not trigger a load.
	/// </summary>
	private int prevLang;
	
	private bool isMobile = false;
	
	public void  Start (){
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) isMobile = true;
		prevLang = defaultLanguage;
	}
	
	[System.NonSerialized] 
	public static bool gamePad;
	
	public void  OnGUI (){
		maxwidth = Screen.width;
		maxheight = Screen.height;
		
		// Narrow screens and all mobile screens are laid out in a virtual width of widthLimit and
		// scaled by Screen.width/widthLimit, which is below 1 on narrow screens and above 1 on a
		// mobile screen wider than the limit. For a 640x480 screen: scale 0.5, maxwidth 1280,
		// maxheight 1280*480/640 = 960, so the layout keeps the screen's aspect ratio.
		if(Screen.width <  widthLimit || isMobile){
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.AngleAxis (0, new Vector3 (0, 1, 0)), new Vector3 (1.0f*Screen.width/widthLimit, 1.0f*Screen.width/widthLimit, 1)); 
			maxwidth = widthLimit;
			maxheight = widthLimit*Screen.height/Screen.width;
		}
		
		GUI.skin = skinrest;
			
		GUI.Label (new Rect (maxwidth/2-300, maxheight/2-150, 200, 40), LanguageManager.GetText("Difficulty Level")+" "+selectionLevel);
		// The cast truncates, so 9.7 becomes 9, and level 10 is reached only at the right end of
		// the slider.
		selectionLevel = (int)GUI.HorizontalSlider (new Rect (maxwidth/2-300, maxheight/2-100, 200, 40), selectionLevel, 1.0f, 10.0f);
		
		GUI.Label (new Rect (maxwidth/2-300, maxheight/2-50, 200, 40), LanguageManager.GetText("Sounds Volume"));
		volumeFX = GUI.HorizontalSlider (new Rect (maxwidth/2-300, maxheight/2-000, 200, 40), volumeFX, 0, 1.0f);
		
		GUI.Label (new Rect (maxwidth/2-300, maxheight/2+50, 200, 40), LanguageManager.GetText("Music Volume"));
		volumeBG = GUI.HorizontalSlider (new Rect (maxwidth/2-300, maxheight/2+100, 200, 40), volumeBG, 0, 1.0f);
		
		classicGame = GUI.Toggle (new Rect (maxwidth/2+100, maxheight/2-150, 300, 60), classicGame, LanguageManager.GetText("Classic Mode"));
		counterRotation = GUI.Toggle (new Rect (maxwidth/2+100, maxheight/2-70, 300, 60), counterRotation, LanguageManager.GetText("Counter Rotation"));
		relaxMode = GUI.Toggle (new Rect (maxwidth/2+100, maxheight/2+10, 300, 60), relaxMode, LanguageManager.GetText("Relax Mode"));
		showInstructions = GUI.Toggle (new Rect (maxwidth/2+100, maxheight/2+90, 300, 60), showInstructions, LanguageManager.GetText("Show Instructions"));
		// On mobile with slide control off, Show Controls is offered and showInstructions is
		// forced false on every pass, overriding the toggle drawn above it.
		if(isMobile) {
			slideControl = GUI.Toggle (new Rect (maxwidth/2+100, maxheight/2+180, 300, 60), slideControl, "Slide Control");
			if(!slideControl) {
				showControls = GUI.Toggle (new Rect (maxwidth/2-300, maxheight/2+180, 300, 60), showControls, "Show Controls");
				showInstructions = false;
			}
		}
		
		GUI.skin = skinrest;
		
		// The button shows when PlayIntroSound's two version fields differ and neither
		// GUIAbout.unibill nor PlayIntroSound.mobile is set. Each desktop platform opens its own
		// archive link; on Linux the link is passed to xdg-open through a shell call.
		if(PlayIntroSound.publmayorversion != PlayIntroSound.mayorversion && !GUIAbout.unibill && !PlayIntroSound.mobile){
			if(GUI.Button(new Rect(maxwidth/2-130,maxheight-140,260,60), LanguageManager.GetText("Download New Version"))){
				if(Application.platform==RuntimePlatform.OSXPlayer) Application.OpenURL("http://downloads.example/Tico/downloads/MacOSX/Tico.zip");
				if(Application.platform==RuntimePlatform.WindowsPlayer) Application.OpenURL("http://downloads.example/Tico/downloads/Windows/Tico.zip");
				if(Application.platform==RuntimePlatform.LinuxPlayer) Boo.Lang.Builtins.shell("xdg-open", "http://downloads.example/Tico/downloads/Linux/Tico.zip");
			}
		}
		
		// Each flag is a one-cell SelectionGrid offset by its index k. It receives
		// defaultLanguage-k and returns that value unchanged unless clicked, when it returns 0, so
		// adding k back either keeps the language or sets it to k. With language 3, grid 5 gets -2
		// and yields 5+(-2)=3; a click on it yields 5.
		GUI.skin = skinFlags[0];	
		defaultLanguage = GUI.SelectionGrid (new Rect (maxwidth/2-360, maxheight-60, 60, 60), defaultLanguage, new string[]{""}, 1);
		
		GUI.skin = skinFlags[1];	
		defaultLanguage = 1+GUI.SelectionGrid (new Rect (maxwidth/2-300, maxheight-60, 60, 60), defaultLanguage-1, new string[]{""}, 1);
		
		GUI.skin = skinFlags[2];	
		defaultLanguage = 2+GUI.SelectionGrid (new Rect (maxwidth/2-240, maxheight-60, 60, 60), defaultLanguage-2, new string[]{""}, 1);
		
		GUI.skin = skinFlags[3];	
		defaultLanguage = 3+GUI.SelectionGrid (new Rect (maxwidth/2-180, maxheight-60, 60, 60), defaultLanguage-3, new string[]{""}, 1);
		
		GUI.skin = skinFlags[4];	
		defaultLanguage = 4+GUI.SelectionGrid (new Rect (maxwidth/2-120, maxheight-60, 60, 60), defaultLanguage-4, new string[]{""}, 1);
		
		GUI.skin = skinFlags[5];	
		defaultLanguage = 5+GUI.SelectionGrid (new Rect (maxwidth/2-60, maxheight-60, 60, 60), defaultLanguage-5, new string[]{""}, 1);
		
		GUI.skin = skinFlags[6];	
		defaultLanguage = 6+GUI.SelectionGrid (new Rect (maxwidth/2-0, maxheight-60, 60, 60), defaultLanguage-6, new string[]{""}, 1);
		
		GUI.skin = skinFlags[7];	
		defaultLanguage = 7+GUI.SelectionGrid (new Rect (maxwidth/2+60, maxheight-60, 60, 60), defaultLanguage-7, new string[]{""}, 1);
		
		GUI.skin = skinFlags[8];	
		defaultLanguage = 8+GUI.SelectionGrid (new Rect (maxwidth/2+120, maxheight-60, 60, 60), defaultLanguage-8, new string[]{""}, 1);
		
		GUI.skin = skinFlags[9];	
		defaultLanguage = 9+GUI.SelectionGrid (new Rect (maxwidth/2+180, maxheight-60, 60, 60), defaultLanguage-9, new string[]{""}, 1);
		
		GUI.skin = skinFlags[10];	
		defaultLanguage = 10+GUI.SelectionGrid (new Rect (maxwidth/2+240, maxheight-60, 60, 60), defaultLanguage-10, new string[]{""}, 1);
		
		GUI.skin = skinFlags[11];	
		defaultLanguage =11+ GUI.SelectionGrid (new Rect (maxwidth/2+300, maxheight-60, 60, 60), defaultLanguage-11, new string[]{""}, 1);
		
		// Comparing with prevLang starts LoadLanguage once per change rather than on every GUI
		// event.
		if(defaultLanguage!=prevLang)
			StartCoroutine(LanguageManager.LoadLanguage(defaultLanguage));
		prevLang = defaultLanguage;
	}
}
