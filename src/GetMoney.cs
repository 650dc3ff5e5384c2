using UnityEngine;

public class GetMoney : MonoBehaviour 
{
	public CarSelect menu;
	
	// Use this for initialization
	void Start () 
	{
		AdsController.Instance().onVideoFinished = VideoFinished;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void GetMeMoney()
	{
		Debug.Log("Get money");
		AdsController.Instance().TryToShowVideoBanner();
	}
	
	public void VideoFinished()
	{
		// Adds 500 to the saved balance, then calls Prepare so the menu shows the new amount.
		int balance = PlayerPrefs.GetInt("balance");
		balance += 500;
		PlayerPrefs.SetInt("balance", balance);
		menu.Prepare();
	}
}
