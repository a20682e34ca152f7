/*
 * These tests exercise the garage scenes that GarageScenes builds. Money, stars, the chosen car,
 * purchases and plates all live in PlayerPrefsWrapper. Each test sets those prefs, loads a scene,
 * and acts on it through SendMessage or the scripts' public methods. It then checks the prefs, the
 * dialog labels and the race car GarageScenes.RaceCar builds from the saved choice. Helpers look
 * the scene's objects up again after each Load, so they always see the current scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The garage: choosing and buying a car (CreateCarList, CarInformations, BuyMessage, SelectedCar2), upgrades and the
// shop (GarageGui, CarItemCommand, Item, CustomizeCar, EconomyManager, CarVisualManager), and number plates
// (NumberPlateSystem, CreatePlateList, LoadPlates, AttachPlate, AttachNumberPlate, NumberPlate).
public class GarageTests : HostTest
{
	/// <summary>
	/// Found afresh on each use, so it returns the dialog of whichever scene is loaded now.
	/// </summary>
	static BuyMessage Dialog { get { return Find<BuyMessage>(); } }
	/// <summary>
	/// The shown car model of the grid node at that slot in the car selection row.
	/// </summary>
	static GameObject Car(int slot) { return GarageScenes.Grid("CarSelection").nodesParent.transform.GetChild(slot).GetComponent<CarInformations>().currentCarModel; }

	/// <summary>
	/// Prefs are written before the scene loads so its scripts read them at start; five frames let
	/// them finish setting up.
	/// </summary>
	static void OpenGarage(int money, int stars)
	{
		PlayerPrefsWrapper.SetInt("Money", money);
		PlayerPrefsWrapper.SetInt("Star", stars);
		GarageScenes.RegisterAll();
		Load(GarageScenes.Garage);
		Player.RunFrames(5);
	}

	[Fact]
	public void BuyALockedCar_TakesItsMoneySelectsItAndTheRaceSpawnsIt()
	{
		// 6000 money and 3 stars against car2's 5000: after buying, 1000 is left and the stars
		// stay at 3, so stars are a requirement, not a cost.
		OpenGarage(6000, 3);
		Assert.Equal("car1", PlayerPrefsWrapper.GetString("car_body_model"));

		GarageScenes.Choose("CarSelection", 1);
		Assert.Equal("Unlock", Dialog.buyLabel.TextKey);
		Assert.Equal("5000", Dialog.moneyLabel.TextKey);
		// Choosing a locked car only opens the dialog; the saved choice changes only on Buy.
		Assert.Equal("car1", PlayerPrefsWrapper.GetString("car_body_model"));
		Dialog.SendMessage("Buy");

		Assert.Equal("car2", PlayerPrefsWrapper.GetString("car_body_model"));
		Assert.Equal(1000, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(3, PlayerPrefsWrapper.GetInt("Star"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("car2IsPurshased"));

		GameObject car = GarageScenes.RaceCar();
		Assert.Equal("car2(Clone)", car.name);
		Assert.Same(GameObject.Find("cars").transform, car.transform.parent);
		// The race car built from car2 has a peak of 5 × 1.05 = 5.25.
		Assert.Equal(5f * 1.05f, car.GetComponent<CarControl>().motorPerformancePeak, 3);
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// The first row is one coin short, the second one star short. In the third both are short and
	/// the money message is the one shown.
	/// </summary>
	[Theory]
	[InlineData(4999, 3, "Not enough money")]
	[InlineData(5000, 2, "Not enough Stars")]
	[InlineData(100, 0, "Not enough money")]
	public void ACarBeyondMoneyOrStars_IsRefusedAndNothingChanges(int money, int stars, string message)
	{
		OpenGarage(money, stars);
		GarageScenes.Choose("CarSelection", 1);
		Dialog.SendMessage("Buy");

		Assert.Equal(message, Dialog.notEnoughMessage.TextKey);
		Assert.True(Dialog.notEnoughMessage.enabled);
		// A refusal leaves money, the chosen car and the purchase flag all as they were.
		Assert.Equal(money, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal("car1", PlayerPrefsWrapper.GetString("car_body_model"));
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("car2IsPurshased"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void BuyAnUpgrade_TheBarsShowItAndTheCarKeepsItInTheRace()
	{
		OpenGarage(2000, 0);
		GarageGui gui = Find<GarageGui>();
		// The free first stage of the car's "physics" item: power 40, speed 50, handling 30.
		Assert.Equal(new[] { 40, 50, 30 }, new[] { gui.acceleration.Progress, gui.topSpeed.Progress, gui.handling.Progress });

		// Pressing a stage previews its bars (60, 70, 45) and prices it before any purchase. The
		// label reads "Buy" rather than "Unlock" because the car is already owned.
		GarageScenes.Button("physics", 1).SendMessage("OnPress", true);
		Assert.Equal("Buy", Dialog.buyLabel.TextKey);
		Assert.Equal("1500", Dialog.moneyLabel.TextKey);
		Assert.Equal(new[] { 60, 70, 45 }, new[] { gui.acceleration.Progress, gui.topSpeed.Progress, gui.handling.Progress });
		Dialog.SendMessage("Buy");
		Player.RunFrames(3);

		// 2000 less the stage's 1500 leaves 500.
		Assert.Equal(500, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(new[] { 60, 70, 45 }, new[] { gui.acceleration.Progress, gui.topSpeed.Progress, gui.handling.Progress });
		Assert.True(GarageScenes.Button("physics", 1).items[0].IsPurchased());

		CarControl control = GarageScenes.RaceCar().GetComponent<CarControl>();
		// The bought stage reaches the race car: peak 5 × 1.1 = 5.5 and forward grip 1.2.
		Assert.Equal(5f * 1.1f, control.motorPerformancePeak, 3);
		Assert.Equal(1.2f, control.ForwardWheelFriction.grip, 3);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ExhaustParts_OneShown_AStarShortPurchaseIsRefused_ThenBoughtItReplacesTheOther()
	{
		// With 0 stars the second exhaust is refused. Once one star is given it costs 800 of the
		// 1000.
		OpenGarage(1000, 0);
		GameObject car = Car(0);
		Assert.True(car.transform.Find("exhaust1").gameObject.activeSelf);
		Assert.False(car.transform.Find("exhaust2").gameObject.activeSelf);

		GarageScenes.Button("exhaust", 1).SendMessage("OnPress", true);
		Assert.True(car.transform.Find("exhaust2").gameObject.activeSelf);   // the preview
		Dialog.SendMessage("Buy");
		Assert.Equal("Not enough Stars", Dialog.notEnoughMessage.TextKey);
		Assert.Equal(1000, PlayerPrefsWrapper.GetInt("Money"));

		PlayerPrefsWrapper.SetInt("Star", 1);
		GarageScenes.Button("exhaust", 1).SendMessage("OnPress", true);
		Dialog.SendMessage("Buy");
		Assert.Equal(200, PlayerPrefsWrapper.GetInt("Money"));
		Assert.True(car.transform.Find("exhaust2").gameObject.activeSelf);
		Assert.False(car.transform.Find("exhaust1").gameObject.activeSelf);

		// An owned part is equipped at once, with no dialog and no charge.
		GarageScenes.Button("exhaust", 0).SendMessage("OnPress", true);
		Assert.True(car.transform.Find("exhaust1").gameObject.activeSelf);
		Assert.False(car.transform.Find("exhaust2").gameObject.activeSelf);
		Assert.Equal(200, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// Types both fields, then sends OnInputChanged with a placeholder character so the shop prices
	/// what was typed.
	/// </summary>
	static NumberPlateSystem Type(string code, string number)
	{
		NumberPlateSystem shop = Find<NumberPlateSystem>();
		shop.plateCode.text = code;
		shop.plateNumber.text = number;
		shop.SendMessage("OnInputChanged", 'x');
		return shop;
	}

	[Fact]
	public void BuyAPlate_SelectItInTheGarage_TheCarShowsIt_ThenSellIt()
	{
		PlayerPrefsWrapper.SetInt("Money", 6000);
		GarageScenes.RegisterAll();
		Load(GarageScenes.PlateShop);
		NumberPlateSystem shop = Type("AB", "121");
		Assert.Equal("5500", shop.platePrice.TextKey);      // 2500 + 2500 (palindrome) + 500
		// 6000 less 5500 leaves 500.
		shop.Purchase();
		Assert.Equal(500, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal("Purchased", shop.message.TextKey);

		Load(GarageScenes.MyPlates);
		// Choosing an owned plate saves its code and number as the current plate.
		GarageScenes.Choose("MyPlates", 0);
		Assert.Equal("AB", PlayerPrefsWrapper.GetString("PlateCode"));
		Assert.Equal("121", PlayerPrefsWrapper.GetString("PlateNumber"));

		// A NumberPlate whose children are named Label(code) and Label(number) fills them from the
		// saved plate within one frame.
		var labels = new GameObject("plateHud", typeof(NumberPlate));
		var code = new GameObject("Label(code)", typeof(UILabel)); code.transform.parent = labels.transform;
		var number = new GameObject("Label(number)", typeof(UILabel)); number.transform.parent = labels.transform;
		Player.RunFrames(1);
		Assert.Equal("121", number.GetComponent<UILabel>().text);
		Assert.Equal("AB", code.GetComponent<UILabel>().text);

		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		GameObject plate = GarageScenes.RaceCar().transform.Find("plate").GetComponent<AttachPlate>().modelObject;
		Assert.Equal("AB", plate.transform.Find("label(code)").GetComponent<UILabelDynamic>().TextKey);
		Assert.Equal("121", plate.transform.Find("label(number)").GetComponent<UILabelDynamic>().TextKey);

		Load(GarageScenes.MyPlates);
		GarageScenes.Choose("MyPlates", 0);
		Find<LoadPlates>().SellPlate();
		Find<LoadPlates>().SendMessage("OnSellNo");                               // kept after all
		Player.Step();
		Assert.Single(Find<LoadPlates>().GetComponentsInChildren<PlateInformations>());
		GarageScenes.Choose("MyPlates", 0);
		Find<LoadPlates>().SellPlate();
		Find<LoadPlates>().SendMessage("OnSellYes");
		// The sale returns 5500 × 0.8 = 4400, and the purchased list is emptied.
		Assert.Equal(500 + 4400, PlayerPrefsWrapper.GetInt("Money"));   // less the 20 % kept by the shop
		Assert.Equal("", PlayerPrefsWrapper.GetString("PurchasedPlates"));
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// In the second row the typed code is "ABCD", so cutting to 3 letters is checked. The third
	/// row's 22000 is one more than the money, so it is refused and nothing is taken.
	/// </summary>
	[Theory]
	[InlineData("AB", "121", 6000, "5500", "Purchased", 500)]          // 2500 + 2500 (palindrome) + 500
	[InlineData("ABC", "12345", 6000, "350", "Purchased", 5650)]       // 100 + 250; the code is cut to 3 letters
	[InlineData("A", "7", 21999, "22000", "Not Enough Money", 21999)]  // one letter, one digit: both tiers doubled
	public void PlatePrices_ByLengthAndPalindrome_AndTooLittleMoneyIsRefused(string code, string number, int money, string price, string message, int moneyAfter)
	{
		PlayerPrefsWrapper.SetInt("Money", money);
		GarageScenes.RegisterAll();
		Load(GarageScenes.PlateShop);
		NumberPlateSystem shop = Type(code + (code.Length == 3 ? "D" : ""), number);
		Assert.Equal(price, shop.platePrice.TextKey);
		shop.Purchase();
		Assert.Equal(message, shop.message.TextKey);
		Assert.Equal(moneyAfter, PlayerPrefsWrapper.GetInt("Money"));
		// The preview plate shows the code as cut, even when the purchase was refused.
		Assert.Equal(code, Find<PlateInformations>().modelObject.transform.Find("label(code)").GetComponent<UILabelDynamic>().TextKey);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void APlateBoughtTwice_IsRefusedAsAlreadyPurchased_WhateverTheCase()
	{
		// The first buy costs 5500, leaving 14500. The same plate in lower case is then refused,
		// and the list still holds one entry.
		PlayerPrefsWrapper.SetInt("Money", 20000);
		GarageScenes.RegisterAll();
		Load(GarageScenes.PlateShop);
		Type("AB", "121").Purchase();
		NumberPlateSystem shop = Type("ab", "121");
		shop.Purchase();
		Assert.Equal("Already purchased", shop.message.TextKey);
		Assert.Equal(14500, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Single(NumberPlateSystem.getPurchasedPlates("PurchasedPlates"));
	}

	[Fact]
	public void VisualShop_ChecksStarsThenMoney_AndOnePartStaysInstalledPerCategory()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		PlayerPrefsWrapper.SetInt("Money", 1000);
		GarageScenes.RegisterAll();
		Load(GarageScenes.Visuals);
		// Activate opens the shop on item 0: 300 money and no XP, so 1000 becomes 700 and
		// car1_Exhaust_0 is set to 1.
		CarVisualManager shop = Find<CarVisualManager>();
		shop.SendMessage("Activate", shop.gameObject);
		Assert.Equal("Pipe 0\nPrice: 300  XP: 0", shop.upgradeStatus.text);
		shop.Purchase();
		Assert.Equal(700, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("car1_Exhaust_0"));

		// Item 1 needs 2 XP and 600. The XP check fails first even though 700 would pay for it;
		// then with 500 money the money check fails.
		shop.SetItem("1");
		shop.Purchase();
		Assert.Equal("Not enough XP!\nYou need 2 XP", shop.upgradeStatus.text);
		PlayerPrefsWrapper.SetInt("Star", 2);
		PlayerPrefsWrapper.SetInt("Money", 500);
		shop.Purchase();
		Assert.Equal("Not enough Money!\nYou need $600", shop.upgradeStatus.text);
		PlayerPrefsWrapper.SetInt("Money", 600);
		shop.Purchase();
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("Money"));
		// Installing item 1 clears item 0's flag, so only one exhaust stays installed.
		Assert.Equal(new[] { 0, 1 }, new[] { PlayerPrefsWrapper.GetInt("car1_Exhaust_0"), PlayerPrefsWrapper.GetInt("car1_Exhaust_1") });
		shop.SetItem("1");
		Assert.Equal("This item is already installed", shop.upgradeStatus.text);
		Assert.Empty(Player.Exceptions);
	}
}
