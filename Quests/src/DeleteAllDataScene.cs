/*
 * Clears every saved preference and saves that empty state, destroys any PlayerManager object that
 * exists, then loads the scene at build index 0, all from a coroutine started in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TorvaRa;

public class DeleteAllDataScene : MonoBehaviour {

	void Awake() {
		StartCoroutine(LoadLoaderSceneIE());
	}

	private IEnumerator LoadLoaderSceneIE() {

		// Clear the prefs
		yield return new WaitForEndOfFrame();

		MKPlayerPrefs.ClearPrefs();
		MKPlayerPrefs.Save(true);


		PlayerManager playerManager = FindObjectOfType<PlayerManager>();
		if ( playerManager != null ) {
			Destroy( playerManager.gameObject );
		}

		yield return new WaitForEndOfFrame();

		SceneManager.LoadScene(0);
	}
}
