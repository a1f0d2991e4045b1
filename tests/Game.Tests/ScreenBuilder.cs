using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The menu scene as the scene file would give it, since none is written: the UI root (UIRoot,
/// UIManager, GUIManager) with its cameras, the message-box panel, the shared plates and the given
/// screens, each component's serialized widget fields filled with child objects holding widgets of
/// the field's type, and the prefabs its screens' fields name.
/// </summary>
public static class ScreenBuilder
{
	static readonly Type[] plates = { typeof(Background2D), typeof(Background3D), typeof(GUIMainTopPlate), typeof(CarParametersPlate), typeof(SkillParametersPlate), typeof(TricksPreview), typeof(RaceMapController), typeof(RaceTypePanelController) };
	/// <summary>The scene's icon atlas, given to every sprite: it holds an entry for each item's icon.</summary>
	static UIAtlas atlas;

	/// <summary>
	/// The menu scene with every screen, woken as its load does, and the frames that start it run;
	/// exceptions logged from then on are collected in DialogBuilder.Errors.
	/// </summary>
	public static GameObject Menu()
	{
		DialogBuilder.Listen();
		GameObject root = new GameObject("UIRoot");
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		root.AddComponent<GUIManager>();
		atlas = Child(root, "Atlas", typeof(UIAtlas)).GetComponent<UIAtlas>();
		foreach (Game.ItemRef icon in Env.play.reference.GetAll<Game.ItemRef>()) atlas.spriteList.Add(new UIAtlas.Sprite { name = icon.icon });
		GameObject camera = Child(root, "Camera", typeof(Camera), typeof(UICamera));
		Child(Child(Child(Child(camera, "BackgroundTouch"), "AnchorCenter"), "Panel"), "TouchableRect", typeof(UIEventListener), typeof(BoxCollider));
		GameObject messages = Child(root, "MessagesCamera", typeof(Camera), typeof(UICamera));
		Child(Child(messages, "AnchorMessageBox"), "Panel", typeof(UIPanel));
		Child(Child(Child(messages, "AnchorMessageBox"), "PanelGB"), "GrayBackground", typeof(UISprite));
		foreach (Type t in plates) Fill(Child(root, t.Name), t, 0);
		SkillParametersPlate skillPlate = Screen<SkillParametersPlate>(root);
		skillPlate.ParameterPlate.transform.SetParent(skillPlate.OwnCamera.transform, false);
		skillPlate.OwnCamera.gameObject.SetActive(false);
		skillPlate.ParameterPlate.Steps = new Transform[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject step = Child(skillPlate.ParameterPlate.gameObject, "Step" + i);
			Child(step, "Green");
			Child(step, "StepScore", typeof(UILabel));
			skillPlate.ParameterPlate.Steps[i] = step.transform;
		}
		// The home screen's leaderboards button is one of the bottom bar's (the screen casts it so).
		GameObject home = Child(root, "SafeHouseScreen", typeof(SafeHouseScreen));
		home.GetComponent<SafeHouseScreen>().ButtonLeaderboards = (UIBottomButton)Fill(Child(home, "ButtonLeaderboards"), typeof(UIBottomButton), 1);
		foreach (Type t in typeof(GUIScreen).Assembly.GetTypes())
			if (typeof(GUIScreen).IsAssignableFrom(t) && t != typeof(GUIScreen) && !t.IsAbstract) Fill(Child(root, t.Name), t, 0);
		BikeShopScreen shop = Screen<BikeShopScreen>(root);
		shop.BikeShopElementPrefab = Prefab(typeof(BikeShopScreenElement), typeof(UIEventListener));
		shop.BikeShopElementsDividorPrefab = Prefab(typeof(BikeShopScreenElementDividor));
		EnergyScreen energy = Screen<EnergyScreen>(root);
		energy.PrefabPVE = (GameObject)Resources.Load("Prefabs/Screens/EnergyScreen/EnergyScreenPVE");
		energy.PrefabPVP = (GameObject)Resources.Load("Prefabs/Screens/EnergyScreen/EnergyScreenPVP");
		Screen<CustomizationCategoryScreen>(root).ElementPrefab = Prefab(typeof(CustomizationScreenElement), typeof(UIEventListener));
		SkillShopScreen skillShop = Screen<SkillShopScreen>(root);
		skillShop.SkillShopElementPrefab = Prefab(typeof(SkillShopElement), typeof(UIEventListener));
		skillShop.SkillShopElementPrefab.GetComponent<SkillShopElement>().TouchRect = skillShop.SkillShopElementPrefab.GetComponent<UIEventListener>();
		skillShop.UpperTricksPanel.gameObject.AddComponent<UIPanel>();
		skillShop.TopButtonSlot2.Slot = Game.TrickSlot.Slot2;
		skillShop.TopButtonSlot3.Slot = Game.TrickSlot.Slot3;
		SkillSelectScreen skillSelect = Screen<SkillSelectScreen>(root);
		foreach (SkillShopEuipqPopupElement slot in new[] { skillSelect.equippedSlot1, skillSelect.equippedSlot2, skillSelect.equippedSlot3 })
			slot.gameObject.AddComponent<ButtonHelper>();
		UpgradesScreen upgrades = Screen<UpgradesScreen>(root);
		upgrades.upgradeButtons = new UIBottomButton[6];
		upgrades.scrollButtons.Dividors = new Transform[6];
		for (int i = 0; i < 6; i++)
		{
			GameObject button = Child(upgrades.scrollButtons.gameObject, "Button" + i, typeof(UIEventListener), typeof(BoxCollider));
			upgrades.upgradeButtons[i] = (UIBottomButton)Fill(button, typeof(UIBottomButton), 1);
			Child(button, "LabelText", typeof(UILabel));
			upgrades.scrollButtons.Dividors[i] = Child(upgrades.scrollButtons.gameObject, "Dividor" + i).transform;
		}
		upgrades.scrollButtons.Buttons = upgrades.upgradeButtons;
		upgrades.ratingDelta.gameObject.AddComponent<UILabel>();
		MapMarkers(root);
		StorylineMultiPersonePresentationScr team = Screen<StorylineScreen>(root).MultiPersonePresentation;
		team.Plates = new StorylineSmallPersPlate[3];
		for (int i = 0; i < 3; i++)
			team.Plates[i] = (StorylineSmallPersPlate)Fill(Child(team.PlatesOffset.gameObject, "Plate" + i), typeof(StorylineSmallPersPlate), 1);
		Screen<TokensInBikeShop>(root).gameObject.AddComponent<UIPanel>();
		GameObject card = Prefab(typeof(PVPItemCard));
		foreach (PVPItemCardBase variant in card.GetComponentsInChildren<PVPItemCardBase>(true)) variant.gameObject.AddComponent<UIEventListener>();
		PVPItemCard_InventoryItem item = card.GetComponent<PVPItemCard>().CardInventoryItem;
		item.Price.transform.SetParent(item.ButtonBuy.transform, false);
		Screen<PVPConsumablesScreen>(root).ItemCardPrefab = card;
		Screen<PVPMyPrizesScreen>(root).ElementPrefab = card;
		Screen<PVPLeaderboardsScreen>(root).ElementPrefab = Prefab(typeof(PVPLeaderboardsElement));
		// The price plates sit under the objects that show them, so they run only when shown.
		foreach (BuyDeliveryPlate plate in new[] { shop.buyDeliveryPlate, upgrades.buyDeliveryPlate })
		{
			Nest(plate.BuyObject, plate.SoftCurrencyPriceItem, plate.HardCurrencyPriceItem);
			Nest(plate.BuyHCOnlyObject, plate.HardCurrencyOnlyPriceItem);
		}
		Nest(skillShop.TrickInfoPlate.BuyObject, skillShop.TrickInfoPlate.SoftCurrencyPriceItem, skillShop.TrickInfoPlate.HardCurrencyPriceItem);
		Nest(skillShop.TrickInfoPlate.BuyHCOnlyObject, skillShop.TrickInfoPlate.HardCurrencyOnlyPriceItem);
		CustomizationPurchasePlate customization = Screen<CustomizationCategoryScreen>(root).CustomizationPurchasePlate;
		Nest(customization.BuyObject, customization.SoftCurrencyPrice, customization.HardCurrencyPrice);
		Nest(customization.BuyHCOnlyObject, customization.HardCurrencyOnlyPrice);
		Nest(shop.FTBObject, shop.FTBPrice);
		root.AddComponent<UIManager>();
		root.SetActive(true);
		FrameLoop.Run(2);
		return root;
	}

	/// <summary>
	/// The race map's markers: its tiers' on the world view, their chains' on the city view.
	/// </summary>
	public static void MapMarkers(GameObject root)
	{
		foreach (string tier in new[] { "t1", "t2" })
			DialogBuilder.Add<RaceMapGameEvent>(Screen<RaceMapController>(root).EventsParentTransform.gameObject, "event_map_" + tier);
		GameObject chains = Screen<RaceTypePanelController>(root).EventsParentTransform.gameObject;
		foreach (string chain in new[] { "t1_tutorial", "t1_story", "t1_expo", "t1_ladder", "t1_daily", "t2_story", "t2_expo" })
			DialogBuilder.Add(DialogBuilder.Add<RaceTypeGameEvent>(chains, "event_map_" + chain).gameObject, typeof(RaceTypeSelectIndicator));
		Screen<RaceMapScreen>(root).ButtonPvPTimer.gameObject.AddComponent<SelfCountdownLabel>();
	}

	public static T Screen<T>(GameObject root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true)[0];
	}

	/// <summary>A prefab holding the given component: kept under an inactive holder, so only its copies wake.</summary>
	public static GameObject Prefab(Type type, params Type[] others)
	{
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		GameObject prefab = Child(holder, type.Name, others);
		Fill(prefab, type, 0);
		return prefab;
	}

	/// <summary>A press and release without a drag, sent to the object as the UI camera does, in the next frame.</summary>
	public static void Tap(GameObject go)
	{
		FrameLoop.Run(1);
		go.SendMessage("OnPress", true);
		go.SendMessage("OnPress", false);
	}

	/// <summary>A click, sent to the button's object as the UI camera does, in the next frame.</summary>
	public static void Click(Component button)
	{
		FrameLoop.Run(1);
		button.gameObject.SendMessage("OnClick");
	}

	static void Nest(GameObject holder, params Component[] parts)
	{
		foreach (Component part in parts) part.transform.SetParent(holder.transform, false);
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		Transform found = parent.transform.Find(name);
		if (found != null) return found.gameObject;
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Adds the component and gives each of its unset widget fields (GameObject, Transform, or a
	/// concrete component other than a screen) a child of that name, filled the same way, a few
	/// levels deep, and each material field a material; a renderer gets a material, a sprite the
	/// atlas, a countdown its label. Other serialized fields get what Unity's serializer gives them
	/// when unset: "" for a string, an empty array or list, a new object of a serializable class.
	/// </summary>
	static Component Fill(GameObject go, Type type, int depth)
	{
		Component component = go.GetComponent(type) ?? go.AddComponent(type);
		if (component is Renderer renderer) renderer.sharedMaterial = new Material((Shader)null);
		if (component is UISprite sprite) sprite.atlas = atlas;
		if (component is SelfCountdownLabel && go.GetComponent<UILabel>() == null) go.AddComponent<UILabel>();
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				object value = f.GetValue(component);
				if (value as UnityEngine.Object != null) continue;
				Type ft = f.FieldType;
				if (value != null && !typeof(UnityEngine.Object).IsAssignableFrom(ft)) continue;
				if (ft == typeof(string)) f.SetValue(component, "");
				else if (ft.IsArray) f.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && (ft.IsSerializable || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
					&& ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(component, Activator.CreateInstance(ft));
				else if (ft == typeof(Material)) f.SetValue(component, new Material((Shader)null));
				else if (ft == typeof(GameObject)) f.SetValue(component, Child(go, f.Name));
				else if (ft == typeof(Transform)) f.SetValue(component, Child(go, f.Name).transform);
				else if (depth < 3 && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !typeof(GUIScreen).IsAssignableFrom(ft)
					&& ft != typeof(MonoBehaviour) && ft != typeof(Behaviour) && ft != typeof(Component))
					f.SetValue(component, Fill(Child(go, f.Name), ft, depth + 1));
			}
		}
		return component;
	}
}
