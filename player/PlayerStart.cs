// The start: does the Unity player's part and no more. It applies the settings, lets Managers.I create the
// managers, loads the first scene, runs frames, and takes typed commands (one a line):
//   click <path> (a touch on it when it is a 3D object with a collider) | type <path> <text> | key <KeyCode> | wait <seconds> | screen | quit
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using GameServer;
using UnityEngine;

public static class PlayerStart
{
	public const string FirstScene = "LobbyLoading";

	// The objects each scene holds that the code finds and does not make itself (the main camera comes with
	// every scene): blank placeholders carrying the class of their name where there is one. A path places a
	// child; "@x,y,z" is its local position, ":Tag" its tag, "+Class" gives it that component, ">Class.field"
	// puts its transform in the first empty slot of that array field of the root's component. A root whose screen has a
	// prefab file (UI/<name>.prefab, where its code also loads it from) is placed as a copy of that prefab.
	static readonly Dictionary<string, string[]> SceneObjects = new Dictionary<string, string[]>
	{
		// MiniGame: the character tapped for coins while loading.
		{ "LobbyLoading", new[] { "UITitleLoading", "MiniGame" } },
		// Npcs: the quest givers of NpcImageData (named as its Name); the camera moves to them (CameraEventVillage).
		{ "Village", new[] { "InfoValue", "3DUI", "Npcs/Npc_Name_1", "Npcs/Npc_Name_2", "Main Camera+CameraEventVillage", "Main Camera+Animation" } },
		// A stage's battle field (DungeonData Mapimage "BattleZone"): the camera with its clips' events
		// (CameraEvent); the field turns about the x axis (ZoneSetting) under the party (Road/PNode, at the
		// origin), its battle triggers on a circle of radius 10, one every 20 degrees, so that the turning brings
		// them to the party one by one; the heroes' spawn points (ZoneSetting.HeroSp).
		{ "BattleZone", new[] { "Main Camera+CameraEvent", "ZoneSetting@0,-10,0",
			"ZoneSetting/BattleZone/BattleZone_00/BattleZone_00_data/trigger_00_01@0,9.397,3.42:BattleTrigger+BoxCollider",
			"ZoneSetting/BattleZone/BattleZone_00/BattleZone_00_data/trigger_00_02@0,7.66,6.428:BattleTrigger+BoxCollider",
			"ZoneSetting/BattleZone/BattleZone_00/BattleZone_00_data/SP_Dummy_00_01/spawn_00>ZoneSetting.HeroSp",
			"ZoneSetting/BattleZone/BattleZone_00/BattleZone_00_data/SP_Dummy_00_01/spawn_01>ZoneSetting.HeroSp",
			"ZoneSetting/BattleZone/BattleZone_00/BattleZone_00_data/SP_Dummy_00_01/spawn_02>ZoneSetting.HeroSp",
			"ZoneSetting/BattleZone/BattleZone_00/BattleZone_00_data/SP_Dummy_00_01/spawn_03>ZoneSetting.HeroSp" } },
		// The guild war lobby: the enemy members' figures stand on HNode's points (UIGuildBattle), a row along x
		// ten units before the camera, which scrolls along it (GuildBattleCamera).
		{ "LobbyGuildBattle", HNode() },
		// The raid boss's field (BossRaidManager.StartBossRaid): the camera with its clips' events (CameraEvent),
		// the heroes' points (MobManager).
		{ "ground_boss", new[] { "Main Camera+CameraEvent", "ground_boss_Character_point" } },
		// A duel's field (UIPvpStart: "pvp_00" to "pvp_05").
		{ "pvp_00", PvpField("pvp_00") }, { "pvp_01", PvpField("pvp_01") }, { "pvp_02", PvpField("pvp_02") },
		{ "pvp_03", PvpField("pvp_03") }, { "pvp_04", PvpField("pvp_04") }, { "pvp_05", PvpField("pvp_05") },
	};

