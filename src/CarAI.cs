/*
 * Drives one car, player or AI, by keeping a wanted forward speed and a steering value in Update
 * and turning them into velocity changes on the Rigidbody in FixedUpdate. Update runs the nitro,
 * crash and decision timers. It moves currentSpeed toward speed or nitroSpeed and eases direction
 * according to the turn flags. It then either reads keys or the accelerometer for a player or, for
 * AI, sets the turn and nitro flags from a target, the nearest obstacle or an obstacle being
 * avoided. Other code feeds it through SetTarget, AddObstacle, RemoveObstacle, StartAvoiding and
 * Hit; after Hit crashes it, the car keeps sliding forward and is destroyed two seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarAI : MonoBehaviour 
{
	public float width = 2f;
	public float length = 5f;
	
	public float speed = 20f;
	public float nitroSpeed = 25f;
	public float nitroStock = 5f;
	public float acceleration = 5f;
	public bool AI = false;
	public bool useAccelerometr = false;
	public Transform car;
	public bool nitro;
	public bool endlessNitro;
	public bool breaking;
	
	/// <summary>
	/// Steering value kept between -maxSteer and maxSteer; negative steers left, positive right,
	/// and FixedUpdate scales the wanted sideways speed by it.
	/// </summary>
	private float direction = 0f;
	private bool turningLeft;
	private bool turningRight;
	private float maxSteer = 1f;
	private float turningSpeed = 1f;
	
	public float currentSpeed = 0f;
	private float nitroTimer = 0f;
	private float crashTimer = 0f;
	
	private Rigidbody rb;
	private bool crashed;
	
	private Camera cam;
	
	private float tilt = 0f;
	
	public int place;
	
	public Transform[] wheels;
	
	
	public Transform target;
	public Transform avoidingObstacle;
	
	
	public Obstacle firstObstacle;
	/// <summary>
	/// Forward distance to firstObstacle; 100 means none, and the AI only chases its target while
	/// this is above 5.
	/// </summary>
	private float firstObstDist = 100f;
	
	public bool avoiding;
	
	List<Obstacle> obstacles = new List<Obstacle>();
	
	/// <summary>
	/// Either -1 or 1, rerolled every 3 seconds; picks the dodge side when an obstacle's x lies
	/// between -4 and 4.
	/// </summary>
	private int decision = 1;
	private float decisionTimer;
	
	// Use this for initialization
	void Start () 
	{
		rb = GetComponent<Rigidbody>();
		
		if(cam == null)
			cam = GetComponentInChildren<Camera>();
			
		if(AI && cam != null)
			cam.gameObject.SetActive(false);
		
		if(AI)
		{
			// AI cars get varied speeds: cruise speed drops by up to 2, nitro speed shifts by up
			// to 2 either way.
			speed += Random.Range(-2f, 0f);
			nitroSpeed += Random.Range(-2f, 2f);
		}
		
		// Integer Random.Range excludes the upper bound, so this gives 1 - 0 = 1 or 1 - 2 = -1.
		decision = 1 - 2 * Random.Range(0, 2);
		decisionTimer = 3f;
	}
	
	void FixedUpdate()
	{
		// A crashed car, or one without a Rigidbody, moves the car transform directly at two
		// thirds of speed and skips the physics below.
		if(rb == null || crashed)
		{
			car.position +=  car.rotation * car.forward * speed * Time.deltaTime / 1.5f;
			return;
		}
		
		
		Vector3 vel = rb.velocity;
		
		// These velocity changes close the gap to the wanted velocity in one step and are applied
		// as world x and z. For example, currentSpeed 20 with forward velocity 18 adds 2, and
		// direction 0.5 wants 0.5 * 20 * 0.5 = 5 sideways.
		float accForward = currentSpeed - Vector3.Dot(vel, transform.forward);
		float desired = 0.5f * currentSpeed * direction;
		float accSideways = desired - Vector3.Dot(vel, transform.right);
		rb.AddForce(accSideways, 0, accForward, ForceMode.VelocityChange);
		
		// Pins the car to y = 0 whenever it drifts more than 0.01 off that plane.
		if(Mathf.Abs(transform.position.y) > 0.01f)
		{
        	Vector3 p = transform.position;
        	p.y = 0f;
        	transform.position = p;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		for(int i = 0; i < wheels.Length; i++)
		{
			// Each wheel turns 60 degrees per second per unit of currentSpeed around its own right
			// axis.
			wheels[i].Rotate(wheels[i].right, 60f * currentSpeed * Time.deltaTime, Space.World);
		}
		
		
		if(nitroTimer > 0f)
			nitroTimer -= Time.deltaTime;
		
		if(crashTimer > 0f)
		{
			crashTimer -= Time.deltaTime;
		}
		
		if(decisionTimer > 0f)
			decisionTimer -= Time.deltaTime;
		
		// After a crash only the timers run; the car is destroyed once crashTimer, set to 2 by
		// Hit, runs out.
		if(crashed)
		{
			if(crashTimer <= 0f)
			{
				Destroy(gameObject);
			}
			
			return;
		}
		
		// Nitro raises currentSpeed by acceleration per second up to nitroSpeed and burns one unit
		// of stock per second, floored at 0; endlessNitro keeps nitro working at zero stock.
		if(nitro && (endlessNitro || nitroStock > 0f))
		{
			if(currentSpeed < nitroSpeed)
			{
				currentSpeed += acceleration * Time.deltaTime;
			}
			else
			{
				currentSpeed = nitroSpeed;
			}
			
			nitroStock -= Time.deltaTime;
			if(nitroStock < 0f)
				nitroStock = 0f;
		}	
		else
		{
			// Without nitro, speed falls back toward speed ten times faster while braking, but
			// never below it: at or under speed it is simply set to speed.
			float acc = acceleration;
			
			if(breaking)
				acc = 10 * acceleration;
			
			if(currentSpeed > speed)
			{
				currentSpeed-= acc * Time.deltaTime;
			}
			else
			{
				currentSpeed = speed;
			}
		}
		
		// A held turn flag moves direction by turningSpeed per second up to maxSteer; with neither
		// flag set it returns to 0 at twice that rate, so from 0.6 it takes 0.3 seconds.
		if(turningLeft)
		{
			direction -= turningSpeed * Time.deltaTime;
			if(direction < -maxSteer)
				direction = -maxSteer;
		}
		else if(turningRight)
		{
			direction += turningSpeed * Time.deltaTime;
			if(direction > maxSteer)
				direction = maxSteer;
		}
		else if(direction < 0)
		{
			direction += 2 * turningSpeed * Time.deltaTime;
			if(direction >= 0)
				direction = 0f;
		}
		else
		{
			direction -= 2 * turningSpeed * Time.deltaTime;
			if(direction <= 0)
				direction = 0f;
		}
		
		
		
		if(!AI)
		{
			if(useAccelerometr)
			{
				float value = Input.acceleration.x;
				
				// Smooths the tilt by keeping 70% of the old value and adding 30% of three times
				// the sideways acceleration, so a steady 0.2 settles at 0.6; this overrides the
				// flag-based steering above.
				tilt = 0.7f * tilt + 0.3f * (3f * value);
				direction = Mathf.Lerp(direction, tilt, 20f * Time.deltaTime);
			}
			else
			{
				if(Input.GetKeyDown(KeyCode.A))
				{
					turningLeft = true;
				}
				if(Input.GetKeyUp(KeyCode.A))
				{
					turningLeft = false;
				}
				
				if(Input.GetKeyDown(KeyCode.D))
				{
					turningRight = true;
				}
				if(Input.GetKeyUp(KeyCode.D))
				{
					turningRight = false;
				}
				
				if(Input.GetKeyDown(KeyCode.Space))
				{
					breaking = true;
				}
				if(Input.GetKeyUp(KeyCode.Space))
				{
					breaking = false;
				}
			}
			
		
			if(Input.GetKeyDown(KeyCode.LeftShift))
			{
				nitro = true;
			}
			if(Input.GetKeyUp(KeyCode.LeftShift))
			{
				nitro = false;
			}
		}
		
		
		if(!AI)
			return;
		
		
		
		
		if(decisionTimer <= 0f)
		{
			decision = 1 - 2 * Random.Range(0, 2);
			decisionTimer = 3f;
		}
		
		
		// Chases the target when no obstacle is within 5. Beyond 1 unit of side offset, it steers
		// toward the target with a limit that grows by half per extra unit, so an offset of 2.8 or
		// -2.8 gives 0.1 + 0.9 = 1.0.
		if(target != null && firstObstDist > 5f)
		{
			Vector3 toTarget = target.position - transform.position;
			
			float sideOffset = Vector3.Dot(car.rotation * car.right, toTarget);
			
			if(sideOffset < -1f)
			{
				maxSteer = 0.1f - (1f + sideOffset)/2f;
				if(maxSteer > 1f)
					maxSteer = 1f;
				
				turningLeft = true;
				turningRight = false;
			}
			else if(sideOffset > 1f)
			{
				maxSteer = 0.1f + (sideOffset - 1f)/2f;
				if(maxSteer > 1f)
					maxSteer = 1f;
				
				turningLeft = false;
				turningRight = true;
			}
			else
			{
				maxSteer = 1f;
				turningLeft = false;
				turningRight = false;
			}
			
			
			// Nitro stays on only while the target lies more than 0.5 units ahead.
			float forwardOffset = Vector3.Dot(car.rotation * car.forward, toTarget);
			
			if(forwardOffset > 0.5f)
			{
				nitro = true;
			}
			else
			{
				nitro = false;
			}
		}
		else
		{
			// With no target, or an obstacle within 5, full steering is allowed and nitro runs
			// while stock lasts. The car steers right for an obstacle at x below -4, left above 4,
			// and otherwise to the side chosen by decision.
			maxSteer = 1f;
			turningLeft = false;
			turningRight = false;
			
			
			if(nitroStock > 0f)
				nitro = true;
			else
				nitro = false;
			
			if(firstObstacle != null)
			{
				if(firstObstacle.transform.position.x < -4f)
				{
					turningLeft = false;
					turningRight = true;
				}
				else if(firstObstacle.transform.position.x > 4f)
				{
					turningLeft = true;
					turningRight = false;
				}
				else
				{
					if(decision < 0)
					{
						turningLeft = true;
						turningRight = false;
					}
					else
					{
						turningLeft = false;
						turningRight = true;
					}
				}
			}
			
			
		}
		
		// Avoidance runs last, so it overrides the flags above. The car steers left if the
		// obstacle's x is larger than its own and stops once they are 1.1 widths apart sideways or
		// two lengths apart in z (2.2 and 10 with the defaults).
		if(avoiding && avoidingObstacle != null)
		{
			float deltaX = avoidingObstacle.transform.position.x - transform.position.x;
			float deltaZ = avoidingObstacle.transform.position.z - transform.position.z;
			
			maxSteer = 1f;
			
			if(deltaX > 0)
			{
				turningLeft = true;
				turningRight = false;
			}
			else
			{
				turningLeft = false;
				turningRight = true;
			}
			
			if(Mathf.Abs(deltaX) >= 1.1f * width || Mathf.Abs(deltaZ) > 2 * length)
			{
				turningLeft = false;
				turningRight = false;
				StopAvoiding();
			}
		}
	}
	
	/// <summary>
	/// The first target is kept; later ones are ignored until RemoveTarget clears it with the same
	/// transform.
	/// </summary>
	public void SetTarget(Transform _target)
	{
		if(target != null)
			return;
		
		target = _target;
	}
	
	public void RemoveTarget(Transform _target)
	{
		if(target != _target)
			return;
		
		target = null;
	}
	
	/// <summary>
	/// Only a zero or negative health crashes the car; the sign of side picks the direction of the
	/// sideways push.
	/// </summary>
	public void Hit(float health, int side)
	{
		// Stops the car, starts the two-second removal timer, adds 2 * side along the car's right
		// axis to the velocity, then makes the body kinematic.
		if(health <= 0f)
		{
			crashed = true;
			direction = 0f;
			currentSpeed = 0f;
			crashTimer = 2f;
			
			if(rb != null)
			{
				rb.velocity = 2 * side * transform.right + rb.velocity;
				
				rb.isKinematic = true;
			}
		}
	}
	
	/// <summary>
	/// Duplicates are ignored. The obstacle becomes firstObstacle when its forward distance is
	/// smaller than the current one's, measured only at this moment.
	/// </summary>
	public void AddObstacle(Obstacle obstacle)
	{
		if(obstacles.Contains(obstacle))
			return;
		
		obstacles.Add(obstacle);
		
		Vector3 toObstacle = obstacle.transform.position - transform.position;
		float dist = Vector3.Dot(car.rotation * car.forward, toObstacle);
		
		if(firstObstacle != null)
		{
			if(dist < firstObstDist)
			{
				firstObstacle = obstacle;
				firstObstDist = dist;
			}
		}
		else
		{
			firstObstacle = obstacle;
			firstObstDist = dist;
		}
	}	
	
	/// <summary>
	/// The nearest obstacle is searched again over what remains, skipping destroyed entries; with
	/// none left, firstObstDist returns to 100 and firstObstacle to null.
	/// </summary>
	public void RemoveObstacle(Obstacle obstacle)
	{
		if(!obstacles.Contains(obstacle))
			return;
		
		obstacles.Remove(obstacle);
		
		firstObstDist = 100f;
		firstObstacle = null;
		
		for(int i = 0; i < obstacles.Count; i++)
		{
			obstacle = obstacles[i];
			
			if(obstacle == null)
				continue;
			
			Vector3 toObstacle = obstacle.transform.position - transform.position;
			float dist = Vector3.Dot(car.rotation * car.forward, toObstacle);
			
			if(dist < firstObstDist)
			{
				firstObstacle = obstacle;
				firstObstDist = dist;
			}
		}
	}
	
	
	public void Nitro(bool n)
	{
		nitro = n;
	}
	
	/// <summary>
	/// Ignores requests while already avoiding, and any transform that is this car or belongs to
	/// it.
	/// </summary>
	public void StartAvoiding(Transform obstacle)
	{
		if(avoiding)
			return;
		
		if(obstacle.gameObject == gameObject)
			return;
		
		if(obstacle.GetComponentInParent<CarAI>() == this)
			return;
		
		avoiding = true;
		avoidingObstacle = obstacle;
	}
	
	public void StopAvoiding()
	{
		avoiding = false;
		avoidingObstacle = null;
	}
}
