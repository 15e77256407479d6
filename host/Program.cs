using System;
using System.Globalization;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.EventSystems;

// The console host: does Unity's part and no more. It starts the game (GameStart), runs frames on a virtual
// clock and reads one command a line from standard input until end of input or `quit`.
public static class Program
{
	private const float FrameTime = 0.05f;

	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		EngineHost.SetDataPath(Environment.GetEnvironmentVariable("GAME_SAVE_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "save"));
		GameStart.Start(GameStart.FindDataFolder());
		Run(1f);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			if (words[0] == "quit")
				break;
			try
			{
				Execute(words);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			Run(FrameTime);
			if (EngineHost.QuitRequested)
				break;
		}
		EngineHost.Quit();
		return 0;
	}

	private static void Execute(string[] words)
	{
		// A path may hold spaces (the game names objects such as "Shop: House"): it is every word between the
		// command and its numbers.
		int numbers = words[0] == "drag" ? 2 : 0;
		string path = string.Join(" ", words, 1, Math.Max(0, words.Length - 1 - numbers));
		switch (words[0])
		{
			case "wait":
				Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "click":
				EventSystemStandIn.Click(Find(path));
				break;
			case "tap":
				GameCamera.instance.Tap(Find(path));
				break;
			case "drag":
				Drag(Find(path), new Vector3(float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture), 0f, float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture)));
				break;
			case "key":
				EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				break;
			case "screen":
				if (words.Length > 1)
					Print(Find(path), 0);
				else
					foreach (GameObject root in EngineHost.Roots)
						Print(root, 0);
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	// A drag to the world point: a UI object gets begin-drag, drag and end-drag as Unity's EventSystem sends them, a
	// world object goes to the game's camera. The pointer ends over the point's screen position, where the UI
	// that takes pointer-enter is told it is under the pointer; a frame later the finger lets go.
	public static void Drag(GameObject target, Vector3 point)
	{
		Vector3 screen = GameCamera.instance.camera.WorldToScreenPoint(point);
		if (target.GetComponentInParent<Canvas>() != null)
		{
			EngineHost.SetMouse(screen, true);
			EventSystemStandIn.Drag(target, screen);
		}
		else
		{
			EngineHost.SetMouse(GameCamera.instance.camera.WorldToScreenPoint(target.transform.position), true);
			GameCamera.instance.Press(target, point);
			EngineHost.SetMouse(screen, true);
		}
		foreach (GameObject root in EngineHost.Roots)
			foreach (IPointerEnterHandler handler in root.GetComponentsInChildren<IPointerEnterHandler>())
				if (IsUnder(((Component)handler).transform as RectTransform, screen))
					EventSystemStandIn.Hover(((Component)handler).gameObject, true);
		// The finger is held a frame before it lets go, as in any real drag.
		EngineHost.Step(FrameTime);
		EngineHost.SetMouse(screen, false);
		GameCamera.instance.Release(point);
	}

	private static bool IsUnder(RectTransform rect, Vector2 screen)
	{
		if (rect == null)
			return false;
		Canvas canvas = rect.GetComponentInParent<Canvas>();
		Vector2 point = screen - RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, rect.position) - rect.rect.min;
		return point.x >= 0f && point.y >= 0f && point.x <= rect.rect.width && point.y <= rect.rect.height;
	}

	private static GameObject Find(string path)
	{
		GameObject target = EngineHost.Find(path);
		if (target == null)
			throw new ArgumentException("no object " + path);
		return target;
	}

	private static void Run(float seconds)
	{
		for (float passed = 0f; passed < seconds - 0.0001f; passed += FrameTime)
			EngineHost.Step(FrameTime);
	}

	// The host's display: the active objects under an object, with their texts and, for world objects, their places.
	private static void Print(GameObject target, int depth)
	{
		if (!target.activeInHierarchy)
			return;
		string text = null;
		UnityEngine.UI.Text label = target.GetComponent<UnityEngine.UI.Text>();
		if (label != null)
			text = label.text;
		TextMesh mesh = target.GetComponent<TextMesh>();
		if (mesh != null)
			text = mesh.text;
		Vector3 origin = target.transform.parent != null ? target.transform.parent.position : Vector3.zero;
		string place = target.transform is RectTransform || target.transform.position == origin ? "" : " at " + target.transform.position;
		Console.WriteLine(new string(' ', depth * 2) + target.name + place + (string.IsNullOrEmpty(text) ? "" : " \"" + text.Replace("\n", "\\n") + "\""));
		for (int i = 0; i < target.transform.childCount; i++)
			Print(target.transform.GetChild(i).gameObject, depth + 1);
	}
}
