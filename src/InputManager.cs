/*
 * Translates short logical control names such as "A", "LX" or "DPL" into the axis and button names
 * of Unity's Input class for the connected gamepad. SetPad chooses a mapping by calling one of the
 * Set...Pad methods, first by platform and then by the first joystick name. Those methods fill the
 * shared static name fields, which GetAxis, GetButton, GetButtonDown and GetButtonUp look up on
 * each call, so SetPad must run before any query. When the analogDpad or analogTriggers flag is
 * set, the d-pad or triggers are read by comparing an axis value with a threshold.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
	/// <summary>
	/// Input names filled by the mapping methods; a field that a mapping does not assign keeps
	/// whatever an earlier mapping stored.
	/// </summary>
	[System.NonSerialized] 
	public static string butX ;
	[System.NonSerialized] 
	public static string butY ;
	[System.NonSerialized] 
	public static string butA ;
	[System.NonSerialized] 
	public static string butB ;
	[System.NonSerialized] 
	public static string leftStickX;
	[System.NonSerialized] 
	public static string leftStickY ;
	[System.NonSerialized] 
	public static string leftStickPush ;
	[System.NonSerialized] 
	public static string rightStickX;
	[System.NonSerialized] 
	public static string rightStickY ;
	[System.NonSerialized] 
	public static string rightStickPush ;
	[System.NonSerialized] 
	public static string dPadX ;
	[System.NonSerialized] 
	public static string dPadY ;
	[System.NonSerialized] 
	public static string Dleft ;
	[System.NonSerialized] 
	public static string Dright ;
	[System.NonSerialized] 
	public static string Dup ;
	[System.NonSerialized] 
	public static string Ddown ;
	[System.NonSerialized] 
	public static string leftTop ;
	[System.NonSerialized] 
	public static string rightTop ;
	[System.NonSerialized] 
	public static string leftTrigger ;
	[System.NonSerialized] 
	public static string rightTrigger ;
	[System.NonSerialized] 
	public static string leftBottom ;
	[System.NonSerialized] 
	public static string rightBottom ;
	[System.NonSerialized] 
	public static string extraButt1 ;
	[System.NonSerialized] 
	public static string extraButt2 ;
	/// <summary>
	/// When set, the d-pad is read from the dPadX and dPadY axes with a 0.5 threshold instead of
	/// from the Dleft, Dright, Dup and Ddown buttons.
	/// </summary>
	[System.NonSerialized] 
	public static bool analogDpad;
	/// <summary>
	/// When set, SLB and SRB are read from the leftTrigger axis with a 0.7 threshold instead of
	/// from the leftBottom and rightBottom buttons.
	/// </summary>
	[System.NonSerialized] 
	public static bool analogTriggers;
	[System.NonSerialized]
	public static string gamePadName;
	/// <summary>
	/// Swaps which sign of the dPadY axis counts as up in the analog d-pad tests.
	/// </summary>
	[System.NonSerialized] 
	public static bool invertedYPad;
	
	public static bool SetPad(){
		// Cleared first so that a mapping which assigns no name leaves this empty rather than
		// keeping an earlier pad's name.
		gamePadName = string.Empty;
		string[] names = Input.GetJoystickNames();
		// Platform defaults are applied first and the name checks below run afterwards. A
		// recognized controller name therefore overrides them, and any field the second mapping
		// leaves unassigned keeps the platform mapping's value.
		if(Application.platform==RuntimePlatform.OSXEditor) SetPS3Pad();
		if(Application.platform==RuntimePlatform.OSXPlayer) SetPS3Pad();
		if(Application.platform==RuntimePlatform.WindowsPlayer) SetXBoxPad();
		if(Application.platform==RuntimePlatform.Android) SetSamsungPAD();
		if(Application.platform==RuntimePlatform.IPhonePlayer) SetMocaPad();
		
		// Only the first reported joystick name is examined. The result tells whether any joystick
		// name was returned, whether or not a mapping matched it.
		if(names.Length>0) {
			Debug.Log("Connected Controller: "+names[0]);
			if(names[0].Contains("PLAYSTATION")) SetPS3Pad();
			if(names[0].Contains("XBOX")) SetXBoxPad();
			if(names[0].Contains("Samsung")) SetSamsungPAD();
			return true;
		} else {
			Debug.Log("Controller not Connected");
			return false;
		}
	}
	
	public static float GetAxis(string axisName, int playerNumber){
		   // The Y axes of both sticks have their sign flipped; any other name, including an
		   // unknown one, returns 0. playerNumber does not change the result.
		   if(axisName=="LX") return Input.GetAxis(leftStickX);
			else if(axisName=="LY") return -Input.GetAxis(leftStickY);
			else if(axisName=="RX") return Input.GetAxis(rightStickX);
			else if(axisName=="RY") return -Input.GetAxis(rightStickY);
			else if(axisName=="LT") return Input.GetAxis(leftTrigger);
			else if(axisName=="RT") return Input.GetAxis(rightTrigger);
			else return 0;
	}

	public static bool GetButton(string buttonName, int playerNumber){
		// D-pad names are tested first. In the analog branch, a name other than the four d-pad
		// ones falls through to the button checks below. Without inversion, a dPadY value of -0.8
		// counts as DPU and 0.8 as DPD; values from -0.5 to 0.5 count as neither.
		if(analogDpad){
			float tempVal = Input.GetAxis(dPadX);
			if(buttonName=="DPL") {
				return tempVal<-0.5f;
			} else if(buttonName=="DPR") {
				return tempVal>0.5f;
			}
			tempVal = Input.GetAxis(dPadY);
			if(invertedYPad){
				if(buttonName=="DPU") {
					return tempVal>0.5f;
				} else if(buttonName=="DPD") {
					return tempVal<-0.5f;
				}
			} else {
				if(buttonName=="DPU") {
					return tempVal<-0.5f;
				} else if(buttonName=="DPD") {
					return tempVal>0.5f;
				}
			}
		} else {
			if(buttonName=="DPL") return Input.GetButton(Dleft);
			else if(buttonName=="DPR") return Input.GetButton(Dright);
			else if(buttonName=="DPU") return Input.GetButton(Dup);
			else if(buttonName=="DPD") return Input.GetButton(Ddown);
		}
		
		if(buttonName=="A") return Input.GetButton(butA);
		else if(buttonName=="X") return Input.GetButton(butX);
		else if(buttonName=="Y") return Input.GetButton(butY);
		else if(buttonName=="B") return Input.GetButton(butB);
		else if(buttonName=="SLT") return Input.GetButton(leftTop);
		else if(buttonName=="SRT") return Input.GetButton(rightTop);
		else {
			// Both triggers come from the single leftTrigger axis: SLB is pressed above 0.7 and
			// SRB below -0.7, so anything from -0.7 to 0.7 reads as released. This matches a
			// mapping in which leftTrigger and rightTrigger name the same axis.
			if(analogTriggers){
				float tempVal = Input.GetAxis(leftTrigger);
				if(buttonName=="SLB") {
					return tempVal>0.7f;
				} else if(buttonName=="SRB") {
					return tempVal<-0.7f;
				}
			} else {
				if(buttonName=="SLB") return Input.GetButton(leftBottom);
				else if(buttonName=="SRB") return Input.GetButton(rightBottom);
			}
				
			if(buttonName=="L3") return Input.GetButton(leftStickPush);
			else if(buttonName=="R3") return Input.GetButton(rightStickPush);
			else if(buttonName=="X1") return Input.GetButton(extraButt1);
			else if(buttonName=="X2") return Input.GetButton(extraButt2);
			else return false;
		}
	}
	
	/// <summary>
	/// Same dispatch order and thresholds as GetButton, and the digital names use
	/// Input.GetButtonDown. The analog d-pad and trigger tests return true on every call while the
	/// axis stays past its threshold, not only on the first.
	/// </summary>
	public static bool GetButtonDown(string buttonName, int playerNumber){
		if(analogDpad){
			float tempVal = Input.GetAxis(dPadX);
			if(buttonName=="DPL") { 
				return tempVal<-0.5f;
			} else if(buttonName=="DPR") { 
				return tempVal>0.5f;
			}
			tempVal = Input.GetAxis(dPadY);
			if(invertedYPad){
				if(buttonName=="DPU") {
					return tempVal>0.5f;
				} else if(buttonName=="DPD") {
					return tempVal<-0.5f;
				}
			} else {
				if(buttonName=="DPU") {
					return tempVal<-0.5f;
				} else if(buttonName=="DPD") {
					return tempVal>0.5f;
				}
			}
		} else {
			if(buttonName=="DPL") return Input.GetButtonDown(Dleft);
			else if(buttonName=="DPR") return Input.GetButtonDown(Dright);
			else if(buttonName=="DPU") return Input.GetButtonDown(Dup);
			else if(buttonName=="DPD") return Input.GetButtonDown(Ddown);
		}
		
		if(buttonName=="A") return Input.GetButtonDown(butA);
		else if(buttonName=="X") return Input.GetButtonDown(butX);
		else if(buttonName=="Y") return Input.GetButtonDown(butY);
		else if(buttonName=="B") return Input.GetButtonDown(butB);
		else if(buttonName=="SLT") return Input.GetButtonDown(leftTop);
		else if(buttonName=="SRT") return Input.GetButtonDown(rightTop);
		else {
			if(analogTriggers){
				float tempVal = Input.GetAxis(leftTrigger);
				if(buttonName=="SLB") {
					return tempVal>0.7f;
				} else if(buttonName=="SRB") {
					return tempVal<-0.7f;
				}
			} else {
				if(buttonName=="SLB") return Input.GetButtonDown(leftBottom);
				else if(buttonName=="SRB") return Input.GetButtonDown(rightBottom);
			}
				
			if(buttonName=="L3") return Input.GetButtonDown(leftStickPush);
			else if(buttonName=="R3") return Input.GetButtonDown(rightStickPush);
			else if(buttonName=="X1") return Input.GetButtonDown(extraButt1);
			else if(buttonName=="X2") return Input.GetButtonDown(extraButt2);
			else return false;
		}
	}
	
	// The analog d-pad directions and triggers that the last GetButtonUp call for them found pressed.
	static System.Collections.Generic.HashSet<string> analogPressed = new System.Collections.Generic.HashSet<string>();

	// An axis has no release frame of its own, so a release is the first call that finds the
	// control let go after one that found it pressed.
	static bool Released(string buttonName, bool pressed){
		// Tracking is by logical name in one static set, so calls for different players share it.
		// Trace for DPL: an axis value of -0.9 adds it and returns false; the next call at -0.1
		// removes it and returns true; a further call returns false.
		if(pressed) analogPressed.Add(buttonName);
		else if(analogPressed.Remove(buttonName)) return true;
		return false;
	}

	/// <summary>
	/// In the analog branches the press tests are those of GetButton, and a release is reported
	/// once, on the first call after the control is let go.
	/// </summary>
	public static bool GetButtonUp(string buttonName, int playerNumber){
		// A release is seen only if GetButtonUp is called for that name both while the control is
		// pressed and again afterwards; GetButton and GetButtonDown do not update the tracking
		// set.
		if(analogDpad){
			float tempVal = Input.GetAxis(dPadX);
			if(buttonName=="DPL") { 
				return Released(buttonName, tempVal<-0.5f);
			} else if(buttonName=="DPR") { 
				return Released(buttonName, tempVal>0.5f);
			}
			tempVal = Input.GetAxis(dPadY);
			if(invertedYPad){
				if(buttonName=="DPU") {
					return Released(buttonName, tempVal>0.5f);
				} else if(buttonName=="DPD") {
					return Released(buttonName, tempVal<-0.5f);
				}
			} else {
				if(buttonName=="DPU") {
					return Released(buttonName, tempVal<-0.5f);
				} else if(buttonName=="DPD") {
					return Released(buttonName, tempVal>0.5f);
				}
			}
		} else {
			if(buttonName=="DPL") return Input.GetButtonUp(Dleft);
			else if(buttonName=="DPR") return Input.GetButtonUp(Dright);
			else if(buttonName=="DPU") return Input.GetButtonUp(Dup);
			else if(buttonName=="DPD") return Input.GetButtonUp(Ddown);
		}
		
		if(buttonName=="A") return Input.GetButtonUp(butA);
		else if(buttonName=="X") return Input.GetButtonUp(butX);
		else if(buttonName=="Y") return Input.GetButtonUp(butY);
		else if(buttonName=="B") return Input.GetButtonUp(butB);
		else if(buttonName=="SLT") return Input.GetButtonUp(leftTop);
		else if(buttonName=="SRT") return Input.GetButtonUp(rightTop);
		else {
			// Same single-axis trigger split as in GetButton, with releases tracked per name
			// through Released.
			if(analogTriggers){
				float tempVal = Input.GetAxis(leftTrigger);
				if(buttonName=="SLB") {
					return Released(buttonName, tempVal>0.7f);
				} else if(buttonName=="SRB") {
					return Released(buttonName, tempVal<-0.7f);
				}
			} else {
				if(buttonName=="SLB") return Input.GetButtonUp(leftBottom);
				else if(buttonName=="SRB") return Input.GetButtonUp(rightBottom);
			}
				
			if(buttonName=="L3") return Input.GetButtonUp(leftStickPush);
			else if(buttonName=="R3") return Input.GetButtonUp(rightStickPush);
			else if(buttonName=="X1") return Input.GetButtonUp(extraButt1);
			else if(buttonName=="X2") return Input.GetButtonUp(extraButt2);
			else return false;
		}
	}
	
	/// <summary>
	/// Reads the d-pad from the fifth and sixth axes and the bottom shoulders as digital buttons 4
	/// and 5. It assigns neither leftTop/rightTop nor the Dleft/Dright/Dup/Ddown names, so those
	/// keep their earlier values.
	/// </summary>
	public static void SetSamsungPAD(){
		gamePadName = "Amazon";
		butX = "joystick button 2";
		butY = "joystick button 3" ;
		butA = "joystick button 0" ;
		butB = "joystick button 1" ;
		leftStickX = "X axis";
		leftStickY = "Y axis";
		leftStickPush = "joystick button 8" ;
		rightStickX = "3rd axis";
		rightStickY = "4th axis";
		rightStickPush = "joystick button 9" ;
		analogDpad = true;
		invertedYPad = false;
		dPadX = "5th axis";
		dPadY = "6th axis";
		analogTriggers = false;
		leftBottom = "joystick button 4";
		rightBottom = "joystick button 5";
		extraButt1 = "joystick button 10";
		extraButt2 = "joystick button 11";
	}
		
	/// <summary>
	/// Fully digital mapping: the d-pad and both shoulder rows are plain buttons, so GetButton and
	/// its variants use Input button calls and no d-pad or trigger thresholds apply.
	/// </summary>
	public static void SetPS3Pad(){
		gamePadName = "PlayStation";
		butX = "joystick button 15";
		butY = "joystick button 12" ;
		butA = "joystick button 14" ;
		butB = "joystick button 13" ;
		leftStickX = "X axis";
		leftStickY = "Y axis";
		leftStickPush = "joystick button 1" ;
		rightStickX = "3rd axis";
		rightStickY = "4th axis";
		rightStickPush = "joystick button 2" ;
		analogDpad = false;
		invertedYPad = false;
		Dleft = "joystick button 7";
		Dright = "joystick button 5";
		Dup = "joystick button 4";
		Ddown = "joystick button 6";
		leftTop = "joystick button 10";
		rightTop = "joystick button 11";
		analogTriggers = false;
		leftBottom = "joystick button 8";
		rightBottom = "joystick button 9";
		extraButt1 = "joystick button 0";
		extraButt2 = "joystick button 3";
	}
	
	/// <summary>
	/// Reads the d-pad from the sixth and seventh axes with the Y sign inverted. Both trigger names
	/// point at the third axis, so the sign split in GetButton separates SLB from SRB. leftBottom
	/// and rightBottom are not assigned.
	/// </summary>
	public static void SetXBoxPad(){
		gamePadName = "XBox";
		butX = "joystick button 2";
		butY = "joystick button 3" ;
		butA = "joystick button 0" ;
		butB = "joystick button 1" ;
		leftStickX = "X axis";
		leftStickY = "Y axis";
		leftStickPush = "joystick button 8" ;
		rightStickX = "4rd axis";
		rightStickY = "5th axis";
		rightStickPush = "joystick button 9" ;
		analogDpad = true;
		invertedYPad = true;
		dPadX = "6th axis";
		dPadY = "7th axis";
		leftTop = "joystick button 4";
		rightTop = "joystick button 5";
		analogTriggers = true;
		leftTrigger = "3rd axis";
		rightTrigger = "3rd axis";
		extraButt1 = "joystick button 6";
		extraButt2 = "joystick button 7";
	}
	
	/// <summary>
	/// Uses the same face, stick and d-pad buttons as SetPS3Pad, but puts the top shoulders on
	/// buttons 8 and 9 and the bottom ones on 10 and 11. It does not set gamePadName, invertedYPad,
	/// analogTriggers or the extra buttons, so those keep their earlier values; gamePadName stays
	/// empty after SetPad unless a name-based mapping follows.
	/// </summary>
	public static void SetMocaPad(){
		butX = "joystick button 15";
		butY = "joystick button 12" ;
		butA = "joystick button 14" ;
		butB = "joystick button 13" ;
		leftStickX = "X axis";
		leftStickY = "Y axis";
		leftStickPush = "joystick button 1" ;
		rightStickX = "3rd axis";
		rightStickY = "4th axis";
		rightStickPush = "joystick button 2" ;
		analogDpad = false;
		Dleft = "joystick button 7";
		Dright = "joystick button 5";
		Dup = "joystick button 4";
		Ddown = "joystick button 6";
		leftTop = "joystick button 8";
		rightTop = "joystick button 9";
		leftBottom = "joystick button 10";
		rightBottom = "joystick button 11";
	}
}
