/*
 * Shows a value as a fill by setting the mask's anchorMax to the value's fraction of the min to
 * max range along one axis, then recentring the mask against its parent. Awake finds that parent
 * and shows 50. Start sizes bg to this object's width for horizontal bars.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour 
{
	public RectTransform mask;
	public RectTransform bg;
	public bool horizontal;
	
	private float val;
	private float min = 0f;
	private float max = 100f;
	
	private RectTransform parentRT;
	
	
	// Use this for initialization
	void Awake () 
	{
		parentRT = mask.parent.GetComponent<RectTransform>();	
		SetVal(50f);
	}
	
	public void SetVal(float newVal)
	{
		// Returns early when the mask's parent has no RectTransform, or before Awake has run.
		if(parentRT == null)
			return;
		
		if(newVal < min)
			newVal = min;
		
		if(newVal > max)
			newVal = max;
		
		val = newVal;
		// Clamping keeps normVal within 0 to 1; for example, 25 in a range of 0 to 100 gives 0.25.
		float normVal = (val - min) / (max - min);
		
		if(horizontal)
		{
			mask.anchorMax = new Vector2(normVal, 1f);
		}
		else
		{
			mask.anchorMax = new Vector2(1f, normVal);
		}
		
		
		mask.sizeDelta = new Vector2(0f, 0f);
		
		mask.localPosition = new Vector3(mask.rect.width / 2f - parentRT.rect.width / 2f, mask.rect.height / 2f - parentRT.rect.height / 2f, 0f);
	}
	
	/// <summary>
	/// New limits take effect only at the next SetVal call.
	/// </summary>
	public void SetMax(float newMax)
	{
		max = newMax;
	}
	
	public void SetMin(float newMin)
	{
		min = newMin;
	}
	
	// Use this for initialization
	void Start () 
	{
		if(horizontal)
		{
			mask.sizeDelta = new Vector2(0f, 0f);
			mask.localPosition = new Vector3(0f, 0f, 0f);
			
			bg.anchorMin = new Vector2(0f, 0f);
			bg.anchorMax = new Vector2(0f, 1f);
			bg.sizeDelta = new Vector2(GetComponent<RectTransform>().rect.width, 0f);
			bg.localPosition = new Vector3(bg.rect.width / 2f - mask.rect.width / 2f, 0f, 0f);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
