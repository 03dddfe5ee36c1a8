/*
 * A floating reward popup that faces the main camera each frame and shows XP and coin amounts.
 * Animate fades the icons and numbers in with DOTween, holds them, fades them out, then invokes
 * the stored hide delegate and destroys the object. Set amounts and the delegate before calling
 * Animate, because the delegate is read only at the end of the fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class KittyXP : MonoBehaviour
{
   [SerializeField]
   private Image starImage;
   [SerializeField]
   private TextMeshProUGUI xpGain;
   [SerializeField]
   private Image coinImage;
   [SerializeField]
   private TextMeshProUGUI coinGain;

   public delegate void OnHideDelegate();
   private OnHideDelegate hideDelegate;

   private void Start()
   {
      LookAtCamera(Camera.main);
   }



   private void Update()
   {
      LookAtCamera();
   }

   private void LookAtCamera(Camera camera = null)
   {
      if (camera == null)
      {
         camera = Camera.main;
      }

      Vector3 relativePos = camera.transform.position - transform.position;
      Quaternion rotation = Quaternion.LookRotation(relativePos);
      transform.rotation = rotation;
      // LookRotation points the forward axis at the camera, so a 180 degree turn makes the UI's
      // front face the viewer.
      transform.Rotate(0, 180, 0);
   }

   public void SetAmounts(int xp, int coins)
   {
      xpGain.text = xp.ToString();
      coinGain.text = coins.ToString();

      // An icon is shown only for a positive amount, so a gain of 0 coins hides the coin icon but
      // still writes "0" into its text.
      starImage.gameObject.SetActive(xp > 0);
      coinImage.gameObject.SetActive(coins > 0);
   }

   public void SetHideDelegate(OnHideDelegate hideDelegate = null)
   {
      this.hideDelegate = hideDelegate;
   }

   public Transform XPTransform
   {
      get
      {
         return starImage.transform;
      }
   }

   public Transform CoinTransform
   {
      get
      {
         return coinImage.transform;
      }
   }

   public void Animate(float duration = 0.5f)
   {
      StartCoroutine(FadeEffect(duration));
   }

   /// <summary>
   /// Runs after FadeEffect. It waits duration seconds, fades all four graphics to zero alpha over
   /// fade seconds, calls the hide delegate once, clears it, and destroys the popup.
   /// </summary>
   IEnumerator AnimateFloatingXP(float duration = 1f, float fade = 0.5f)
   {
      yield return new WaitForSeconds(duration);

      DOTween.ToAlpha(() => starImage.color, x => starImage.color = x, 0.0f, fade);
      DOTween.ToAlpha(() => xpGain.color, x => xpGain.color = x, 0.0f, fade);
      DOTween.ToAlpha(() => coinImage.color, x => coinImage.color = x, 0.0f, fade);
      DOTween.ToAlpha(() => coinGain.color, x => coinGain.color = x, 0.0f, fade);

      yield return new WaitForSeconds(fade);

      if(hideDelegate != null)
      {
         hideDelegate.Invoke();
      }

      hideDelegate = null;

      Destroy(gameObject);

   }

   public IEnumerator FadeEffect(float fade)
   {
      // coinGain gets xpGain's colour with alpha 0, so both numbers start invisible before fading
      // in.
      Color c = xpGain.color;
      c.a = 0;
      xpGain.color = c;
      coinGain.color = c;
      DOTween.ToAlpha(() => starImage.color, x => starImage.color = x, 1f, fade);
      DOTween.ToAlpha(() => xpGain.color, x => xpGain.color = x, 1f, fade);
      DOTween.ToAlpha(() => coinImage.color, x => coinImage.color = x, 1f, fade);
      DOTween.ToAlpha(() => coinGain.color, x => coinGain.color = x, 1f, fade);

      // WaitForSeconds uses scaled time, so this sequence stalls while Time.timeScale is 0.
      yield return new WaitForSeconds(fade);

      StartCoroutine(AnimateFloatingXP(1, 0.5f));

   }
}
