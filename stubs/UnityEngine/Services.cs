// Stand-in for the Unity engine: input, time, screen, application services, player prefs, JSON,
// resources, logging, immediate-mode GUI labels and the Android bridge. The host sets the device
// state; nothing here talks to real hardware.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Escape }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static DeviceOrientation deviceOrientation { get; internal set; }
		static Vector3 lastPosition;

		internal static void Reset() { current = new Touch[0]; keysDown.Clear(); deviceOrientation = DeviceOrientation.Unknown; lastPosition = Vector3.zero; }

		/// <summary>The host's touches and key presses for the next frame.</summary>
		internal static void Set(Touch[] touches, params KeyCode[] keys)
		{
			current = touches;
			keysDown = new HashSet<KeyCode>(keys);
			if (touches.Length > 0) lastPosition = touches[0].position;
		}

		public static int touchCount => current.Length;
		public static Touch GetTouch(int index) => current[index];
		public static Vector3 mousePosition => lastPosition;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButton(int button) => button == 0 && current.Length > 0;
		public static bool GetMouseButtonUp(int button) => button == 0 && current.Length > 0 && current[0].phase == TouchPhase.Ended;
		/// <summary>
		/// Gives 0 for any axis name, while Unity returns the named axis's current value.
		/// </summary>
		public static float GetAxis(string axisName) => 0;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// A fixed step of 1/30 s (about 0.033) on every frame, while Unity reports how long the
		/// last frame actually took.
		/// </summary>
		public static float deltaTime => 1f / 30f;
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static float dpi { get; internal set; } = 132;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static string version { get; internal set; } = "1.0";
		public static string persistentDataPath { get; internal set; } = ".";
		public static string streamingAssetsPath { get; internal set; } = "StreamingAssets";
		public static bool isPlaying => Runtime.loaded;

		internal static void Log(string message, LogType type)
		{
			Console.WriteLine(message);
			logMessageReceived?.Invoke(message, string.Empty, type);
		}

		/// <summary>There is no browser here: the address is printed.</summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		/// <summary>The renderer is not rebuilt: writes a blank PNG of the screen's size.</summary>
		public static void CaptureScreenshot(string filename)
		{
			using MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			Array.Copy(BigEndian(Screen.width), 0, header, 0, 4);
			Array.Copy(BigEndian(Screen.height), 0, header, 4, 4);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			using (MemoryStream data = new MemoryStream()) {
				using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true)) {
					byte[] row = new byte[1 + Screen.width * 3];
					for (int y = 0; y < Screen.height; y++) z.Write(row);
				}
				Chunk(png, "IDAT", data.ToArray());
			}
			Chunk(png, "IEND", new byte[0]);
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), png.ToArray());
		}

		static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			s.Write(BigEndian(data.Length));
			s.Write(body);
			s.Write(BigEndian((int)~crc));
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Application.Log(message?.ToString(), LogType.Log);
		public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
		public static void LogException(Exception exception) => Application.Log(exception.ToString(), LogType.Exception);
	}

	/// <summary>Kept in a file in persistentDataPath, so a later start sees what an earlier one stored.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null) {
					values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : string.Empty;

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			// Each set writes the whole file at once, unlike Unity, which keeps changes in memory
			// until Save is called or the app quits.
			Save();
		}

		public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
	}

	/// <summary>Public fields of serializable classes and lists, through Newtonsoft.Json.</summary>
	public static class JsonUtility
	{
		class FieldsOnly : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
				new List<MemberInfo>(objectType.GetFields(BindingFlags.Instance | BindingFlags.Public));
		}

		static JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

		public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
		public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> registry = new Dictionary<string, Object>();

		public static Object Load(string path) => registry.TryGetValue(path, out Object o) ? o : null;
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		/// <summary>
		/// The body is empty here, while Unity unloads assets that nothing references and returns
		/// an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>What OnGUI drew this frame, for the host to print.</summary>
		internal static List<(Rect, string)> drawn = new List<(Rect, string)>();
		public static void Label(Rect position, string text, GUIStyle style) => drawn.Add((position, text));
	}

	/// <summary>
	/// A plain stand-in for the Android device bridge: only the calls the scripts make, display
	/// metrics and the share intent, whose startActivity prints what it would share.
	/// </summary>
	public class AndroidJavaObject
	{
		protected string className;
		Dictionary<string, object> fields = new Dictionary<string, object>();
		object[] constructorArgs;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			constructorArgs = args;
		}

		public FieldType Get<FieldType>(string fieldName) => (FieldType)fields[fieldName];

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "getMetrics") {
				AndroidJavaObject metrics = (AndroidJavaObject)args[0];
				metrics.fields["xdpi"] = Screen.dpi;
				metrics.fields["ydpi"] = Screen.dpi;
			} else if (methodName == "startActivity") {
				AndroidJavaObject intent = (AndroidJavaObject)args[0];
				Console.WriteLine("startActivity: " + intent);
			}
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			if (methodName == "setAction") fields["action"] = args[0];
			else if (methodName == "setType") fields["type"] = args[0];
			else if (methodName == "putExtra") fields[(string)args[0]] = args[1];
			else if (methodName == "getWindowManager" || methodName == "getDefaultDisplay") return (ReturnType)(object)new AndroidJavaObject(methodName);
			return (ReturnType)(object)this;
		}

		public override string ToString()
		{
			if (className == "java.io.File") return (string)constructorArgs[0];
			if (className == "android.net.Uri") return "file://" + constructorArgs[0];
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, object> f in fields) parts.Add(f.Key + "=" + f.Value);
			return className + " {" + string.Join(", ", parts) + "}";
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (fieldName == "currentActivity") return (FieldType)(object)new AndroidJavaObject("android.app.Activity");
			string prefix = fieldName.StartsWith("ACTION_") ? "android.intent.action." : "android.intent.extra.";
			return (FieldType)(object)(prefix + fieldName.Substring(fieldName.IndexOf('_') + 1));
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)(object)new AndroidJavaObject("android.net.Uri", args[0].ToString());
		}
	}
}
