using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]

public class HUDFPS : MonoBehaviour
{
  public float updateInterval = 0.5F;
  
  private float accum = 0.0f; // FPS accumulated over the interval
  private int frames = 0; // Frames drawn over the interval
  private float timeleft = 0; // Left time for current interval

  public Text text;
  
  void Start ()
  {
    timeleft = updateInterval;
  }
	
  void Update() 
  {
    timeleft -= Time.deltaTime;
    // Sums instantaneous FPS per frame, scaled by timeScale, and averages it over the interval.
    accum += Time.timeScale/Time.deltaTime;
    ++frames;
    
    // Interval ended - update GUI text and start new interval
    if( timeleft <= 0.0 )
    {
        // display two fractional digits (f2 format)
        float fps = accum/frames;
        string format = System.String.Format("{0:F2} FPS",fps);
        text.text =  format;
        
        timeleft = updateInterval;
        accum = 0.0F;
        frames = 0;
    }
  }
}
