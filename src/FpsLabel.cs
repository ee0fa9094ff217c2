using UnityEngine;
using System.Collections;

public class FpsLabel : MonoBehaviour {
	
	public tk2dTextMesh TextFps;
	
	public  float  theFrameRate;
    private float  frequency    = 0.5f;   // The update frequency of the fps
    private int    nbDecimal    = 1;      // How many decimal do you want to display
 
    private float  accum        = 0;      // FPS accumulated over the interval
    private int    frames       = 0;      // Frames drawn over the interval
    public string sFPS     = "";      // The fps formatted into a string
	
	/// <summary>
	/// Averages per-frame rates over each interval rather than counting frames, so theFrameRate and
	/// sFPS are refreshed every frequency seconds.
	/// </summary>
	void Start() {
        StartCoroutine(FPS());
    }
 
    void Update() {
        // Dividing by deltaTime gives this frame's rate; multiplying by timeScale makes it read
        // zero while the game is paused at timeScale 0.
        accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
        ++frames;
    }
 
    IEnumerator FPS() {
        // Infinite loop executed every "frenquency" secondes.
        while(true) {
            // Update the FPS
            float fps = accum/frames;
			theFrameRate = fps;
            sFPS      = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
            
            //Reset the FPS accumulator
            accum = 0.0f;                
            frames = 0;
 
            yield return new WaitForSeconds(frequency);
        }
    }
}
