using UnityEngine.Advertisements;

/// <summary>
/// Shows rewarded videos; onVideoFinished is called only for a video watched to the end.
/// </summary>
public class AdsController 
{
	static AdsController instance;
	
	public System.Action onVideoFinished;
	
	public static AdsController Instance()
	{
		if(instance == null)
			instance = new AdsController();
		
		return instance;
	}
	
	public void TryToShowVideoBanner()
	{
		if(Advertisement.IsReady("rewardedVideo"))
		{
			Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = HandleShowResult });
		}
	}
	
	void HandleShowResult(ShowResult result)
	{
		if(result == ShowResult.Finished && onVideoFinished != null)
			onVideoFinished();
	}
}
