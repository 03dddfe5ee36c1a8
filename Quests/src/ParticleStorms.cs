/*
 * Spawns particle "storms" that fly from a screen position toward a UI anchor, used to show
 * rewards such as coins, gems, XP, hardware, treats, cards, candy and gifts. Each public Spawn
 * method only picks a prefab, a target transform, a name and an optional sprite. It then hands off
 * to SpawnStorm, which instantiates the prefab under this object and places its start point in the
 * UI camera's world space. The UI camera and the hardware button are looked up once in Awake and
 * reused by every spawn. GetParticleCoutForRewardSize maps a reward amount to a small particle
 * count.
 */
using TorvaRa;
using UnityEngine;

public class ParticleStorms : Singleton<ParticleStorms>
{
	/// <summary>
	/// Preset particle counts that callers can pass as particleCount.
	/// </summary>
	public const int TINY_COUNT = 1;
	public const int SMALL_COUNT = 32;
	public const int MEDIUM_COUNT = 64;
	public const int LARGE_COUNT = 128;

	/// <summary>
	/// Names given to spawned storm objects so they can be told apart in the hierarchy.
	/// </summary>
	private const string COIN_NAME = "CoinStorm";
	private const string GEM_NAME = "GemStorm";
	private const string XP_NAME = "XPStorm";
	private const string HARDWARE_NAME = "HardwareStorm";
	private const string TREAT_NAME = "TreatStorm";
	private const string CARD_NAME = "CardStorm";
	private const string CANDY_NAME = "CandyStorm";
	private const string CHRISTMAS_CANDY_NAME = "ChristmasCandyStorm";
	private const string SMALL_GIFT_STORM = "SmallGiftStorm";
	private const string MEDIUM_GIFT_STORM = "MediumGiftStorm";
	private const string LARGE_GIFT_STORM = "LargeGiftStorm";

	[Header( "Prefabs" )]
	[SerializeField, Tooltip( "Prefab representing the coin storm." )]
	private ParticleStorm coinPrefab;
	[SerializeField, Tooltip( "Prefab representing the gem storm." )]
	private ParticleStorm gemPrefab;
	[SerializeField, Tooltip( "Prefab representing the star storm." )]
	private ParticleStorm starPrefab;
	[SerializeField, Tooltip( "Prefab representing the hardware storm." )]
	private ParticleStorm hardwarePrefab;
	[SerializeField, Tooltip( "Prefab representing the treats storm." )]
	private ParticleStorm treatsPrefab;
	[SerializeField, Tooltip( "Prefab representing the cards storm" )]
	private ParticleStorm cardsPrefab;
	[SerializeField]
	private ParticleStorm candyPrefab;
	[SerializeField]
	private ParticleStorm christmasCandyPrefab;
	[SerializeField]
	private ParticleStorm smallGiftStormPrefab;
	[SerializeField]
	private ParticleStorm mediumGiftStormPrefab;
	[SerializeField]
	private ParticleStorm largeGiftStormPrefab;

	[Header( "Transforms" )]
	[SerializeField, Tooltip( "Transform anchor marking the target for coins." )]
	private Transform coinTarget;
	[SerializeField, Tooltip( "Transform anchor markng the target for gems." )]
	private Transform gemTarget;
	[SerializeField, Tooltip( "Transform anchor markng the target for stars." )]
	private Transform starTarget;
	[SerializeField, Tooltip( "Transform anchor markng the target for hardware." )]
	private Transform hardwareTarget;
	/// <summary>
	/// Found on the hardware target in Awake so a hardware storm can pulse that button.
	/// </summary>
	private KittyButton hardwareTargetButton;
	[SerializeField, Tooltip( "Transform anchor markng the target for treats." )]
	private Transform treatsTarget;
	[SerializeField, Tooltip( "Transorm anchor marking the target for cards" )]
	private Transform cardsTarget;
	[SerializeField]
	private Transform candyTarget;

	private Camera uiCamera;

	protected override void Awake()
	{
		base.Awake();

		// The camera is found by object name. If that object has no Camera component, uiCamera
		// stays null and SpawnStorm refuses to spawn.
		uiCamera = GameObject.Find( "UICamera" ).GetComponent<Camera>();
		hardwareTargetButton = hardwareTarget.GetComponent<KittyButton>();
	}

