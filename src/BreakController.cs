using UnityEngine;
using UnityEngine.EventSystems;

public class BreakController : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
	public CarAI car;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// The car brakes only while the pointer is held down on this element.
	/// </summary>
	public void OnPointerDown (PointerEventData data) 
	{	
		car.breaking = true;
	}
	
	
	public void OnPointerUp (PointerEventData data) 
	{
		car.breaking = false;
	}
}
