using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the player's scene on a phone or a tablet with a fresh data folder, and collects the errors
/// and exceptions the scripts log; a test fails on any exception.
/// </summary>
public abstract class PlayerTest : IDisposable
{
	protected Player player;
	protected string dataPath = Path.Combine(Path.GetTempPath(), "viewer-tests", Guid.NewGuid().ToString("N"));
	protected List<string> log = new List<string>();

	protected PlayerTest()
	{
		Application.logMessageReceived += Record;
	}

	void Record(string condition, string stackTrace, LogType type)
	{
		log.Add(type + ": " + condition);
	}

	/// <summary>Starts the app and waits out the loading screen and the camera's first flight.</summary>
	protected void Start(bool phone, bool waitForLoad = true)
	{
		player = new Player(phone, dataPath);
		if (waitForLoad) player.Wait(6);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Record;
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}

	protected string Run(string command) => player.Run(command);

	/// <summary>What an action prints to standard output.</summary>
	protected static string Output(Action action)
	{
		TextWriter original = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(original);
		}
		return output.ToString();
	}

	protected static GameObject Find(string path) => Player.Find(path);

	protected static string TextAt(string path) => Find(path).GetComponent<Text>().text;

	protected static AnatomyObject Object(string objectID) => AnatomyController.controller.FindObjectWithID(objectID);

	/// <summary>
	/// A screen point on a structure where every ray of the tap's 7 x 7 grid meets it first, tried
	/// over a 5 x 5 spread of points across its bounds.
	/// </summary>
	protected static Vector2 ScreenPoint(string objectID)
	{
		Bounds b = Object(objectID).meshCollider.bounds;
		for (int i = 0; i < 25; i++) {
			Vector3 offset = new Vector3((i % 5 - 2) / 2.5f * b.extents.x, (i / 5 - 2) / 2.5f * b.extents.y, 0);
			Vector3 p = Camera.main.WorldToScreenPoint(b.center + offset);
			bool clear = p.z > 0;
			for (int r = 0; r < 49 && clear; r++) {
				Ray ray = Camera.main.ScreenPointToRay(p + new Vector3((r % 7 - 3) * 4, (r / 7 - 3) * 4, 0));
				clear = Physics.Raycast(ray, out RaycastHit hit, 10) && hit.transform.name == objectID;
			}
			if (clear) return new Vector2(p.x, p.y);
		}
		throw new Xunit.Sdk.XunitException("no clear view of " + objectID);
	}

	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
	}

	protected void Tap(string objectID) => player.Tap(ScreenPoint(objectID));

	protected static List<string> Shown()
	{
		List<string> shown = new List<string>();
		foreach (AnatomyObject o in AnatomyController.controller.objectList) if (Player.Shown(o)) shown.Add(o.objectID);
		return shown;
	}
}
