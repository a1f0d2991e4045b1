using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the menu scene's UI root as the scene would hold it: UIRoot, its camera, the message-box
/// camera and panels, and the given parts (screens, plates), each with the widgets its fields name.
/// </summary>
public static class DialogBuilder
{
	/// <summary>
	/// Exceptions logged (by handlers the frame loop ran) since the last Root, Scene or Listen.
	/// </summary>
	public static readonly List<string> Errors = new List<string>();
	static bool listening;

	public static void NoErrors()
	{
		Xunit.Assert.True(Errors.Count == 0, string.Join("\n", Errors));
	}

	/// <summary>
	/// Collects the exceptions logged from now on in Errors.
	/// </summary>
	public static void Listen()
	{
		if (!listening)
		{
			listening = true;
			Debug.logMessageReceived += (text, type) => { if (type == LogType.Exception) Errors.Add(text); };
		}
		Errors.Clear();
	}

	/// <summary>
	/// Starts the game offline for a player past the tutorial (the game's own SkipTutorial flag).
	/// </summary>
	public static void StartPastTutorial()
	{
		Xunit.Assert.True(Program.Start(GameRun.NewDataFolder(), Program.OfflineFlags | EnvFlags.SkipTutorial, 3000));
	}

	public static GameObject Root(params Type[] parts)
	{
		return Wake(Scene(parts));
	}

	/// <summary>
	/// The UI root, not yet awake, so that a test can add what the scene holds besides.
	/// </summary>
	public static GameObject Scene(params Type[] parts)
	{
		Listen();
		GameObject root = new GameObject("UIRoot");
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		Child(root, "Camera").AddComponent<Camera>();
		Child(root, "Camera").AddComponent<UICamera>();
		GameObject messages = Child(root, "MessagesCamera");
		messages.AddComponent<Camera>();
		messages.AddComponent<UICamera>();
		Child(messages, "AnchorMessageBox/Panel").AddComponent<UIPanel>();
		Child(messages, "AnchorMessageBox/PanelGB/GrayBackground").AddComponent<UISprite>();
		GameObject touch = Child(root, "Camera/BackgroundTouch/AnchorCenter/Panel/TouchableRect");
		touch.AddComponent<UIEventListener>();
		touch.AddComponent<BoxCollider>();
		root.AddComponent<GUIManager>();
		// The home screen's leaderboards button is one of the bottom bar's (the screen casts it so).
		if (Array.IndexOf(parts, typeof(SafeHouseScreen)) >= 0)
			Child(root, "SafeHouseScreen").AddComponent<SafeHouseScreen>().ButtonLeaderboards = Add<UIBottomButton>(Child(root, "SafeHouseScreen"), "ButtonLeaderboards");
		foreach (Type part in parts)
			Add(Child(root, part.Name), part);
		return root;
	}

	/// <summary>
	/// Adds UIManager last, so its Awake finds the GUIManager and the parts, and wakes the scene.
	/// </summary>
	public static GameObject Wake(GameObject root)
	{
		root.AddComponent<UIManager>();
		root.SetActive(true);
		return root;
	}

	/// <summary>
	/// Adds a component of the given type and fills its widget fields: each empty field of a scene
	/// object type gets a child named after it holding that type (lists and arrays start empty).
	/// </summary>
	public static Component Add(GameObject go, Type type, int depth = 0)
	{
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		if (c is Renderer renderer && null == renderer.sharedMaterial) renderer.sharedMaterial = new Material((Shader)null);
		for (Type t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				if (ft.IsArray)
					f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				else if ((ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || (ft.IsSerializable && ft.IsClass && !ft.IsAbstract && ft != typeof(string) && ft.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(ft)))
					f.SetValue(c, Activator.CreateInstance(ft));
				else if (ft == typeof(Material))
					f.SetValue(c, new Material((Shader)null));
				else if (depth < 4 && (ft == typeof(GameObject) || ft == typeof(Transform)))
				{
					GameObject child = Child(go, f.Name);
					f.SetValue(c, ft == typeof(GameObject) ? (object)child : child.transform);
				}
				else if (depth < 4 && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !typeof(GUIScreen).IsAssignableFrom(ft))
					f.SetValue(c, Add(Child(go, f.Name), ft, depth + 1));
			}
		}
		return c;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return (T)Add(Child(parent, name), typeof(T));
	}

	/// <summary>
	/// The object at the path under parent, made where missing.
	/// </summary>
	public static GameObject Child(GameObject parent, string path)
	{
		Transform t = parent.transform;
		foreach (string name in path.Split('/'))
		{
			Transform next = t.Find(name);
			if (null == next)
			{
				next = new GameObject(name).transform;
				next.parent = t;
			}
			t = next;
		}
		return t.gameObject;
	}

	public static T Screen<T>() where T : GUIScreen
	{
		return UIManager.Instance.gameObject.GetComponentsInChildren<T>(true)[0];
	}

	/// <summary>
	/// The message box on top of the stack (the one shown), or null.
	/// </summary>
	public static MessageBox ShownBox()
	{
		foreach (MessageBox box in UIManager.Instance.gameObject.GetComponentsInChildren<MessageBox>(false))
			return box;
		return null;
	}

	/// <summary>
	/// The object at the path in the shown message box, once one shows it; a level-up that comes
	/// first is collected (the races' results decide when the player's level goes up).
	/// </summary>
	public static Transform Shown(string path)
	{
		for (int frame = 0; ; frame++)
		{
			Transform found = null == ShownBox() ? null : ShownBox().transform.FindChild(path);
			if (null != found)
				return found;
			Xunit.Assert.True(frame < 300, "no " + path);
			LevelUpContent levelUp = Content<LevelUpContent>();
			if (null != levelUp)
				ScreenBuilder.Click(levelUp.CollectButton);
			else
				FrameLoop.Run(1);
		}
	}

	public static T Content<T>() where T : Component
	{
		MessageBox box = ShownBox();
		return null == box ? null : box.gameObject.GetComponentInChildren<T>();
	}
}
