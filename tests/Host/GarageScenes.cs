using System.Collections.Generic;
using UnityEngine;

// The host's part for the garage screens: the car row (CreateCarList under the "CarSelection" grid camera), the buy
// dialog, the garage bars and the upgrade buttons; the plate shop (NumberPlateSystem over CreatePlateList); the
// bought plates list (LoadPlates); the visual-upgrade shop (CarVisualManager); the car builder and the bundle pickers. The race is RaceScenes' track. Names and fields as the code looks them up.
public static class GarageScenes
{
	public const string Garage = "garage", PlateShop = "plateShop", MyPlates = "myPlates", Visuals = "visuals";
	// The upgrade buttons: category and id within it, as the scene's CarItemCommand containers hold them.
	public static readonly (string cat, int id)[] Buttons = { ("physics", 0), ("physics", 1), ("physics", 2), ("exhaust", 0), ("exhaust", 1) };

	public static void RegisterAll()
	{
		Player.RegisterScene(0, Garage, BuildGarage);
		Player.RegisterScene(1, PlateShop, BuildPlateShop);
		Player.RegisterScene(2, MyPlates, BuildMyPlates);
		RaceScenes.RegisterTrack(1);
		Player.RegisterScene(4, "messageTwoButtons", () => { });
		Player.RegisterScene(5, Visuals, BuildVisuals);
		Player.RegisterScene(Preview, BuildPreview);
		Player.RegisterScene(Bundles, BuildBundles);
	}

	public const string Preview = "carBuilder", Bundles = "bundleGarage";

	static Transform Mesh(string name, GameObject parent)
	{
		GameObject go = Child(name, parent, typeof(SkinnedMeshRenderer));
		go.renderer.material = new Material(Shader.Find("Diffuse"));
		return go.transform;
	}

	// The car builder: the car preview (CarSelector2 over the car prefabs, shown under "cars") and the driver's textures
	// (DriverSelector2 over its body, face, helmet and flag meshes); their buttons send Change / ChangeFlag.
	static void BuildPreview()
	{
		new GameObject("cars");
		var cars = new GameObject("CarSelector").AddComponent<CarSelector2>();
		cars.carPrefabs = new[] { (GameObject)Resources.Load("car1"), (GameObject)Resources.Load("car2") };
		var driver = new GameObject("Driver").AddComponent<DriverSelector2>();
		driver.body = Mesh("body", driver.gameObject);
		driver.face = Mesh("face", driver.gameObject);
		driver.helmet = Mesh("helmet", driver.gameObject);
		driver.flag = Mesh("flag", driver.gameObject);
		driver.body_textures = new[] { "racerRed", "racerBlue" };
		driver.face_textures = new[] { "face1" };
		driver.helmet_textures = new[] { "helmet1" };
		driver.flag_textures = new[] { "flag_Uae", "flag_Qatar" };
	}

	// The older pickers that load their lists and models from asset bundles in StreamingAssets.
	static void BuildBundles()
	{
		var cars = new GameObject("CarSelector").AddComponent<CarSelector>();
		cars.loadingLabel = Child("loading", cars.gameObject, typeof(UILabel)).GetComponent<UILabel>();
		var driver = new GameObject("Driver").AddComponent<DriverSelector>();
		driver.loadingLabel = Child("loading", driver.gameObject, typeof(UILabel)).GetComponent<UILabel>();
		driver.bodyMesh = Mesh("body", driver.gameObject).gameObject;
	}

