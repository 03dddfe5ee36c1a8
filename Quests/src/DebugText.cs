using TMPro;
using UnityEngine;


public class DebugText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI debugBuild;

    [SerializeField]
    private TextMeshProUGUI debugFPS;

    // FPS calculation
    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft = 0; // Left time for current interval
    private float updateInterval = 0.5f; // Info update interval in seconds 

    void Awake()
    {
        // Only builds with a cloud build manifest or development builds keep the readout; any
        // other build removes it at start.
        if( UnityCloudBuildManifest.Instance == null && !Debug.isDebugBuild )
        {
            Destroy( gameObject );
            return;
        }
    }

    void Start()
    {
        if( UnityCloudBuildManifest.Instance != null )
        {
            debugBuild.text = "Build: " + UnityCloudBuildManifest.Instance.buildNumber;
        }
        else
        {
            debugBuild.text = string.Empty;
        }
    }

    void Update()
    {
        timeleft -= Time.deltaTime;

        // Time.timeScale over deltaTime gives the frame rate scaled by game speed, e.g. at time
        // scale 1 and 0.02 s per frame that adds 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval.
        if( timeleft <= 0.0 )
        {
            // Averages the per-frame values over the interval; about every 0.5 s of scaled time
            // the text refreshes and the totals reset.
            float fps = ( accum / frames );
            string text = "" + string.Format( "{0:F2} fps", fps );

            debugFPS.text = text;

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

}
