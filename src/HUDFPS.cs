using UnityEngine;
using UnityEngine.UI;

public class HUDFPS : MonoBehaviour {
	// Attach this to a UI Text to make a frames/second indicator.
	//
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.
	
	public float updateInterval = 0.5f;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private Text text;
	
	void Start () {
		text = GetComponent<Text>();
		timeleft = updateInterval;  
	}
	void Update () {
		timeleft -= Time.unscaledDeltaTime;
		// Each frame adds its instantaneous FPS scaled by timeScale, so a paused game reads 0.
		accum += Time.timeScale/Time.unscaledDeltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if(timeleft <= 0.0d) {
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			text.text = string.Format ("{0:F2} FPS",fps);
			// Leftover overshoot is dropped, so each interval restarts at exactly updateInterval.
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}	
	
}
