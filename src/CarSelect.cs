/*
 * Runs the car choice menu. Prepare loads the balance and unlock flags from PlayerPrefs; Next,
 * Prev and Buy change the shown index or unlock state and redraw through FormUI. Only the chosen
 * car model is active, btnNext works only for unlocked cars, and btnBuy shows only for locked
 * ones. StartGame saves the chosen car number and loads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarSelect : MonoBehaviour 
{
	public CarSample[] cars;
	public bool openAllCars;
	
	public Button btnNext;
	public Button btnBuy;
	
	public Text txtBalance, txtCost, txtPower, txtSpeed;

	private int ind = 0;
	
	private int balance = 0;
	/// <summary>
	/// One flag per car slot, 1 meaning unlocked; FormUI reads it at ind, so cars needs at most 3
	/// entries.
	/// </summary>
	private int[] enabledCars = new int[3];
	
	// Use this for initialization
	void Start () 
	{
		Prepare();
	}
	
	public void Prepare()
	{
		ind = 0;
		
		balance = PlayerPrefs.GetInt("balance");
		
		for(int i = 0; i < enabledCars.Length; i++)
		{
			enabledCars[i] = PlayerPrefs.GetInt("car" + i + "Enabled", 0);
		}
		
		// The first car is unlocked whatever is stored.
		enabledCars[0] = 1;
		
		if(openAllCars)
		{
			for(int i = 0; i < enabledCars.Length; i++)
			{
				enabledCars[i] = 1;
			}
		}
		
		FormUI();
		
		Time.timeScale = 1;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
	}
	
	public void Next()
	{
		ind++;
		// Wraps around, so with 3 cars index 2 goes to 0.
		ind = ind % cars.Length;
		
		FormUI();
	}
	
	public void Prev()
	{
		ind--;
		
		if(ind < 0)
		{
			ind = cars.Length - 1;
		}
		
		FormUI();
	}
	
	void FormUI()
	{
		txtBalance.text = "$ " + balance;
		txtSpeed.text = "Speed: " + cars[ind].speed;
		txtPower.text = "Power: " + cars[ind].power;
		txtCost.text = "Cost: " + cars[ind].cost;
		
		for(int i = 0; i < cars.Length; i++)
		{
			cars[i].gameObject.SetActive(false);
		}
		cars[ind].gameObject.SetActive(true);
		
		if(enabledCars[ind] == 0)
		{
			btnNext.interactable = false;
		}
		else
		{
			btnNext.interactable = true;
		}
		
		if(balance < cars[ind].cost)
		{
			btnBuy.interactable = false;
		}
		else
		{
			btnBuy.interactable = true;
		}
		
		if(enabledCars[ind] == 1)
		{
			btnBuy.gameObject.SetActive(false);
		}
		else
		{
			btnBuy.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Does nothing if the balance is short. Otherwise it takes the cost, unlocks the car and saves
	/// both balance and flag before redrawing.
	/// </summary>
	public void Buy()
	{
		if(balance < cars[ind].cost)
			return;
		
		balance -= cars[ind].cost;
		enabledCars[ind] = 1;
		
		PlayerPrefs.SetInt("balance", balance);
		PlayerPrefs.SetInt("car" + ind + "Enabled", 1);
		
		FormUI();
	}
	
	public void StartGame()
	{
		int carNo = 0;
		
		// Indices 0 to 2 map to the same number; any other index saves 0.
		switch(ind)
		{
			case 0:
				carNo = 0;
				break;
			case 1:
				carNo = 1;
				break;
			case 2:
				carNo = 2;
				break;
		}
		
		PlayerPrefs.SetInt("carNo", carNo);
		
		Application.LoadLevel("Game");	
	}
	
	public void Back()
	{
		Application.LoadLevel("FirstScene");
	}
}
