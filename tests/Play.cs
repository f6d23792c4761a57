using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the example's host, as a player would.</summary>
static class Play
{
	public static StringWriter Output;

	/// <summary>A fresh install: no objects, an empty prefs file, Controller not yet initialised.</summary>
	public static void FreshStart()
	{
		Engine.Reset();
		Engine.PrefsPath = Path.GetTempFileName();
		KTPlayerPrefs.Reset();
		ForgetInit();
		Controller.isProVersion = false;
		Controller.canPlayStartingAd = false;
		Output = new StringWriter();
		Console.SetOut(Output);
	}

	/// <summary>Controller as a new process finds it: Init not yet run.</summary>
	public static void ForgetInit()
	{
		typeof(Controller).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	public static void SetField(object o, string name, object value)
	{
		o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
	}

	public static Host Start(string command = null, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
	{
		FreshStart();
		var host = new Host(Output, platform, 1, Engine.PrefsPath);
		if (command != null)
			host.Run(command);
		return host;
	}

	/// <summary>Past the intro; with calm, the wave enemies are put away so that only the test's own act.</summary>
	public static Host Playing(string mode = "free", bool calm = true)
	{
		Host h = Start("new " + mode);
		h.Wait(9);
		if (calm)
		{
			h.game.generator.StopGeneration();
			foreach (Enemy e in h.Enemies().Where(e => e.extra == Constants.ExtraType.kPlayerNone && e.gameObject.activeSelf).ToList())
			{
				h.game.player.StopLookAt(e);
				e.Reset();
			}
		}
		return h;
	}

	/// <summary>A pooled enemy placed at a point in the player's space, as a wave places it.</summary>
	public static Enemy Near(Host h, string kind, float forward, float right = 0)
	{
		Enemy e = h.Enemies().First(x => x.name.StartsWith(kind) && x.IsFree());
		e.transform.position = h.game.player.transform.TransformPoint(new Vector3(right, 0, forward));
		e.gameObject.SetActive(true);
		e.Init();
		return e;
	}

	public static T Field<T>(object o, string name)
	{
		return (T)Host.Private(o, name);
	}

	public static float Stamina(Host h)
	{
		return Field<float>(h.game.controller.staminaSlider, "changingVal");
	}

	public static bool SoundPlaying(Host h, string clip)
	{
		return h.game.sounds.gameObject.GetComponents<AudioSource>().Concat(h.game.player.gameObject.GetComponents<AudioSource>())
			.Any(a => a.clip.name == clip && a.isPlaying);
	}

	public static int Count(string text)
	{
		string all = Output.ToString();
		return (all.Length - all.Replace(text, "").Length) / text.Length;
	}
}