	public void SpawnCoinStorm( Vector3 screenPos, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( coinPrefab, coinTarget, screenPos, COIN_NAME, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnGemStorm( Vector3 screenPos, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( gemPrefab, gemTarget, screenPos, GEM_NAME, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnXPStorm( Vector3 screenPos, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( starPrefab, starTarget, screenPos, XP_NAME, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnHardwareStorm( Vector3 screenPos, int particleCount, MaterialItem hardware, Transform worldAnchor = null )
	{
		// The button pulses for 2f while the hardware particles head toward it.
		hardwareTargetButton.TimedPulse( 2f );
		SpawnStorm( hardwarePrefab, hardwareTarget, screenPos, HARDWARE_NAME, particleCount, hardware.Sprite, Color.white, worldAnchor );
	}

	public void SpawnTreatsStorm( Vector3 screenPos, int particleCount, TreatItem treat, Transform worldAnchor = null )
	{
		SpawnStorm( treatsPrefab, treatsTarget, screenPos, TREAT_NAME, particleCount, treat.Sprite, Color.white, worldAnchor );
	}

	/// <summary>
	/// A null target falls back to the serialized cards anchor, so callers can send cards elsewhere
	/// or use the default.
	/// </summary>
	public void SpawnCardStorm( Vector3 screenPos, Transform target, int particleCount, Transform worldAnchor = null )
	{
		if ( target == null )
			target = cardsTarget;
		SpawnStorm( cardsPrefab, target, screenPos, CARD_NAME, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnCandyStorm( Vector3 screenPos, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( candyPrefab, candyTarget, screenPos, CANDY_NAME, particleCount, null, Color.white, worldAnchor );
	}

	/// <summary>
	/// This overload and those below pass the caller's target straight through with no fallback,
	/// and SpawnStorm reads target.position.
	/// </summary>
	public void SpawnCandyStorm( Vector3 screenPos, Transform target, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( candyPrefab, target, screenPos, CANDY_NAME, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnChristmasCandyStorm( Vector3 screenPos, Transform target, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( christmasCandyPrefab, target, screenPos, CHRISTMAS_CANDY_NAME, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnSmallGiftStorm( Vector3 screenPos, Transform target, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( smallGiftStormPrefab, target, screenPos, SMALL_GIFT_STORM, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnMediumGiftStorm( Vector3 screenPos, Transform target, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( mediumGiftStormPrefab, target, screenPos, MEDIUM_GIFT_STORM, particleCount, null, Color.white, worldAnchor );
	}

	public void SpawnLargeGiftStorm( Vector3 screenPos, Transform target, int particleCount, Transform worldAnchor = null )
	{
		SpawnStorm( largeGiftStormPrefab, target, screenPos, LARGE_GIFT_STORM, particleCount, null, Color.white, worldAnchor );
	}

	/// <summary>
	/// Every storm uses a white death tint. Only the hardware and treat storms pass a sprite; the
	/// others pass null to ConfigureStorm.
	/// </summary>
	private void SpawnStorm( ParticleStorm stormPrefab, Transform target, Vector3 spawnPos, string name, int particleCount, Sprite sprite, Color deathTint, Transform worldAnchor )
	{
		if ( uiCamera == null )
		{
			Debug.LogError( "Unable to trigger storm, no UICamera was found." );
			return;
		}

		ParticleStorm storm = Instantiate<ParticleStorm>( stormPrefab, transform );

		// Unity's bool conversion is false for a null or destroyed object, so a missing prefab
		// result skips the setup.
		if ( storm )
		{
			storm.name = name;

			// ScreenToWorldPoint treats z as the distance from the camera. Using the midpoint of
			// the clip range keeps the spawn point inside the view frustum; with near 0.3 and far
			// 1000 it gives 500.15.
			spawnPos.z = Mathf.Lerp( uiCamera.nearClipPlane, uiCamera.farClipPlane, 0.5f );

			// The start point comes from the screen, while the end point is the target's current
			// world position, read once at spawn time.
			storm.Init( uiCamera.ScreenToWorldPoint( spawnPos ), target.position, particleCount, worldAnchor );

			storm.ConfigureStorm( sprite, deathTint );

			// Storms with no world anchor go on the UIParticle layer, and anchored ones go on UI.
			storm.gameObject.SetLayer( worldAnchor == null ? LayerMask.NameToLayer( "UIParticle" ) : LayerMask.NameToLayer( "UI" ), true );
		}
	}

	/// <summary>
	/// InverseLerp clamps rewardCount into the 0 to 128 range, and the result is mapped onto 3 to 8
	/// and rounded up. 0 gives 3, 10 gives 3.39 which rounds to 4, 64 gives 5.5 which rounds to 6,
	/// and 128 or more gives 8.
	/// </summary>
	public static int GetParticleCoutForRewardSize( int rewardCount )
	{
		float inverseLerp = Mathf.InverseLerp( 0, 128, rewardCount );
		return Mathf.CeilToInt( Mathf.Lerp( 3, 8, inverseLerp ) );
	}
}
