using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Xunit;

/// <summary>The intro against the web site and language site stand-in, on a free port of this machine.</summary>
public class SiteTests : Run, IDisposable
{
	readonly TcpListener site;
	readonly string path = Environment.GetEnvironmentVariable("PATH");

	public SiteTests ()
	{
		// This proxy replaces the closed port set in Run, whose constructor runs first.
		int port = FreePort();
		site = SiteServer.Start(port, Path.Combine(AppContext.BaseDirectory, "www"));
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	public void Dispose ()
	{
		site.Stop();
		Environment.SetEnvironmentVariable("PATH", path);
	}

	[Fact]
	public void ANewerPublishedVersionOffersADownloadThatOpensTheLinuxUrl ()
	{
		string bin = Directory.CreateTempSubdirectory().FullName;
		// The fake xdg-open writes its arguments to a file beside it, and putting its folder first
		// on PATH makes it the one the game runs.
		File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/opened\"\n");
		File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
		Engine.Boot("Intro");
		Engine.Wait(1.5f);
		ClickOn("Download New Version");
		Assert.Equal("http://www.gamesite.example/" + PlayIntroSound.gameNameURL + "/downloads/Linux/" + PlayIntroSound.gameNameZIP + ".zip\n", File.ReadAllText(Path.Combine(bin, "opened")));
		// The offer is still in the settings menu after the intro has moved on to the game.
		Engine.Wait(2);
		Play("hold 1 Escape\nframes 1");
		Assert.True(Drew("Download New Version"));
	}

	[Fact]
	public void ANewerLanguageFileIsDownloadedKeptAndShownAfterTheIntro ()
	{
		StartGame();
		Assert.True(Drew("Points 0"));
		// The site's newer English file, version 2, is saved with its version and shown in the
		// game.
		Assert.Contains("English,2", PlayerPrefs.GetString("LangVersions", ""));
		Assert.Contains("Score = Points", File.ReadAllText(Path.Combine(LanguageManager.langspath, "English.txt")));
	}

	[Fact]
	public void AStoredVersionListEndingInANewLineIsReadToItsEnd ()
	{
		string served = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "www", "www.gamestudio.example", PlayIntroSound.gameNameURL, "Languages", "version.txt"));
		// A stored list that differs only in the English version and ends in the same line break
		// is replaced by the whole served list.
		PlayerPrefs.SetString("LangVersions", served.Replace("English,2", "English,1"));
		StartGame();
		Assert.True(Drew("Points 0"));
		Assert.Equal(served, PlayerPrefs.GetString("LangVersions", ""));
	}
}
