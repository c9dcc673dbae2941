global using Object = UnityEngine.Object;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the start's scenes afresh: its own home folder for PlayerPrefs and the language
/// files, the English system language on Linux, no joystick, and no web site (requests go to a
/// closed port on this machine).
/// </summary>
public abstract class Run
{
	protected Run ()
	{
		Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.systemLanguage = SystemLanguage.English;
		Engine.Joysticks();
		Scenes.Register();
	}

	protected static int FreePort ()
	{
		System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>From the intro to the first piece of a game.</summary>
	protected static void StartGame ()
	{
		Engine.Boot("Intro");
		Engine.Wait(3.5f);
		Assert.Equal("Game", Engine.scene);
	}

	protected static void Play (string commands) => Program.Run(new StringReader(commands));

	protected static bool Drew (string text) => Engine.drawn.Any(d => d.text.Contains(text));

	protected static void ClickOn (string text)
	{
		Rect r = Engine.drawn.First(d => d.text.StartsWith(text)).rect;
		Engine.Click(r.x + r.width / 2, r.y + r.height / 2);
		Engine.Step(1);
	}

	/// <summary>The field's cells between the walls and above the floor that are taken, as (column, row).</summary>
	protected static List<(int, int)> Cells () =>
		Enumerable.Range(0, Manager.field.Length)
			.Where(i => Manager.field[i] != 0 && i % Manager.fieldW > 0 && i % Manager.fieldW < Manager.fieldW - 1 && i >= Manager.fieldW)
			.Select(i => (i % Manager.fieldW, i / Manager.fieldW)).ToList();

	protected static Block Piece () => (Block)Object.FindObjectOfType(typeof(Block));
}
