/*
 * Works the pause menu by clicking where its controls were drawn, checks that the settings take
 * effect and come back after a new intro, and checks the touch areas of the play screen.
 */
using UnityEngine;
using System.Linq;
using Xunit;

public class SettingsTests : Run
{
	static void ClickAt ((string kind, string text, Rect rect) control, float across)
	{
		// Clicks the given fraction across the control at its middle height, then steps one frame
		// so the click is handled.
		Engine.Click(control.rect.x + control.rect.width * across, control.rect.y + control.rect.height / 2);
		Engine.Step(1);
	}

	[Fact]
	public void EscapeShowsTheSettingsWhoseChangesAreSavedOnCloseAndLoadedByTheNextIntro ()
	{
		StartGame();
		Assert.False(Drew("Classic Mode"));
		Play("hold 1 Escape\nframes 1");
		Assert.True(Manager.paused);
		ClickOn("Classic Mode");
		Assert.True(GUISettingss.classicGame);
		// Three quarters along the first slider gives level 7, which the next game uses as its
		// fall speed.
		ClickAt(Engine.drawn.First(d => d.kind == "Slider"), 0.75f);
		Assert.Equal(7, GUISettingss.selectionLevel);
		ClickAt(Engine.drawn.Where(d => d.kind == "Slider").Last(), 0.2f);
		Assert.Equal(0.2f, GUISettingss.volumeBG, 2);
		// The music takes the new volume one frame later.
		Engine.Step(1);
		Assert.Equal(0.2f, ((Manager)Object.FindObjectOfType(typeof(Manager))).music.volume, 2);
		// The middle of the second selection grid switches to the language whose file holds Mode
		// classique.
		ClickAt(Engine.drawn.Where(d => d.kind == "SelectionGrid").ElementAt(1), 0.5f);
		Engine.Step(2);
		Assert.Equal("Mode classique", LanguageManager.GetText("Classic Mode"));
		Play("hold 1 Escape\nframes 1");
		Assert.False(Manager.paused);
		Assert.False(Drew("Mode classique"));

		// The second intro runs in the same home folder, so the saved settings are read back.
		StartGame();
		Assert.Equal(7, GUISettingss.selectionLevel);
		Assert.True(Manager.isClassic);
		Assert.Equal(7, Manager.fallSpeed);
		Assert.Equal(0.2f, GUISettingss.volumeBG, 2);
		Assert.Equal("Mode classique", LanguageManager.GetText("Classic Mode"));
	}

	[Fact]
	public void ATouchInEachAreaMovesTurnsOrDrops ()
	{
		StartGame();
		// Left and right touches move one column, a touch at 512 600 turns the piece so its lowest
		// row goes to 16, and one at 512 100 drops it.
		Play("touch 100 400 Began\nframes 6");
		Assert.Equal(3, Cells().Min(c => c.Item1));
		Play("touch 900 400 Began\nframes 6");
		Assert.Equal(4, Cells().Min(c => c.Item1));
		Assert.Equal(17, Cells().Min(c => c.Item2));
		Play("touch 512 600 Began\nframes 5");
		Assert.Equal(16, Cells().Min(c => c.Item2));
		Play("touch 512 100 Began\nframes 30");
		Assert.True(Cells().Min(c => c.Item2) < 10);
	}
}
