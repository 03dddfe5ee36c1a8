/*
 * Pauses and resumes the furniture sound bank when time scale reaches or leaves zero, and handles
 * app focus changes itself. Awake keeps a single live instance and turns off the audio manager's
 * own focus pausing. On regaining focus it resumes everything, then pauses furniture sounds again
 * if the game is still at time scale zero.
 */
using UnityEngine;
using TorvaRa;
using UnityEngine.Events;

public class FurnitureAudioHelper : MonoBehaviour {
	
	private const string SOUND_BANK = "FurnitureSounds";
	private const float PAUSE_FADE_TIME = 0f;

	public static FurnitureAudioHelper Instance {	get; private set;}
	
	private bool								paused				= false;
	
	/// <summary>
	/// A second copy destroys its whole GameObject, so the first registered instance stays in
	/// Instance.
	/// </summary>
	private void Awake() {
		if ( Instance != null && this != Instance)
		{
			Destroy(this.gameObject);
			return;
		}
		
		Instance = this;

		MKAudioManager.AutoPauseResumeOnFocus = false;
	}
	
	private void Update() {
		// The paused flag makes each transition fire once, so pause and resume calls are not
		// repeated every frame.
		if ( paused ) {
			// No longer paused?
			if ( Time.timeScale > 0f ) {
				paused = false;
				
				MKAudioManager.ResumeSounds(SOUND_BANK, PAUSE_FADE_TIME);
			}
		}
		else {
			// Is paused for the first time?
			if ( Mathf.Approximately( Time.timeScale, 0f ) ) {
				paused = true;

				MKAudioManager.PauseSounds(SOUND_BANK, PAUSE_FADE_TIME);
			}
		}
	}

	void OnApplicationFocus( bool focused ) {
		if ( !focused ) {
			// Music and SFX
			MKAudioManager.PauseSounds(PAUSE_FADE_TIME );
			MKAudioManager.PauseMusic( PAUSE_FADE_TIME );
		}
		else {
			// Music
			MKAudioManager.ResumeMusic(PAUSE_FADE_TIME);
			MKAudioManager.ResumeSounds(PAUSE_FADE_TIME);
			
			// If we were paused, keep furniture sounds paused
			if ( Mathf.Approximately( Time.timeScale, 0f ) ) {
				MKAudioManager.PauseSounds(SOUND_BANK, PAUSE_FADE_TIME);
			}
		}
	}

	/// <summary>
	/// Plays the sound positionally from the furniture bank, so the pause handling above also
	/// applies to it.
	/// </summary>
	public AudioSource	PlayFurnitureAudio( string sound, Vector3 position ) {
		return MKAudioManager.Play3D( sound, SOUND_BANK, position );
	}
}
