/*
 * Drives the player-level slider as a 0 to 1 fraction and animates XP gains, including a level-up
 * that fills the bar, empties it and refills it on the next level's scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelBar : MonoBehaviour
{
   [SerializeField]
   Slider levelSlider;

   private void OnMouseDown()
   {
      // Opens the HUD's XP display only below max level.
      if(PlayerLevel.Instance.Level.Value < PlayerLevel.Instance.MaxLevel)
      {
         Singleton<PanelManager>.Instance.GetPanel<HUDPanel>().ShowXP();
      }
   }

   #region Animate To Overflow system

   void UpdateExperience(float progress)
   {
      levelSlider.minValue = 0;
      levelSlider.maxValue = 1;
      levelSlider.value = progress;
   }

   /// <summary>
   /// Steps by unscaled frame time, so a move from 0.2 to 0.8 takes about 0.6 real seconds. The
   /// final call snaps to end, because the loop can stop short of it.
   /// </summary>
   IEnumerator AnimateExperience(float start, float end)
   {
      for (float i = start; i <= end; i += Time.unscaledDeltaTime)
      {
         UpdateExperience(i);
         yield return null;
      }

      UpdateExperience(end);
      yield return null;
   }

   /// <summary>
   /// Converts points to a fraction of max. For example, 30 of 120 becomes 0.25.
   /// </summary>
   IEnumerator AnimateExperience(int start, int end, int max)
   {
      yield return StartCoroutine(AnimateExperience((float)start / (float)max, (float)end / (float)max));
   }

   IEnumerator AnimateTo(int current, int updated, bool overflow)
   {
      // On overflow, the bar fills to full on the current level's threshold, then animates from 0
      // to updated on the next level's threshold, then waits until placement edit mode is off.
      if (overflow)
      {
         // Don't play an animation while collecting passive rewards
         while(HouseController.Instance.IsCollectingPassiveRewards)
         {
            yield return 0;
         }

         yield return StartCoroutine(AnimateExperience(current, PlayerLevel.Instance.PointsForCurrentLevel, PlayerLevel.Instance.PointsForCurrentLevel));
         yield return new WaitForSeconds(0.2f);
         yield return StartCoroutine(AnimateExperience(0, updated, PlayerLevel.Instance.PointsForNextLevel));
         yield return new WaitForSeconds(0.2f);

         while(HouseController.Instance.ItemPlacement.CurrentEditMode != ItemPlacement.EditModes.None)
         {
            yield return new WaitForEndOfFrame();
         }
      }
      else
      {
         yield return StartCoroutine(AnimateExperience(current, updated, PlayerLevel.Instance.PointsForNextLevel));
      }
   }

   public void Animate(int current, int updated, bool overflow = false)
   {
      // Starting a coroutine on an inactive object fails, so the animation is skipped when the bar
      // is hidden.
      if(gameObject.activeInHierarchy)
      {
         StartCoroutine(AnimateTo(current, updated, overflow));
      }
   }

   #endregion
}
