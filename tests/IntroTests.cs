/*
 * Runs the intro scene under each licence case and checks which scene it leads to, then how the
 * language files are set up, chosen and read, including the shaping of Arabic and Hindi text.
 */
using UnityEngine;
using System.IO;
using Xunit;

public class IntroTests : Run
{
	[Fact]
	public void WithoutALicenceTheIntroPlaysItsSoundThenLoadsTheGame ()
	{
		Engine.Boot("Intro");
		// The intro is still up at 1.9 s and in the game by 2.4 s; with the site port closed no
		// download is offered, and the run count starts at 1.
		Engine.Wait(1.9f);
		Assert.Equal("Intro", Engine.scene);
		Assert.False(Drew("Download New Version"));
		Engine.Wait(0.5f);
		Assert.Equal("Game", Engine.scene);
		Assert.False(GUIAbout.unlocked);
		Assert.Equal(1, PlayerPrefs.GetInt("Runs", 0));
	}

	[Fact]
	public void AnEmailWithAWrongKeyCodeShowsItsMessage ()
	{
		// A stored e-mail and key code that fail the check show the error after 1.1 s and leave
		// the game locked.
		PlayerPrefs.SetString("Email", "player@example.com");
		PlayerPrefs.SetString("KeyCode", "0123456789ABCDEF");
		Engine.Boot("Intro");
		Engine.Wait(1.1f);
		Assert.True(Drew("The e-mail or the key code is not valid."));
		Assert.False(GUIAbout.unlocked);
	}

	[Fact]
	public void ATresDmBuildWithoutALicenceGoesToAbout ()
	{
		// The app store is set right after boot, before the intro ends, so the unlicensed path
		// goes to About instead of Game.
		Engine.Boot("Intro");
		((PlayIntroSound)Object.FindObjectOfType(typeof(PlayIntroSound))).appStore = AppStore.TresDm;
		Engine.Wait(2.5f);
		Assert.Equal("About", Engine.scene);
	}

	[Fact]
	public void LanguageFilesAreCopiedWithoutOverwritingThenLoadedByTheSystemLanguage ()
	{
		Engine.Boot("Intro");
		Engine.Wait(0.1f);
		// A fresh home folder gets 12 language files, and a key missing from the file reads back
		// as itself.
		Assert.Equal(12, Directory.GetFiles(LanguageManager.langspath).Length);
		Assert.Equal("Game Over", LanguageManager.GetText("Game Over"));
		Assert.Equal("No Such Key", LanguageManager.GetText("No Such Key"));

		// The second boot keeps this edited file rather than copying over it, and the repeated
		// Score line still reads as Points.
		File.WriteAllText(Path.Combine(LanguageManager.langspath, "English.txt"), "Score = Points\nGame Over = The End\nScore = Points\n");
		Engine.Boot("Intro");
		Engine.Wait(0.1f);
		Assert.Equal("The End", LanguageManager.GetText("Game Over"));
		Assert.Equal("Points", LanguageManager.GetText("Score"));

		// With no stored choice, the system language picks the file.
		Application.systemLanguage = SystemLanguage.French;
		Engine.Boot("Intro");
		Engine.Wait(0.1f);
		Assert.Equal("Partie terminée", LanguageManager.GetText("Game Over"));
	}

	[Fact]
	public void ArabicTextIsShapedAndHindiSignsMove ()
	{
		PlayerPrefs.SetInt("Language", 10);
		Engine.Boot("Intro");
		Engine.Wait(0.1f);
		// The stored text comes back already passed through ArabicFixer, and HindiFixer moves each
		// vowel sign in front of the consonant it follows.
		Assert.Equal(ArabicSupport.ArabicFixer.Fix("انتهت اللعبة"), LanguageManager.GetText("Game Over"));
		Assert.NotEqual("انتهت اللعبة", LanguageManager.GetText("Game Over"));
		Assert.Equal("िक िक", LanguageManager.HindiFixer("कि कि"));
	}
}
