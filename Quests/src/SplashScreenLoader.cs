/*
 * Drives the start screen. After the splash delay it waits for the MKNet loader callback, then
 * shows the GDPR panel if no consent key is stored. Next it preloads the next scene with
 * activation held back and shows a percentage until the start panel appears. Play runs the
 * transition and then lets the loaded scene activate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using TorvaRa;
using TMPro;

public class SplashScreenLoader : MonoBehaviour
{
	public float splashDuration = 0f;
	public int nextLevelToLoad = 0;

	#region Serialized Fields
	[SerializeField]
	private GDPRPanel GDPRPanel = null;
	[SerializeField]
	private Animator GDPRAnimator = null;
	[SerializeField]
	private GameObject StartPanel = null;
	[SerializeField]
	private Animator StartPanelAnimator = null;
	[SerializeField]
	private TextMeshProUGUI loadingProgress = null;
	[SerializeField]
	private KittyButton playButton = null;
	[SerializeField]
	private MKNetLoader mkNetLoader = null;
	[SerializeField]
	private InfoPanel infoPanel = null;
	[SerializeField]
	private KittyButton supportButton = null;
	#endregion

	private AsyncOperation levelAsync;
	bool mknetReady = false;
	const string gdprPrefsKey = "PlayerManager_GDPR";

	void Start ()
	{
		StartCoroutine(LoadSequence());
	}

	IEnumerator LoadSequence()
	{
		yield return new WaitForSeconds(splashDuration);
		mkNetLoader.ProcessMKNetLoading(MKNetLoaded);
		while (!mknetReady)
		{
			yield return null;
		}

		if(!MKPlayerPrefs.HasKey(gdprPrefsKey))
		{
			GDPRPanel.gameObject.SetActive(true);
			// Closing the panel calls GDPRComplete, which starts the hide animation and the same
			// scene load.
			this.GDPRPanel.hideDelegate = this.GDPRComplete;
		}
		else
		{
			StartCoroutine(LoadSceneIE());
		}
	}

	void MKNetLoaded()
	{
		mknetReady = true;
	}

	void GDPRComplete()
	{
		GDPRAnimator.SetTrigger("Hide");
		StartCoroutine(LoadSceneIE(true));
	}

	IEnumerator LoadSceneIE(bool hidingGDRP = false)
	{
		if(hidingGDRP)
		{
			// The half-second wait lets the Hide animation play before the panel is turned off.
			yield return new WaitForSeconds(0.5f);
			GDPRPanel.gameObject.SetActive(false);
		}

		levelAsync = SceneManager.LoadSceneAsync(nextLevelToLoad);
		levelAsync.allowSceneActivation = false;
		// With activation disabled, Unity holds progress at 0.9, so the loop ends there rather
		// than at isDone; the text climbs to 90% and then jumps to 100%.
		while (levelAsync.progress < 0.9f) 
		{
			loadingProgress.text = string.Format("{0}%", Mathf.Clamp(levelAsync.progress * 100, 0f, 100f).ToString("0"));
			// Yielding a bool only waits one frame between progress updates.
			yield return levelAsync.isDone;
		}

		loadingProgress.text = "100%";
		yield return new WaitForSeconds(0.2f);
		StartPanel.SetActive(true);
	}

	public void PlayButtonPressed()
	{
		// Disabling the button keeps repeated presses from starting more transitions.
		playButton.SetInteractableSilently(false);
		StartCoroutine(StartSceneTransition());
	}

	IEnumerator StartSceneTransition()
	{
		yield return new WaitForEndOfFrame();
		SceneTransitionCanvas.Instance.RunTransition();
		yield return new WaitForSeconds(1.2f);
		// Activating only after the 1.2 second wait lets the transition run before the scene
		// switches.
		levelAsync.allowSceneActivation = true;
	}

	public void SupportButtonPressed()
	{
		if(infoPanel != null)
		{
			infoPanel.gameObject.SetActive(!infoPanel.isActiveAndEnabled);
		}
	}	

	void Update () 
	{	
	}
}
