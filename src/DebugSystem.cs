/*
 * Shows a frames-per-second reading in development builds. Awake switches the object off in
 * release builds. While the counter is visible, Update averages the frame rate over each interval
 * and publishes the result, and a warning colour, through bindable properties. The counter starts
 * hidden, so nothing is measured until something sets FPSCounterVisible to true.
 */
using UnityEngine;

public class DebugSystem : MonoBehaviour {
	// Counter
	float m_accumulator = 0;
	int m_frames = 0;
	float m_timeleft = 0;
	
	[SerializeField]
	float FPS_UPDATE_INTERVAL = 0.5f;
	
	readonly private EZData.Property<bool> _privateFPSCounterVisibleProperty = new EZData.Property<bool>();
	public EZData.Property<bool> FPSCounterVisibleProperty {get{ return _privateFPSCounterVisibleProperty; }}
	public bool FPSCounterVisible {
		get { return FPSCounterVisibleProperty.GetValue(); }
		set { FPSCounterVisibleProperty.SetValue(value); }
	}
	
	readonly private EZData.Property<int> _privateFPSCountProperty = new EZData.Property<int>();
	public EZData.Property<int> FPSCountProperty {get{ return _privateFPSCountProperty; }}
	public int FPSCount {
		get { return FPSCountProperty.GetValue(); }
		set { FPSCountProperty.SetValue(value); }
	}
	
	readonly private EZData.Property<Color> _privateFPSCounterColorProperty = new EZData.Property<Color>();
	public EZData.Property<Color> FPSCounterColorProperty {get{ return _privateFPSCounterColorProperty; }}
	public Color FPSCounterColor {
		get { return FPSCounterColorProperty.GetValue(); }
		set { FPSCounterColorProperty.SetValue(value); }
	}

	// Called by Unity
	void Start()
	{		
		// The first reading arrives one full interval after the counter becomes visible.
		m_timeleft = FPS_UPDATE_INTERVAL;
		FPSCounterVisible = false;
	}
	
	// Called by Unity
	void Awake()
	{
		// "Deactivate" in release builds
		gameObject.SetActiveRecursively(Debug.isDebugBuild);
	}
	
	// Called by Unity
	void Update()
	{
		if(FPSCounterVisible == false){
			return;
		}
		
		m_timeleft -= Time.deltaTime;
		// Adds this frame's instantaneous rate, and dividing by m_frames at the interval's end
		// gives the mean rate; for example, 25 frames of 0.02 s at time scale 1 each add 50 and
		// average to 50.
		m_accumulator += Time.timeScale / Time.deltaTime;
		++m_frames;
		
		// Interval ended - update GUI text and start new interval
		if( m_timeleft <= 0.0 )
        {
			int current_count = Mathf.CeilToInt(m_accumulator / m_frames);
			FPSCount = current_count;
			
			// Below 10 shows red, 10 to 29 shows yellow, and 30 or more shows green; the bands are
			// tested against the rounded-up count.
			if(current_count < 10){
				FPSCounterColor = Color.red;
			}
			else if(current_count < 30){
				FPSCounterColor = Color.yellow;
			}
			else {
				FPSCounterColor = Color.green;
			}
			
            m_timeleft = FPS_UPDATE_INTERVAL;
            m_accumulator = 0.0f;
            m_frames = 0;
		}
	}
}