	// A duel's field: under ZoneSetting its ground's spawn points (MapManager), the heroes' spawn_00-03
	// (ZoneSetting.HeroSp) and centre facing the rival's team (spawn_04-07) and the rival (spawn_09) four
	// units away, the next rival behind it (spawn_10).
	static string[] PvpField(string map)
	{
		string sp = "ZoneSetting/" + map + "_00/" + map + "_00_data/SP_Dummy_00_01/spawn_point/spawn_";
		List<string> e = new List<string> { "Main Camera+CameraEvent", "ZoneSetting" };
		for (int i = 0; i < 4; i++)
		{
			e.Add(sp + "0" + i + "@" + (i - 1.5f).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0,-2>ZoneSetting.HeroSp");
			e.Add(sp + "0" + (i + 4) + "@" + (i - 1.5f).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0,2");
		}
		e.AddRange(new[] { sp + "center@0,0,-2", sp + "09@0,0,3", sp + "10@0,0,4" });
		return e.ToArray();
	}

	static string[] HNode()
	{
		List<string> e = new List<string> { "Main Camera+GuildBattleCamera", "HNode" };
		for (int i = 0; i < 30; i++) e.Add("HNode/Point" + i + "@" + (2 * i) + ",0,10");
		return e.ToArray();
	}

	// Points the client at the servers of the settings, the way the build's settings would.
	public static void ApplySettings(GameSettings s)
	{
		string port = s.Port.ToString();
		NetUtil.patchServerIP = NetUtil.gameServerIP = NetUtil.dataServerIP = NetUtil.bundleServerIP = NetUtil.bannerServerIP = s.Host;
		NetUtil.patchServerPort = NetUtil.gameServerPort = NetUtil.dataServerPort = NetUtil.bundleServerPort = NetUtil.bannerServerPort = port;
		NetUtil.s_patchURL = "http://" + s.Host + ":" + port + "/" + NetUtil.patchServerDirectory + "/" + NetUtil.buildVersionNum + "/";
		NetUtil.encKey = s.DataKey;
		SocketIO.SocketIOComponent.DefaultUrl = s.SocketUrl;
		Engine.PersistentDataPath = s.PersistentDataPath;
		Engine.ResourcesPath = Path.Combine(s.DataFolder, "Resources");
	}

	static void PlaceSceneObjects(string scene)
	{
		string[] names;
		if (!SceneObjects.TryGetValue(scene, out names)) return;
		foreach (string entry in names)
		{
			string[] f = entry.Split('>');
			string[] w = f[0].Split('+');
			string[] t = w[0].Split(':');
			string[] p = t[0].Split('@');
			string[] path = p[0].Split(new char[] { '/' }, 2);
			GameObject root = GameObject.Find(path[0]) ?? Place(path[0]);
			GameObject go = path.Length > 1 ? root.transform.Find(path[1]).gameObject : root;
			if (p.Length > 1)
			{
				string[] v = p[1].Split(',');
				go.transform.localPosition = new Vector3(float.Parse(v[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(v[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(v[2], System.Globalization.CultureInfo.InvariantCulture));
			}
			if (t.Length > 1) go.tag = t[1];
			if (w.Length > 1) go.AddComponent(typeof(Managers).Assembly.GetType(w[1]) ?? typeof(Collider).Assembly.GetType("UnityEngine." + w[1]));
			if (f.Length > 1)
			{
				string[] cf = f[1].Split('.');
				Component c = root.GetComponent(cf[0]);
				Array slots = (Array)c.GetType().GetField(cf[1]).GetValue(c);
				slots.SetValue(go.transform, Array.IndexOf(slots, null));
			}
		}
	}

	static GameObject Place(string name)
	{
		if (!File.Exists(Path.Combine(Engine.ResourcesPath, "UI", name + ".prefab"))) return Engine.Placeholder(name);
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/" + name, typeof(GameObject)));
		go.name = name;
		return go;
	}

	public static void Boot(GameSettings s)
	{
		Engine.Reset();
		Engine.SceneLoaded -= PlaceSceneObjects;
		Engine.SceneLoaded += PlaceSceneObjects;
		ApplySettings(s);
		Managers m = Managers.I;
		Application.LoadLevel(FirstScene);
		Engine.Frame();
	}

	public static GameObject Find(string path)
	{
		string[] parts = path.Split(new char[] { '/' }, 2);
		foreach (GameObject root in Engine.Roots)
		{
			if (root.name != parts[0] || !root.activeInHierarchy) continue;
			if (parts.Length == 1) return root.gameObject;
			Transform t = root.transform.Find(parts[1]);
			if (t != null) return t.gameObject;
		}
		return null;
	}

	static GameObject s_selected;

	// The input the player typed into stays selected (NGUI's OnSelect) until a click elsewhere.
	static void Select(GameObject go)
	{
		if (s_selected == go) return;
		UICamera.Notify(s_selected, "OnSelect", false);
		s_selected = go;
		UICamera.Notify(go, "OnSelect", true);
	}

	// Runs one command; false when the player should stop.
	public static bool Execute(string line, TextWriter o)
	{
		string[] w = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		GameObject go = w.Length > 1 && (w[0] == "click" || w[0] == "type") ? Find(w[1]) : null;
		switch (w[0])
		{
			case "click":
				if (go == null) { o.WriteLine("no object " + w[1]); break; }
				// A click comes in a frame's update, after the frame has started what became active.
				Engine.RunStarts();
				if (go.GetComponents<Collider>().Length > 0 && go.GetComponentInParent<UI>() == null)
				{
					// A 3D object (a collider outside the HUD): one finger put down on its point of the screen in one
					// frame and lifted in the next, which the code reads from Input and casts a ray from.
					Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
					Input.mousePosition = new Vector3(p.x, p.y, 0f);
					Input.Finger = new Touch { position = new Vector2(p.x, p.y), phase = TouchPhase.Began };
					Engine.Frame();
					Input.Finger = new Touch { position = new Vector2(p.x, p.y), phase = TouchPhase.Ended };
					Engine.Frame();
					Input.Finger = null;
					break;
				}
				UICamera.Notify(go, "OnPress", true);
				UICamera.Notify(go, "OnPress", false);
				UICamera.Notify(go, "OnClick", null);
				Input.MouseDown = true;
				Engine.Frame();
				Input.MouseDown = false;
				break;
			case "type":
				UIInput input = go == null ? null : go.GetComponent<UIInput>();
				if (input == null) { o.WriteLine("no input " + (w.Length > 1 ? w[1] : "")); break; }
				Select(go);
				input.value = w.Length > 2 ? w[2] : string.Empty;
				Engine.Frame();
				break;
			case "key":
				// A key held down for one frame, e.g. "key Escape" (the back button), "key Return" (submits the input typed into).
				Input.KeyDown = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
				Engine.Frame();
				Input.KeyDown = null;
				break;
			case "wait":
				Engine.Run(w.Length > 1 ? float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) : 1f);
				break;
			case "screen":
				foreach (GameObject root in Engine.Roots)
					Print(root.transform, root.name, o);
				break;
			case "quit":
				return false;
			default:
				o.WriteLine("unknown command " + w[0]);
				break;
		}
		return !Engine.QuitRequested;
	}

	static void Print(Transform t, string path, TextWriter o)
	{
		if (!t.gameObject.activeSelf) return;
		StringBuilder sb = new StringBuilder(path);
		// GetComponents: a placeholder would make the widget it is asked for with GetComponent.
		foreach (UIWidget w in t.gameObject.GetComponents<UIWidget>())
		{
			if (w is UILabel) sb.Append("  label \"").Append(((UILabel)w).text).Append('"');
			if (w is UISprite && !string.IsNullOrEmpty(((UISprite)w).spriteName)) sb.Append("  sprite ").Append(((UISprite)w).spriteName);
			if (w is UITexture && ((UITexture)w).mainTexture != null) sb.Append("  texture ").Append(((UITexture)w).mainTexture.name);
		}
		o.WriteLine(sb.ToString());
		foreach (Transform c in t)
			Print(c, path + "/" + c.name, o);
	}

	static int Main(string[] args)
	{
		Boot(GameSettings.Load(args.Length > 0 ? args[0] : "data/settings.txt"));
		if (Console.IsInputRedirected)
		{
			string line;
			while ((line = Console.ReadLine()) != null && Execute(line, Console.Out)) { }
		}
		else
		{
			BlockingCollection<string> lines = new BlockingCollection<string>();
			new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.Add("quit"); }) { IsBackground = true }.Start();
			while (true)
			{
				string line;
				if (lines.TryTake(out line)) { if (!Execute(line, Console.Out)) break; }
				else { Engine.Frame(); Thread.Sleep((int)(Engine.Step * 1000)); }
			}
		}
		Engine.SendToAll("OnApplicationQuit", null);
		Engine.Frame();
		Environment.Exit(0);
		return 0;
	}
}
