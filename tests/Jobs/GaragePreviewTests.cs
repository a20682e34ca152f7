using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// The garage's other pickers: the car builder's preview, driver suit and flag (CarSelector2, DriverSelector2) that the
// race car then carries (SelectedCar2 with SetFlag, RacerBodySelection, AttachNumberPlate); the spinning garage car
// (RotateOnSelect), the car cycle FSM actions, the asset-bundle pickers (CarSelector, DriverSelector), and the
// equipment that applies what was got (EquipItems, EquipRandomItem, UIEquipmentSlot).
public class GaragePreviewTests : HostTest
{
	static string Texture(Transform t) { return t.renderer.material.mainTexture.name; }

	[Fact]
	public void PickCarSuitAndFlagInThePreview_TheRaceCarCarriesThemWithThePlate()
	{
		PlayerPrefsWrapper.SetString("PlateCode", "AB");
		PlayerPrefsWrapper.SetString("PlateNumber", "121");
		GarageScenes.RegisterAll();
		Load(GarageScenes.Preview);
		CarSelector2 cars = Find<CarSelector2>();
		DriverSelector2 driver = Find<DriverSelector2>();
		// A first visit: the first car, suit and flag become the choice. The preview car is inert; its clicks come here.
		Assert.Equal("car1", PlayerPrefsWrapper.GetString("car_body_model"));
		Assert.Equal("racerRed", PlayerPrefsWrapper.GetString("driver_body_texture"));
		Assert.Equal("flag_Uae", PlayerPrefsWrapper.GetString("driver_flag_texture"));
		Assert.Same(GameObject.Find("cars").transform, cars.car.transform.parent);
		Assert.All(cars.car.GetComponents<MonoBehaviour>().Where(m => !(m is ForwardOnMouseDown)), m => Assert.False(m.enabled));
		Assert.Same(cars.gameObject, cars.car.GetComponent<ForwardOnMouseDown>().to[0]);

		Player.RunSeconds(1f);
		cars.SendMessage("Change");
		cars.SendMessage("Change");   // a second press within a second is ignored
		Assert.Equal("car2(Clone)", cars.car.name);
		Assert.Equal("car2", PlayerPrefsWrapper.GetString("car_body_model"));
		driver.Change();
		driver.ChangeFlag();
		Assert.Equal("racerBlue", Texture(driver.body));
		Assert.Equal("flag_Qatar", Texture(driver.flag));

		GameObject car = GarageScenes.RaceCar();
		Assert.Equal("car2(Clone)", car.name);
		Assert.Equal("flag_Qatar", Texture(car.transform.Find("RacerFlagDrive/pole")));
		Assert.True(car.transform.Find("RacerFlagDrive").GetComponent<Animation>().IsPlaying("wave"));
		Assert.Equal("racerBlue", Texture(car.transform.Find("RacerSeatPosition/Racer(Clone)/body")));
		Transform plate = car.transform.Find("plate/plate_short(Clone)");
		Assert.Equal("AB", plate.Find("label(code)").GetComponent<UILabelDynamic>().TextKey);
		Assert.Equal("121", plate.Find("label(number)").GetComponent<UILabelDynamic>().TextKey);
		Assert.Equal("Short", PlayerPrefsWrapper.GetString("plate_type"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TheChosenGarageCarSpins_TheCycleWraps_AndTheBundlePickersLoadAndStep()
	{
		GarageScenes.RegisterAll();
		Load(GarageScenes.Garage);
		Player.RunFrames(5);
		Transform row = GarageScenes.Grid("CarSelection").nodesParent.transform;
		Transform shown = row.GetChild(0).GetComponent<CarInformations>().currentCarModel.transform;
		float before = shown.eulerAngles.y;
		Player.RunFrames(10);
		Assert.Equal(18f, Mathf.DeltaAngle(before, shown.eulerAngles.y), 2);   // 90 degrees a second
		GarageScenes.Grid("CarSelection").transform.position = row.GetChild(1).position;   // the player drags to the next car
		Player.RunFrames(30);
		Assert.False(row.GetChild(0).GetComponent<RotateOnSelect>().enabled);
		Assert.True(row.GetChild(1).GetComponent<RotateOnSelect>().enabled);

		// The car cycle menu's FSM actions step through the cars' events and wrap at both ends.
		var fsm = new Fsm();
		var index = new FsmInt { Value = 1 };
		FsmEvent[] events = { new FsmEvent("car1"), new FsmEvent("car2"), new FsmEvent("car3") };
		new ShowNextCar { Fsm = fsm, currentCar = index, cars = events }.OnEnter();
		new ShowNextCar { Fsm = fsm, currentCar = index, cars = events }.OnEnter();
		new ShowPreviousCar { Fsm = fsm, currentCar = index, cars = events }.OnEnter();
		Assert.Equal(new[] { "car3", "car1", "car3" }, fsm.EventLog);

		// A stored car the bundles no longer hold falls back to the first.
		PlayerPrefsWrapper.SetString("car_body_model", "car9");
		Load(GarageScenes.Bundles);
		CarSelector cars = Find<CarSelector>();
		DriverSelector driver = Find<DriverSelector>();
		Player.RunUntil(() => cars.loadingLabel.text == "loading done" && driver.loadingLabel.text == "loading done", 5f);
		Assert.Equal("car1(Clone)", cars.car.name);
		Assert.Equal("racerRed", Texture(driver.bodyMesh.transform));
		cars.car.SendMessage("OnMouseDown");   // the click on the preview, passed on by ForwardOnMouseDown
		Assert.Equal("car2(Clone)", cars.car.name);
		Assert.Equal("car2", PlayerPrefsWrapper.GetString("car_body_model"));
		driver.SendMessage("OnMouseDown");
		Assert.Equal("racerBlue", Texture(driver.bodyMesh.transform));
		driver.SendMessage("OnMouseDown");
		Assert.Equal("racerRed", PlayerPrefsWrapper.GetString("driver_body_texture"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void Equipment_WearsTheListedAndRandomItems_AndASlotTakesOnlyItsOwnKind()
	{
		InvDatabase db = null;
		GameObject driver = null;
		Player.Build(() =>
		{
			db = new GameObject("items").AddComponent<InvDatabase>();
			db.databaseID = 1;
			db.items.Add(new InvBaseItem { id16 = 0, name = "Suit", slot = InvBaseItem.Slot.Body, minItemLevel = 3, maxItemLevel = 5 });
			driver = new GameObject("driver");
			driver.AddComponent<EquipItems>().itemIDs = new[] { 1 << 16, (1 << 16) | 7 };   // the second is no item: skipped
		});
		Player.RunFrames(2);
		InvEquipment worn = driver.GetComponent<InvEquipment>();
		InvGameItem suit = worn.GetItem(InvBaseItem.Slot.Body);
		Assert.Equal("Suit", suit.baseItem.name);
		Assert.InRange(suit.itemLevel, 3, 5);
		Assert.Null(driver.GetComponent<EquipItems>());

		db.items[0] = new InvBaseItem { id16 = 0, name = "Shield", slot = InvBaseItem.Slot.Shield };
		var random = new GameObject("random").AddComponent<EquipRandomItem>();
		random.equipment = worn;
		random.SendMessage("OnClick");
		Assert.Equal("Shield", worn.GetItem(InvBaseItem.Slot.Shield).baseItem.name);

		var body = new GameObject("bodySlot").AddComponent<UIEquipmentSlot>();
		body.equipment = worn;
		body.slot = InvBaseItem.Slot.Body;
		var shield = new GameObject("shieldSlot").AddComponent<UIEquipmentSlot>();
		shield.equipment = worn;
		shield.slot = InvBaseItem.Slot.Shield;
		body.SendMessage("OnClick");     // takes the suit off
		Assert.Null(worn.GetItem(InvBaseItem.Slot.Body));
		shield.SendMessage("OnClick");   // a suit is no shield: refused
		Assert.Equal("Shield", worn.GetItem(InvBaseItem.Slot.Shield).baseItem.name);
		body.SendMessage("OnClick");     // back on
		Assert.Same(suit, worn.GetItem(InvBaseItem.Slot.Body));
		Assert.Empty(Player.Exceptions);
	}
}
