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
		Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
	}

	protected string Run(string command) => player.Run(command);

	protected static GameObject Find(string path) => Player.Find(path);

	protected static string TextAt(string path) => Find(path).GetComponent<Text>().text;

	protected static AnatomyObject Object(string objectID) => AnatomyController.controller.FindObjectWithID(objectID);

	/// <summary>The screen point at the middle of a structure, through the main camera.</summary>
	protected static Vector2 ScreenPoint(string objectID)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(Object(objectID).meshCollider.bounds.center);
		return new Vector2(p.x, p.y);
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
