/*
 * Shows a countdown on a UISlider. Init sets the full and current values. The owner calls
 * UpdateSlider each frame to drain one second per second and redraw the ratio. SliderEmpty fires
 * once on reaching zero and stops further updates until Init is called again. SetValue draws a
 * fixed ratio instead.
 */
using UnityEngine;

public class KTSlider : MonoBehaviour 
{
	public delegate void KTSliderDelegate();
	public event KTSliderDelegate SliderEmpty;
	
	private	UISlider	slider;
	private	bool		canUpdateSlider;
	private float		maxValue;
	private float		changingVal;
	
	// Use this for initialization
	private void Start () 
	{
		AssignSlider();
	}
	
	private void AssignSlider()
	{
		if(slider == null)
		{
			slider = gameObject.GetComponent<UISlider>();
		}
	}
	
	#region Public Methods
	public void Init(float val)
	{
		maxValue = val;
		changingVal = val;
		
		if(slider == null)
		{
			slider = gameObject.GetComponent<UISlider>();
		}
		
		canUpdateSlider = true;
	}

	public void UpdateSlider()
	{
		if(canUpdateSlider)
		{
			changingVal -= Time.deltaTime;
			// Ratio of time left, e.g. 3 s of 10 shows 0.3.
			slider.value = changingVal / maxValue;
			
			// When empty
			if(changingVal <= 0)
			{
				canUpdateSlider = false;
				if(SliderEmpty != null)
				{
					SliderEmpty();
				}
			}
		}
	}
	
	public void SetValue(int curValue, int maxValue)
	{
		AssignSlider();
		// Float division keeps the fraction: 2 of 5 gives 0.4.
		float newVal = (float)curValue / maxValue;
		slider.value = newVal;
	}
	
	public void UpdateSliderValue(float val)
	{
		// Clamped at zero, so the next UpdateSlider reaches empty and fires the event.
		changingVal -= val;
		if(changingVal < 0)
		{
			changingVal = 0;
		}
	}
	#endregion
}
