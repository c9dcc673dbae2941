/*
 * Checks the input layer through the Engine calls: which controller map a platform and joystick
 * name choose, how raw axes and buttons read as named buttons with their down and up edges, and
 * how a hovered menu letter animates.
 */
using UnityEngine;
using Xunit;

public class ControlTests : Run
{
	[Fact]
	public void ControllersMapByPlatformThenByTheFirstJoystickName ()
	{
		Engine.Boot("About");
		Application.platform = RuntimePlatform.WindowsPlayer;
		// With no joystick on Windows, SetPad reports false, yet the XBox map is still the one in
		// use.
		Assert.False(InputManager.SetPad());
		Assert.Equal("XBox", InputManager.gamePadName);
		Assert.False(InputManager.GetButtonUp("DPL", 1));
		// Under that map, -1 on the 6th and 7th axes reads as DPL and DPD, and -0.5 on the Y axis
		// reads as LY 0.5, so that axis is inverted.
		Engine.Hold("6th axis", -1);
		Engine.Hold("7th axis", -1);
		Engine.Hold("Y axis", -0.5f);
		Engine.Hold("joystick button 0");
		Engine.Step(1);
		Assert.True(InputManager.GetButton("DPL", 1));
		Assert.False(InputManager.GetButton("DPR", 1));
		Assert.True(InputManager.GetButton("DPD", 1));
		Assert.Equal(0.5f, InputManager.GetAxis("LY", 1));
		Assert.True(InputManager.GetButtonDown("A", 1));
		Assert.False(InputManager.GetButtonUp("DPL", 1));
		Engine.Step(1);
		// Down holds for one frame only, and after release both the button and the axis-made DPL
		// report up.
		Assert.False(InputManager.GetButtonDown("A", 1));
		Engine.Release();
		Engine.Step(1);
		Assert.True(InputManager.GetButtonUp("A", 1));
		Assert.True(InputManager.GetButtonUp("DPL", 1));

		Application.platform = RuntimePlatform.LinuxPlayer;
		// A PS3 name on Linux picks the PlayStation map, where button 7 is DPL and not A.
		Engine.Joysticks("Sony PLAYSTATION(R)3 Controller");
		Assert.True(InputManager.SetPad());
		Assert.Equal("PlayStation", InputManager.gamePadName);
		Engine.Hold("joystick button 7");
		Engine.Step(1);
		Assert.True(InputManager.GetButton("DPL", 1));
		Assert.False(InputManager.GetButton("A", 1));
	}

	[Fact]
	public void TheTriggerAxesReadTheTriggers ()
	{
		Engine.Boot("About");
		// Both triggers read the one 3rd axis, so 0.8 shows on LT and RT alike.
		InputManager.SetXBoxPad();
		Engine.Hold("3rd axis", 0.8f);
		Engine.Step(1);
		Assert.Equal(0.8f, InputManager.GetAxis("LT", 1));
		Assert.Equal(0.8f, InputManager.GetAxis("RT", 1));
	}

	[Fact]
	public void AHoveredLetterEasesToWhiteTurnsOnceAndEasesBack ()
	{
		StartGame();
		GameObject letter = null;
		foreach (GameObject g in Engine.sceneObjects) if (g.name == "P") letter = g;
		Material material = letter.GetComponent<MeshRenderer>().materials[0];
		// After one second the letter is fully white and mid-turn, and by four seconds it has
		// ended one turn at 360; two seconds off hover bring red back to half or less.
		Engine.Hover("P");
		Engine.Wait(1);
		Assert.True(material.color.r > 0.99f);
		Assert.InRange(letter.transform.eulerAngles.y, 1, 359);
		Engine.Wait(3);
		Assert.Equal(360, letter.transform.eulerAngles.y);
		Engine.Hover(null);
		Engine.Wait(2);
		Assert.True(material.color.r < 0.51f);
	}
}
