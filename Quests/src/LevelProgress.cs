/*
 * Shows and animates one kitty's level and XP on a slider. The XP thresholds come from
 * CatLevelManager, based on the kitty's level and rarity. Configure stops running animations and
 * fills the bar from empty to the kitty's stored XP. Animate adds XP and may cross one level. Once
 * an animation finishes, it writes the new level and XP back to the kitty, saves all cats,
 * refreshes the text and fires the delegates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelProgress : MonoBehaviour
{
   public delegate void LevelUpDelegate();
   public delegate void LevelUpAnimationDelegate();

   [SerializeField]
   Slider levelSlider;
   [SerializeField]
   TextMeshProUGUI levelCurrent;
   [SerializeField]
   TextMeshProUGUI levelProgress;


   private CustomKittyAttributes kitty;
   /// <summary>
   /// After AnimateTo increments the level, this is the threshold of the level just completed,
   /// which is subtracted to get the carried-over XP.
   /// </summary>
   private int PointsForPreviousLevel
   {
      get
      {
         return Singleton<CatLevelManager>.Instance.CalculateXPRequiredForLevel(kitty.level - 1, kitty.rarity);
      }
   }

   private int pointsForCurrentLevel
   {
      get
      {
         return Singleton<CatLevelManager>.Instance.CalculateXPRequiredForLevel(kitty.level, kitty.rarity);
      }
   }

   public int PointsForCurrentLevel
   {
      get
      {
         return pointsForCurrentLevel;
      }
   }

   private LevelUpDelegate levelUpDelegate;
   private LevelUpAnimationDelegate levelUpAnimationDelegate;

   public void Configure(ref CustomKittyAttributes kitty, LevelUpDelegate levelUpDelegate = null)
   {
      StopAllCoroutines();
      this.kitty = kitty;
      this.levelUpDelegate = levelUpDelegate;
      Animate(0, kitty.levelXP);
      UpdateProgressText();
   }

   void UpdateProgress(float progress)
   {
      levelSlider.minValue = 0f;
      levelSlider.maxValue = 1f;
      levelSlider.value = progress;
   }

   void UpdateProgressText()
   {
      levelCurrent.text = kitty.level.ToString();
      levelProgress.text = string.Format("{0} / {1}", kitty.levelXP, PointsForCurrentLevel);
   }

   public void Animate(int current, int updated, LevelUpAnimationDelegate levelUpAnimationDelegate = null)
   {
      this.levelUpAnimationDelegate = levelUpAnimationDelegate;

      if (gameObject.activeInHierarchy)
      {
         // Overflow is decided before animating. For example, current 80, gain 30 and threshold
         // 100 gives 110 ≥ 100, so it is a level-up.
         StartCoroutine(AnimateTo(current, current + updated, ((current + updated) >= PointsForCurrentLevel)));
      }
   }

   IEnumerator AnimateTo(int current, int update, bool overflow)
   {


      if (overflow)
      {
         yield return StartCoroutine(AnimateExperience(current, PointsForCurrentLevel, PointsForCurrentLevel));
         yield return new WaitForSecondsRealtime(0.2f);
         // Increments the level before the second pass, so PointsForCurrentLevel and
         // PointsForPreviousLevel now refer to the new level. In the 80+30 example, the bar
         // refills from 0 to 10 of the new threshold.
         kitty.level++;
         yield return StartCoroutine(AnimateExperience(0, (update - PointsForPreviousLevel), PointsForCurrentLevel));
         yield return new WaitForSecondsRealtime(0.2f);
         // Only one level is crossed per call. Any XP beyond the new level's threshold is stored
         // as levelXP without another increment.
         kitty.levelXP = (update - PointsForPreviousLevel);
      }
      else
      {
         yield return StartCoroutine(AnimateExperience(current, update, PointsForCurrentLevel));
         kitty.levelXP = update;
      }

      PlayerKitties.Instance.SaveCats(false);
      UpdateProgressText();

      // The level-up sound and levelUpDelegate fire only when a level was gained. The animation
      // delegate fires every time and is then cleared, so it runs once.
      if (overflow)
      {
         TorvaRa.MKAudioManager.Play("LevelUp");

         if (levelUpDelegate != null)
         {
            levelUpDelegate.Invoke();
         }
      }

      if (levelUpAnimationDelegate != null)
      {
         levelUpAnimationDelegate.Invoke();
      }

      levelUpAnimationDelegate = null;
   }

   IEnumerator AnimateExperience(int start, int end, int max)
   {
      // Starts at start/max and advances by unscaled frame time until it passes end/max. The
      // slider is never set exactly to end.
      for (float i = (float)start / max; i <= (float)end / max; i += Time.unscaledDeltaTime)
      {
         UpdateProgress(i);
         yield return null;
      }
      yield return null;
   }

   void PlayProggess()
   {
      TorvaRa.MKAudioManager.Play("LevelSparkle");
   }
}
