// Stand-in for the ad network, which can't be had here: every rewarded video is ready and is
// reported as watched to the end, at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}
	
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}
	
	public static class Advertisement
	{
		public static bool IsReady(string placementId)
		{
			return true;
		}
		
		public static void Show(string placementId, ShowOptions options)
		{
			options.resultCallback(ShowResult.Finished);
		}
	}
}
