/*
 * Root object that needs the player level, currency, kitties, lures and treats components on the
 * same GameObject. Its Awake keeps the first instance across scene loads and destroys later
 * copies. It also initialises prefs and tweening, stores the first play time and registers a debug
 * data reset.
 */
using UnityEngine;
using TorvaRa;
using DG.Tweening;

[RequireComponent(typeof(PlayerLevel))]
[RequireComponent(typeof(PlayerCurrency))]
[RequireComponent(typeof(PlayerKitties))]
[RequireComponent(typeof(PlayerLures))]
[RequireComponent(typeof(PlayerTreats))]
public class PlayerManager : MonoBehaviour {

	public static PlayerManager Instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		MKPlayerPrefs.Init();
		Instance = this;
		DontDestroyOnLoad(gameObject);

		DOTween.Init();

		firstPlayTime = new ObservablePrefDateTime(playerFirstPlayTimePrefs, System.DateTime.Now);
		firstPlayTime.Save();

		DebugMenu.Instance.SetFunction("Reset", "Reset Data", RemoteDataReplace.ResetAndClearData);

	}

	const string playerFirstPlayTimePrefs = "PlayerManager_FirstPlayTime";

	ObservablePref<System.DateTime> firstPlayTime;

	private void Start()
	{


	}
}
