/*
 * Tests for the car shop menu, the rewarded-video money and the progress bar. Start wires a
 * CarSelect with three cars costing 0, 400 and 800, plus buttons and texts, then sends Start. Each
 * test then calls Next, Prev, Buy, Back or StartGame and checks the texts, button states, saved
 * prefs and loaded level. Bar builds a 200 × 20 bar with mask and background children and sends
 * Awake. Its tests read widths and offsets back through RectTransform.rect.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : HostTests
{
	/// <summary>
	/// C# runs this initializer before the HostTests constructor, so prefs are reset only
	/// afterwards; CarSelect's Start is sent later, inside Start().
	/// </summary>
	CarSelect menu = Make<CarSelect>();
	
	// Three cars costing 0, 400 and 800, as the menu scene holds them.
	void Start(bool openAllCars = false)
	{
		menu.cars = new CarSample[3];
		for(int i = 0; i < 3; i++)
		{
			menu.cars[i] = Make<CarSample>();
			menu.cars[i].cost = 400 * i;
		}
		menu.btnNext = Make<Button>();
		menu.btnBuy = Make<Button>();
		menu.txtBalance = Make<Text>();
		menu.txtCost = Make<Text>();
		menu.txtPower = Make<Text>();
		menu.txtSpeed = Make<Text>();
		menu.openAllCars = openAllCars;
		menu.gameObject.SendMessage("Start");
	}
	
	bool BuyShown
	{
		get { return menu.btnBuy.gameObject.activeSelf; }
	}
	
	[Fact]
	public void MenuShowsBuysAndStartsTheGame()
	{
		// Balance 500 buys the 400 car and leaves 100, which is then too little for the 800 car.
		// StartGame from the third car saves carNo 2.
		PlayerPrefs.SetInt("balance", 500);
		Start();
		Assert.Equal("$ 500", menu.txtBalance.text);
		Assert.True(menu.btnNext.interactable && !BuyShown);
		menu.Next();
		Assert.Equal("Cost: 400", menu.txtCost.text);
		Assert.True(menu.cars[1].gameObject.activeSelf && !menu.cars[0].gameObject.activeSelf);
		Assert.True(!menu.btnNext.interactable && BuyShown && menu.btnBuy.interactable);
		menu.Buy();
		Assert.Equal("$ 100", menu.txtBalance.text);
		Assert.Equal(100, PlayerPrefs.GetInt("balance"));
		Assert.Equal(1, PlayerPrefs.GetInt("car1Enabled"));
		Assert.True(menu.btnNext.interactable && !BuyShown);
		menu.Next();
		Assert.False(menu.btnBuy.interactable);
		menu.StartGame();
		Assert.Equal(2, PlayerPrefs.GetInt("carNo"));
		Assert.Equal("Game", Application.loadedLevelName);
	}
	
	[Fact]
	public void MenuUnlocksWrapsRefusesShortBalanceAndGoesBack()
	{
		// Buy stays hidden on car 0 even with car0Enabled saved as 0. From car 0 Prev wraps to the
		// last car and Next wraps back. With balance 0 the Buy on car 1 is refused. Back and
		// Escape in Update both load FirstScene.
		PlayerPrefs.SetInt("car0Enabled", 0);
		Start();
		Assert.False(BuyShown);
		menu.Prev();
		Assert.Equal("Cost: 800", menu.txtCost.text);
		menu.Next();
		Assert.Equal("Cost: 0", menu.txtCost.text);
		menu.Next();
		menu.Buy();
		Assert.True(BuyShown);
		Assert.Equal(0, PlayerPrefs.GetInt("car1Enabled"));
		menu.Back();
		Assert.Equal("FirstScene", Application.loadedLevelName);
		Application.loadedLevelName = null;
		Input.keysDown.Add(KeyCode.Escape);
		menu.gameObject.SendMessage("Update");
		Assert.Equal("FirstScene", Application.loadedLevelName);
		
		// With openAllCars, car 1 shows no Buy even though it was never bought.
		Start(true);
		menu.Next();
		Assert.False(BuyShown);
	}
	
	[Fact]
	public void WatchedVideoAddsFiveHundredToTheBalance()
	{
		Start();
		GetMoney money = Make<GetMoney>();
		money.menu = menu;
		money.gameObject.SendMessage("Start");
		// Ads here finish at once, so one call is expected to add 500 to the saved balance and
		// refresh the menu text.
		money.GetMeMoney();
		Assert.Equal(500, PlayerPrefs.GetInt("balance"));
		Assert.Equal("$ 500", menu.txtBalance.text);
	}
	
	ProgressBar Bar()
	{
		// The mask and background are parented to the bar before Awake, since their rect widths
		// are read through this 200 × 20 parent.
		RectTransform bar = Make<RectTransform>();
		bar.sizeDelta = new Vector2(200f, 20f);
		ProgressBar progress = bar.gameObject.AddComponent<ProgressBar>();
		progress.horizontal = true;
		progress.mask = Make<RectTransform>();
		progress.bg = Make<RectTransform>();
		progress.mask.SetParent(bar);
		progress.bg.SetParent(bar);
		bar.gameObject.SendMessage("Awake");
		return progress;
	}
	
	[Fact]
	public void ProgressBarDrawsHalfThenTheValueAndLaysOutItsBackground()
	{
		ProgressBar bar = Bar();
		// After Awake the bar shows half, 100 of 200, with the mask shifted by (100 − 200) / 2 =
		// −50. SetVal(25) gives 50, a quarter. After Start the background spans the full 200. Set
		// vertical, the width stays 200 and y becomes −7.5, which is (5 − 20) / 2 for a quarter of
		// 20.
		Assert.Equal(100f, bar.mask.rect.width);
		Assert.Equal(-50f, bar.mask.localPosition.x);
		bar.SetVal(25f);
		Assert.Equal(50f, bar.mask.rect.width);
		bar.gameObject.SendMessage("Start");
		Assert.Equal(200f, bar.bg.rect.width);
		bar.horizontal = false;
		bar.SetVal(25f);
		Assert.Equal(200f, bar.mask.rect.width);
		Assert.Equal(-7.5f, bar.mask.localPosition.y);
	}
	
	[Fact]
	public void ProgressBarClampsAndTakesANewRangeAtTheNextSetVal()
	{
		ProgressBar bar = Bar();
		// 150 fills the bar and −10 empties it. SetMax alone leaves the width, and the next
		// SetVal(100) of 200 then gives half, 100.
		bar.SetVal(150f);
		Assert.Equal(200f, bar.mask.rect.width);
		bar.SetVal(-10f);
		Assert.Equal(0f, bar.mask.rect.width);
		bar.SetMax(200f);
		Assert.Equal(0f, bar.mask.rect.width);
		bar.SetVal(100f);
		Assert.Equal(100f, bar.mask.rect.width);
	}
}
