using TorvaRa;
using System;
using UnityEngine;

public class WatchVideoCamera : MonoBehaviour
{
    [SerializeField] KittyButton playButton;
    KittyButton watchCameraKittyButton;
    private PlayDelegate playDelegate;
    bool canShowAds;

    static Action<string> actionNodeFired;
    KittyButton WatchCameraKittyButton
    {
        get
        {
            if (watchCameraKittyButton == null)
                watchCameraKittyButton = GetComponent<KittyButton>(); 
            return watchCameraKittyButton;
        }
    }
    public bool Pulsing
    {
        get { return WatchCameraKittyButton.Pulsing; }
        set
        {
            WatchCameraKittyButton.Pulsing = value;
        }
    }
    public bool CanShowAds
    {
        get
        {
            // Both the per-button flag and live ad availability must hold.
            return canShowAds && IsAdAvailable;
        }
        set
        {
            canShowAds = value;
        }
    }
    bool IsAdAvailable
    {
        get
        {
            return MKAdManager.AdsEnabled && MKAdManager.AdAvailable();
        }
    }

    // Since this can now disable and enable, we run the reset in awake & onenable
    private void Awake()
    {
        this.CanShowAds = true; 
    }
    private void OnEnable()
    {
        this.CanShowAds = true;
    }

    void OnDisable()
    {
        // The reward delegate is dropped on disable so a stale caller is not rewarded.
        playDelegate = null;
    }

    /// <summary>
    /// Moving the logic from the Secretary.cs script into here. This was done to try and smooth out frame rates whilst
    /// Interstitial ads were loading. It worked.
    /// </summary>
    float uiUpdateDelay = 0.3f; 
    void Update()
    {
        // Update the UI to reflect whether ads are available
        uiUpdateDelay += Time.deltaTime;
        // Availability is polled at most every 0.3 seconds; starting at 0.3 makes the first frame
        // update at once.
        if (uiUpdateDelay < 0.3f)
            return;
        else
            uiUpdateDelay = 0; 

        if (!CanShowAds)
        {
            if (WatchCameraKittyButton != null)
            {
                WatchCameraKittyButton.Interactable = false;
            }

            playButton.Interactable = false;
        }
        else
        {
            if (WatchCameraKittyButton != null)
            {
                WatchCameraKittyButton.Interactable = IsAdAvailable;
            }

            playButton.Interactable = IsAdAvailable;
        }
    }

    /// <summary>
    /// Sets the delegate invoked once the ad has been watched
    /// </summary>
    /// <param name="playDelegate">the delegate to invoke</param>
    public void SetPlayDelegate(PlayDelegate playDelegate = null)
    {
        this.playDelegate = playDelegate;
    }

    public Vector3 GetScreenSpace()
    {
        return MasterCamera.Instance.UiCam.WorldToScreenPoint((transform as RectTransform).position);
    }

    public void OnPlay()
    {
        // The delegate runs only on a completed ad; failures only log.
        MKAdManager.ShowAd(Utils.AdPlacementIds.Default, () =>
        {
            playDelegate?.Invoke();
        }, (string obj) =>
        {
            Debug.LogError("[WatchVideoCamera] OnPlay() failed");
        });
    }

    public delegate void PlayDelegate(); 
}
