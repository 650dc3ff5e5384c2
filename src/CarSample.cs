using UnityEngine;

/// <summary>
/// Menu data for one car; cost is checked against the saved balance.
/// </summary>
public class CarSample : MonoBehaviour 
{
	public int cost;
	public int speed, power;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
