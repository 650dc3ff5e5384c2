// The start: does Unity's part for the menu and the game scene. It builds each scene from the
// scripts, sets the fields a scene would set, sends the messages Unity sends and prints what the
// scripts compute.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
	/// <summary>
	/// The component is created on a fresh object at (x, 0, z). SetParent with null leaves it at
	/// the root.
	/// </summary>
	static T Make<T>(string name, float x = 0f, float z = 0f, Transform parent = null) where T : Component, new()
	{
		T c = new GameObject(name).AddComponent<T>();
		c.transform.position = new Vector3(x, 0f, z);
		c.transform.SetParent(parent);
		return c;
	}
	
	static void Main()
	{
		Menu();
		Game();
	}
	
	static void Menu()
	{
		Console.WriteLine("== Menu");
		// Cars cost 0, 400 and 800, with speed 100, 120, 140 and power 50, 75, 100.
		CarSelect menu = Make<CarSelect>("CarSelect");
		menu.cars = new CarSample[3];
		for(int i = 0; i < 3; i++)
		{
			menu.cars[i] = Make<CarSample>("Car" + i);
			menu.cars[i].cost = 400 * i;
			menu.cars[i].speed = 100 + 20 * i;
			menu.cars[i].power = 50 + 25 * i;
		}
		menu.btnNext = Make<Button>("Next");
		menu.btnBuy = Make<Button>("Buy");
		menu.txtBalance = Make<Text>("Balance");
		menu.txtCost = Make<Text>("Cost");
		menu.txtPower = Make<Text>("Power");
		menu.txtSpeed = Make<Text>("Speed");
		GetMoney money = Make<GetMoney>("GetMoney");
		money.menu = menu;
		// Start is sent by hand as a scene would, and it must come before any button call.
		menu.gameObject.SendMessage("Start");
		money.gameObject.SendMessage("Start");
		Show(menu, "Start");
		// The video counts as watched at once, so the balance grows by 500 and is enough for car 1
		// at 400.
		money.GetMeMoney();
		Show(menu, "GetMeMoney");
		menu.Next();
		Show(menu, "Next");
		menu.Buy();
		Show(menu, "Buy");
		menu.StartGame();
		// After one Next and a Buy the menu sits on car 1, which is the carNo printed.
		Console.WriteLine("StartGame: loaded " + Application.loadedLevelName + ", carNo " + PlayerPrefs.GetInt("carNo"));
	}
	
	static void Show(CarSelect menu, string action)
	{
		Console.WriteLine(action + ": " + menu.txtBalance.text + ", " + menu.txtCost.text + ", Buy shown " + menu.btnBuy.gameObject.activeSelf + ", Next usable " + menu.btnNext.interactable);
	}
	
	static CarAI Car(string name, float x, float z, bool ai)
	{
		CarAI car = Make<CarAI>(name, x, z);
		car.gameObject.AddComponent<Rigidbody>();
		car.car = car.transform;
		car.AI = ai;
		Make<Camera>(name + "Camera", 0f, 0f, car.transform);
		car.wheels = new Transform[] { Make<Transform>("WheelL", 0f, 0f, car.transform), Make<Transform>("WheelR", 0f, 0f, car.transform) };
		return car;
	}
	
	static string Where(CarAI car)
	{
		return car.gameObject.name + " speed " + car.currentSpeed.ToString("F2") + " at (" + car.transform.position.x.ToString("F2") + ", " + car.transform.position.z.ToString("F2") + ")";
	}
	
	static void Frame(GameObject[] scene)
	{
		// Update goes to every object before any FixedUpdate. Physics then moves the bodies by the
		// velocity FixedUpdate set. Clearing the keys last makes each key event last one frame.
		foreach(string message in new[] { "Update", "FixedUpdate" })
		{
			foreach(GameObject go in scene)
				go.SendMessage(message);
		}
		Physics.Simulate(Time.deltaTime);
		Input.keysDown.Clear();
		Input.keysUp.Clear();
	}
	
	static void Game()
	{
		Console.WriteLine("== Game");
		CarAI player = Car("Player", 0f, 10f, false);
		CarAI ai = Car("AI", 3f, 0f, true);
		ai.SetTarget(player.transform);
		Obstacle obstacle = Make<Obstacle>("Obstacle", 5f, 4f);
		ai.AddObstacle(obstacle);
		BreakController brake = Make<BreakController>("BrakeButton");
		brake.car = player;
		Bullet bullet = Make<Bullet>("Bullet");
		bullet.speed = 50f;
		bullet.hitVFX = Make<ParticleSystem>("HitVFX", 0f, 0f, bullet.transform);
		Collider target = Make<Collider>("Target", 0f, 30f);
		Damageble damageble = target.gameObject.AddComponent<Damageble>();
		RectTransform frame = Make<RectTransform>("Bar");
		frame.sizeDelta = new Vector2(200f, 20f);
		ProgressBar bar = frame.gameObject.AddComponent<ProgressBar>();
		bar.horizontal = true;
		bar.mask = Make<RectTransform>("Mask", 0f, 0f, frame);
		bar.bg = Make<RectTransform>("Background", 0f, 0f, frame);
		// Only these objects get messages. The obstacle, the target, the cameras and the wheels
		// get none.
		GameObject[] scene = { player.gameObject, ai.gameObject, brake.gameObject, bullet.gameObject, frame.gameObject };
		foreach(GameObject go in scene)
			go.SendMessage("Awake");
		Console.WriteLine("Awake: bar mask width " + bar.mask.rect.width);
		foreach(GameObject go in scene)
			go.SendMessage("Start");
		
		Time.deltaTime = 0.1f;
		// Frame i is at t = i × 0.1 s. Shift is held from frame 1 to 15, the brake from 15 to 20,
		// and A from 20 to 30.
		for(int i = 1; i <= 40; i++)
		{
			if(i == 1)
				Input.keysDown.Add(KeyCode.LeftShift);
			if(i == 15)
			{
				Input.keysUp.Add(KeyCode.LeftShift);
				brake.OnPointerDown(new PointerEventData());
			}
			if(i == 20)
			{
				brake.OnPointerUp(new PointerEventData());
				Input.keysDown.Add(KeyCode.A);
			}
			if(i == 30)
				Input.keysUp.Add(KeyCode.A);
			Frame(scene);
			// There is no collision detection: the host sends the triggers.
			if(bullet != null && bullet.transform.position.z >= target.transform.position.z)
				bullet.gameObject.SendMessage("OnTriggerEnter", target);
			// The obstacle is dropped once the AI car has passed its z of 4.
			if(ai.firstObstacle != null && ai.transform.position.z > obstacle.transform.position.z)
				ai.RemoveObstacle(obstacle);
			// The value rises by 2.5 a frame, reaching 100 at frame 40.
			bar.SetVal(2.5f * i);
			if(i % 5 == 0)
				Console.WriteLine("t=" + (i * 0.1f).ToString("F1") + "s: " + Where(player) + "; " + Where(ai) + "; target health " + damageble.health + "; bar mask width " + bar.mask.rect.width);
		}
		
		// Hit(0, 1) stops the car and destroys it later. The loop runs frames until ai compares
		// equal to null and reports that time.
		ai.Hit(0f, 1);
		Console.WriteLine("Hit(0, 1): " + Where(ai));
		int frames = 0;
		while(ai != null)
		{
			Frame(scene);
			frames++;
		}
		Console.WriteLine("AI car destroyed after " + (frames * 0.1f).ToString("F1") + "s");
	}
}