	static GameObject Child(string name, GameObject parent, params System.Type[] types)
	{
		var go = new GameObject(name, types);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	static UILabelDynamic Label(string name, GameObject parent)
	{
		var l = Child(name, parent, typeof(UILabel)).AddComponent<UILabelDynamic>();
		l.fonts = new[] { new UILabelDynamic.FontsAtlas { language = LanguageCode.EN, font = "Arial" } };
		return l;
	}

	// The grid camera a list of items is created under: UIGridSelected picks the nearest item and remembers it by name.
	static UIGridSelected GridCamera(GameObject ui, string name, GameObject nodes, params GameObject[] forward)
	{
		GameObject cam = Child(name + "Camera", ui, typeof(Camera), typeof(UIDraggableCamera));
		var grid = cam.AddComponent<UIGridSelected>();
		grid.name = name;
		grid.saveSelected = true;
		grid.selectedScale = 0f;
		grid.scrollStrength = 20f;
		grid.nodesParent = nodes;
		grid.forwardOnSelect = forward;
		return grid;
	}

	static ProgressBar Bar(string name, GameObject parent)
	{
		GameObject bar = Child(name, parent);
		Child("background", bar);
		Child("foreground", bar);
		return bar.AddComponent<ProgressBar>();
	}

	static void BuildGarage()
	{
		GameObject ui = new GameObject("UI");
		GameObject gui = Child("GarageGui", ui);
		var garage = gui.AddComponent<GarageGui>();
		garage.handling = Bar("handling", gui);
		garage.topSpeed = Bar("topSpeed", gui);
		garage.acceleration = Bar("acceleration", gui);
		garage.labelCarname = Label("carName", gui);
		gui.AddComponent<UpdateItemsGuiOnSelect>();

		GameObject dialog = Child("BuyMessage", ui);
		Child("Camera", dialog, typeof(Camera));
		var buy = dialog.AddComponent<BuyMessage>();
		buy.items = new List<Item>();
		buy.window = Child("window", dialog);
		buy.moneyLabel = Label("money", buy.window);
		buy.xpLabel = Label("xp", buy.window);
		buy.buyLabel = Label("buy", buy.window);
		buy.notEnoughMessage = Label("notEnough", dialog);

		foreach (var (cat, id) in Buttons)
		{
			GameObject b = Child(cat + id, ui);
			var radio = b.AddComponent<UIRadioButton>();
			radio.onActivateEnable = radio.onActivateDisable = radio.onDeActivateEnable = radio.onDeActivateDisable = new GameObject[0];
			radio.forwardActivate = radio.forwardDeActivate = new GameObject[0];
			radio.forwardActivateByName = new string[0];
			var command = b.AddComponent<CarItemCommand>();
			command.container = new[] { new CarItemCommand.ItemsContainer { category = cat, id = id } };
			command.forwards = new[] { gui };
		}

		GameObject list = Child("CarList", ui);
		UIGridSelected grid = GridCamera(ui, "CarSelection", list, gui);
		var create = list.AddComponent<CreateCarList>();
		create.draggableCamera = grid.GetComponent<UIDraggableCamera>();
	}

	static (GameObject ui, GameObject list, UIGridSelected grid) PlateRow(string gridName, GameObject forward)
	{
		GameObject ui = new GameObject("UI");
		GameObject list = Child("PlateList", ui);
		return (ui, list, GridCamera(ui, gridName, list, forward));
	}

	static void BuildPlateShop()
	{
		// The persistent Manager of the menus: the plate items report their loading to it, the popups go through it.
		if (Object.FindObjectOfType<Manager>() == null) AcademyScenes.Manager();
		GameObject system = new GameObject("PlateSystem");
		var shop = system.AddComponent<NumberPlateSystem>();
		var (ui, list, grid) = PlateRow("PlateSelection", system);
		shop.grid = grid;
		shop.plateCode = Child("code", ui).AddComponent<UIInputDynamic>();
		shop.plateCode.maxChars = 3;
		shop.plateNumber = Child("number", ui).AddComponent<UIInputDynamic>();
		shop.plateNumber.maxChars = 5;
		shop.platePrice = Label("price", ui);
		shop.message = Label("message", ui);
		shop.buyButton = Child("buy", ui);
		var create = list.AddComponent<CreatePlateList>();
		create.draggableCamera = grid.GetComponent<UIDraggableCamera>();
	}

	static void BuildMyPlates()
	{
		new GameObject("PlateSystem");
		if (Object.FindObjectOfType<Manager>() == null) AcademyScenes.Manager();
		// GuiManager's notice label three levels under its camera.
		GameObject gui = new GameObject("GUI");
		gui.AddComponent<GuiManager>().message = Label("notice", Child("Panel", Child("Anchor", Child("Camera", gui, typeof(Camera)))));
		var plates = new GameObject("MyPlates");
		var (ui, list, grid) = PlateRow("MyPlates", plates);
		var load = plates.AddComponent<LoadPlates>();
		load.draggableCamera = grid.GetComponent<UIDraggableCamera>();
		load.grid = grid;
		load.message = Child("noPlates", ui);
		// LoadPlates builds the row under itself: the grid lists its children.
		grid.nodesParent = plates;
	}

	// The visual-upgrade shop: one CarVisual category button "Exhaust" with two parts (each with its "StageSprite").
	static void BuildVisuals()
	{
		var shop = new GameObject("VisualShop").AddComponent<CarVisualManager>();
		shop.upgradeStatus = Child("status", shop.gameObject, typeof(UILabel)).GetComponent<UILabel>();
		shop.purchaseButton = Child("purchase", shop.gameObject);
		GameObject category = Child("Exhaust", shop.gameObject);
		var visual = category.AddComponent<CarVisual>();
		visual.categoryName = "Exhaust";
		visual.itemList = new CarVisual.Item[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject part = Child("part" + i, category);
			Child("StageSprite", part, typeof(UISprite));
			visual.itemList[i] = new CarVisual.Item { obj = part, name = "Pipe " + i, partKey = i.ToString(), price = 300 * (i + 1), xp = 2 * i };
		}
		shop.upgradeButtons = new[] { category };
	}

	/// <summary>Starts a race on the track; SelectedCar2 spawns the chosen car there.</summary>
	public static GameObject RaceCar()
	{
		RaceScenes.StartRace();
		return Object.FindObjectOfType<SelectedCar2>().car;
	}

	public static UIGridSelected Grid(string name)
	{
		foreach (UIGridSelected g in Object.FindObjectsOfType<UIGridSelected>()) if (g.name == name) return g;
		return null;
	}

	/// <summary>The item of the row at index, chosen as the player's drag would: the grid scrolls to it and selects it.</summary>
	public static GameObject Choose(string grid, int index)
	{
		UIGridSelected g = Grid(grid);
		GameObject item = g.nodesParent.transform.GetChild(index).gameObject;
		g.ForceSelected(item);
		Player.RunFrames(30);
		return item;
	}

	public static CarItemCommand Button(string cat, int id)
	{
		foreach (CarItemCommand c in Object.FindObjectsOfType<CarItemCommand>())
			if (c.container[0].category == cat && c.container[0].id == id) return c;
		return null;
	}
}
