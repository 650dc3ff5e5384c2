/*
 * Unit tests that drive the game scripts through the Unity host, with no engine running. HostTests
 * resets the shared static host state and offers two helpers: Make builds an object, and Frames
 * sends Update then FixedUpdate and clears the keys. CarTests builds wired cars, bullets and a
 * brake button. It presses keys or calls methods, runs frames, and reads speed, steer and lifetime
 * back from public fields, a private field read by reflection, and the Rigidbody velocity. The
 * speed, position and lifetime checks rest on fixed frame times of 0.1 or 0.25 seconds.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean host: no saved prefs, no keys, a fixed frame time.
/// </summary>
public class HostTests
{
	/// <summary>
	/// xUnit builds a new test-class instance for each test, so this reset runs before every test.
	/// Prefs, keys, acceleration, deltaTime and the loaded level are static and shared, which is
	/// also why parallel runs are turned off.
	/// </summary>
	public HostTests()
	{
		PlayerPrefs.DeleteAll();
		Input.keysDown.Clear();
		Input.keysUp.Clear();
		Input.acceleration = new Vector3();
		Time.deltaTime = 0.1f;
		Application.loadedLevelName = null;
	}
	
	/// <summary>
	/// Each object is named after its component type and placed at (x, 0, z) with no parent;
	/// callers parent it themselves with SetParent.
	/// </summary>
	protected static T Make<T>(float x = 0f, float z = 0f) where T : Component, new()
	{
		T c = new GameObject(typeof(T).Name).AddComponent<T>();
		c.transform.position = new Vector3(x, 0f, z);
		return c;
	}
	
	/// <summary>
	/// Runs frames as Unity does: Update, FixedUpdate, then the keys of that frame are gone.
	/// </summary>
	protected static void Frames(Component c, int count)
	{
		// Keys are cleared after both messages, so a key added before the call counts as pressed
		// only in the first frame.
		for(int i = 0; i < count; i++)
		{
			c.gameObject.SendMessage("Update");
			c.gameObject.SendMessage("FixedUpdate");
			Input.keysDown.Clear();
			Input.keysUp.Clear();
		}
	}
}

public class CarTests : HostTests
{
	/// <summary>
	/// The fields are wired before Start is sent, so Start sees the body, wheels and child camera.
	/// One wheel is enough here.
	/// </summary>
	static CarAI Car(bool ai, float x = 0f)
	{
		CarAI car = Make<CarAI>(x);
		car.gameObject.AddComponent<Rigidbody>();
		car.car = car.transform;
		car.AI = ai;
		car.wheels = new Transform[] { Make<Transform>() };
		Make<Camera>().transform.SetParent(car.transform);
		car.gameObject.SendMessage("Start");
		return car;
	}
	
	// The sideways steer, read back from the velocity FixedUpdate sets: half speed times direction.
	static float Steer(CarAI car)
	{
		// currentSpeed must not be zero here; Steer is only called while the car moves.
		return car.GetComponent<Rigidbody>().velocity.x / (0.5f * car.currentSpeed);
	}
	
	static void Press(KeyCode key, bool down = true)
	{
		(down ? Input.keysDown : Input.keysUp).Add(key);
	}
	
	[Fact]
	public void PlayerCarSteersWithAAndDAndStraightensOnRelease()
	{
		// A is held for 15 frames, and then 6 frames after release bring the steer back to 0. The
		// steer must be -1 and the wheel must have turned off identity.
		CarAI car = Car(false);
		Press(KeyCode.A);
		Frames(car, 15);
		Assert.Equal(-1f, Steer(car), 3);
		Assert.NotEqual(Quaternion.identity.w, car.wheels[0].rotation.w);
		Press(KeyCode.A, false);
		Frames(car, 6);
		Assert.Equal(0f, Steer(car), 3);
		Press(KeyCode.D);
		Frames(car, 3);
		Assert.True(Steer(car) > 0f);
	}
	
	[Fact]
	public void NitroRisesAndDrainsTheStockAndBrakingIsTenTimesHarder()
	{
		// At 0.25 s per frame the asserted speeds are 25, 23.75, 11.25, 20 and 22.5. The drop from
		// 23.75 to 11.25 is 12.5, ten times the 1.25 of the frame before. With endlessNitro the
		// speed rises again even though the stock is 0.
		Time.deltaTime = 0.25f;
		CarAI car = Car(false);
		car.nitroStock = 1f;
		Frames(car, 1);
		Press(KeyCode.LeftShift);
		Frames(car, 5);
		Assert.Equal(25f, car.currentSpeed);
		Assert.Equal(0f, car.nitroStock);
		Press(KeyCode.Space);
		Frames(car, 1);
		Assert.Equal(23.75f, car.currentSpeed);
		Frames(car, 1);
		Assert.Equal(11.25f, car.currentSpeed);
		Frames(car, 1);
		Assert.Equal(20f, car.currentSpeed);
		car.endlessNitro = true;
		Frames(car, 2);
		Assert.Equal(22.5f, car.currentSpeed);
	}
	
	[Fact]
	public void AccelerometerTiltSteersInsteadOfKeys()
	{
		CarAI car = Car(false);
		car.useAccelerometr = true;
		// A is pressed too, yet the expected steer of 0.6 comes from the tilt of 0.2, so the keys
		// are not used while useAccelerometr is set.
		Input.acceleration = new Vector3(0.2f, 0f, 0f);
		Press(KeyCode.A);
		Frames(car, 40);
		Assert.Equal(0.6f, Steer(car), 3);
	}
	
	[Fact]
	public void FixedUpdateSetsVelocityAndPinsYOrMovesTheTransformWithoutABody()
	{
		CarAI car = Car(false);
		Rigidbody rb = car.GetComponent<Rigidbody>();
		// This preset velocity must be overwritten: x becomes 0 and z becomes currentSpeed. The y
		// of 2 must be pinned to 0.
		rb.velocity = new Vector3(3f, 0f, 7f);
		car.currentSpeed = 10f;
		car.transform.position = new Vector3(0f, 2f, 0f);
		car.gameObject.SendMessage("FixedUpdate");
		Assert.Equal(0f, rb.velocity.x);
		Assert.Equal(10f, rb.velocity.z);
		Assert.Equal(0f, car.transform.position.y);
		
		CarAI bare = Make<CarAI>();
		bare.car = bare.transform;
		bare.gameObject.SendMessage("Start");
		bare.gameObject.SendMessage("FixedUpdate");
		// Without a Rigidbody, one FixedUpdate moves the transform itself: 20 × 0.1 / 1.5 ≈ 1.3333
		// on z.
		Assert.Equal(20f * 0.1f / 1.5f, bare.transform.position.z, 4);
	}
	
	[Fact]
	public void AICarTurnsOffItsCameraAndChasesItsTarget()
	{
		CarAI car = Car(true);
		Assert.False(car.GetComponentInChildren<Camera>().gameObject.activeSelf);
		// The target is ahead at x = 3, to the right, so after 5 frames the steer must be positive
		// and nitro on.
		car.SetTarget(Make<Transform>(3f, 10f));
		Frames(car, 5);
		Assert.True(Steer(car) > 0f);
		Assert.True(car.nitro);
	}
	
	[Fact]
	public void TargetRulesKeepTheFirstAndSteerToItsSide()
	{
		CarAI car = Car(true);
		// The first target set is kept. The later SetTarget and a RemoveTarget for a transform
		// never set both leave it. The kept target sits behind at x = -3, so the steer goes left
		// and nitro is off.
		Transform left = Make<Transform>(-3f, -10f);
		car.SetTarget(left);
		car.SetTarget(Make<Transform>(3f, 10f));
		car.RemoveTarget(Make<Transform>());
		Assert.Same(left, car.target);
		Frames(car, 5);
		Assert.True(Steer(car) < 0f);
		Assert.False(car.nitro);
		car.RemoveTarget(left);
		Assert.Null(car.target);
	}
	
	static float DodgeSide(float x, out int decision)
	{
		CarAI car = Car(true);
		// The private decision field is read before any obstacle exists, so the central case can
		// be checked against it. The target is put behind the car so that the obstacle at z = 3
		// drives the steer.
		decision = (int)typeof(CarAI).GetField("decision", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(car);
		car.SetTarget(Make<Transform>(0f, -10f));
		car.AddObstacle(Make<Obstacle>(x, 3f));
		Frames(car, 5);
		Assert.True(car.nitro);
		return Steer(car);
	}
	
	[Fact]
	public void ObstaclesNearestWinsAndTheDodgeSide()
	{
		CarAI car = Car(true);
		// The nearer obstacle wins whatever the add order, and adding it twice keeps a single
		// entry, since one removal is enough to hand over to the far one.
		Obstacle far = Make<Obstacle>(0f, 8f), near = Make<Obstacle>(0f, 3f);
		car.AddObstacle(far);
		car.AddObstacle(near);
		car.AddObstacle(near);
		Assert.Same(near, car.firstObstacle);
		car.RemoveObstacle(near);
		Assert.Same(far, car.firstObstacle);
		
		int decision;
		// An obstacle at x = -5 gives a right steer and one at x = 5 a left steer. One dead ahead
		// must go to the side named by decision.
		Assert.True(DodgeSide(-5f, out decision) > 0f);
		Assert.True(DodgeSide(5f, out decision) < 0f);
		float central = DodgeSide(0f, out decision);
		Assert.Equal(decision, System.Math.Sign(central));
	}
	
	[Fact]
	public void AvoidingSkipsItsOwnHierarchyAndEndsWhenClear()
	{
		CarAI car = Car(true);
		Collider own = Make<Collider>();
		own.transform.SetParent(car.transform);
		// A collider parented under the car and the car itself are both ignored, so avoiding stays
		// false.
		car.StartAvoiding(own.transform);
		car.StartAvoiding(car.transform);
		Assert.False(car.avoiding);
		Transform other = Make<Transform>(1f, 2f);
		car.StartAvoiding(other);
		Frames(car, 5);
		Assert.True(Steer(car) < 0f);
		// At (1, 2) the other object gives a left steer. Moving it out to x = 2.2 must end the
		// avoiding within one frame.
		other.position = new Vector3(2.2f, 0f, 2f);
		Frames(car, 1);
		Assert.False(car.avoiding);
	}
	
	[Fact]
	public void CrashStopsPushesAndDestroysAfterTwoSeconds()
	{
		// Hit(1, 1) leaves the speed at 20, while Hit(0, 1) stops the car, gives x velocity 2 and
		// makes the body kinematic. The transform still moves 7 × 20 × 0.25 / 1.5 ≈ 23.333 in z.
		// The car must be gone on the 8th frame, after 2 seconds at 0.25 s each.
		Time.deltaTime = 0.25f;
		CarAI car = Car(false);
		Rigidbody rb = car.GetComponent<Rigidbody>();
		Frames(car, 1);
		car.Hit(1f, 1);
		Assert.Equal(20f, car.currentSpeed);
		car.Hit(0f, 1);
		Assert.Equal(0f, car.currentSpeed);
		Assert.Equal(2f, rb.velocity.x);
		Assert.True(rb.isKinematic);
		float z = car.transform.position.z;
		Frames(car, 7);
		Assert.Equal(z + 7 * 20f * 0.25f / 1.5f, car.transform.position.z, 3);
		Assert.False(car == null);
		Frames(car, 1);
		Assert.True(car == null);
	}
	
	[Fact]
	public void BrakeButtonBrakesWhileHeld()
	{
		CarAI car = Car(false);
		BreakController button = Make<BreakController>();
		button.car = car;
		button.OnPointerDown(new PointerEventData());
		Assert.True(car.breaking);
		button.OnPointerUp(new PointerEventData());
		Assert.False(car.breaking);
	}
	
	/// <summary>
	/// The effect starts as a child of the bullet, so destroying the bullet would take the effect
	/// with it unless it is moved.
	/// </summary>
	static Bullet Shot(out Collider target)
	{
		Bullet bullet = Make<Bullet>();
		bullet.hitVFX = Make<ParticleSystem>();
		bullet.hitVFX.transform.SetParent(bullet.transform);
		target = Make<Collider>();
		return bullet;
	}
	
	[Fact]
	public void BulletDamagesWhatItHitsAndLeavesItsEffectThere()
	{
		Collider target;
		Bullet bullet = Shot(out target);
		ParticleSystem vfx = bullet.hitVFX;
		Damageble damageble = target.gameObject.AddComponent<Damageble>();
		// A hit on a Damageble takes 5 health off and moves the effect under the target. This is
		// why vfx still compares non-null after the bullet is destroyed.
		bullet.gameObject.SendMessage("OnTriggerEnter", target);
		Assert.Equal(95f, damageble.health);
		Assert.Same(target.transform, vfx.transform.parent);
		Assert.True(vfx.isPlaying && vfx != null);
		Assert.True(bullet == null);
	}
	
	[Fact]
	public void BulletIgnoresPlainCollidersAndDiesPastMaxDist()
	{
		Collider target;
		Bullet bullet = Shot(out target);
		// A collider with no Damageble neither kills the bullet nor plays the effect.
		bullet.gameObject.SendMessage("OnTriggerEnter", target);
		Assert.False(bullet == null || bullet.hitVFX.isPlaying);
		// 50 × 0.5 × 4 = 100 on z. The bullet still exists after 4 frames and must be gone after
		// the fifth.
		bullet.speed = 50f;
		Time.deltaTime = 0.5f;
		Frames(bullet, 4);
		Assert.Equal(100f, bullet.transform.position.z);
		Assert.False(bullet == null);
		Frames(bullet, 1);
		Assert.True(bullet == null);
	}
}
