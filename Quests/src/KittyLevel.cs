using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TMPro;

/// <summary>
/// Floating level label that faces the camera every frame and closes itself after a delay or when
/// told to.
/// </summary>
public class KittyLevel : MonoBehaviour
{
   #region Internals

   // Cordinates showing the displayed level number
   [SerializeField]
   TextMeshProUGUI level;

   // Getter for accessing the text component
   public TextMeshProUGUI Level { get { return level; } }

   // Should we autoclose automatically?
   bool autoHide = false;

   // Timer for how long before we close automatically
   float secondsTillHide;

   // Animation
   Animator animator;

   private void Awake()
   {
      animator = GetComponent<Animator>();
   }

   private void Start()
   {
      // Retrieve the world canvas
      GetComponentInChildren<Canvas>().worldCamera = MasterCamera.Instance.WorldSpaceUICam;

      LookAtCamera(Camera.main);

   }

   /// <summary>
   /// Configure the level object
   /// </summary>
   /// <param name="autoHide">true = Hide automatically, false = will only hide if HideMenu is called externally</param>
   /// <param name="secondsTillHide">Only applicable if autoHide == true</param>
   public void Configure(bool autoHide = true, float secondsTillHide = 2)
   {
      this.autoHide = autoHide;
      this.secondsTillHide = secondsTillHide;

      if(autoHide)
      {
         StartCoroutine(HideMenuIE());
      }
   }

   private void Update()
   {
      LookAtCamera();
   }

   private void LookAtCamera(Camera camera = null)
   {
      if(camera == null)
      {
         camera = Camera.main;
      }

      // LookRotation points the forward axis at the camera, and the 180 degree turn flips it so
      // the text reads the right way round instead of mirrored.
      Vector3 relativePos = camera.transform.position - transform.position;
      Quaternion rotation = Quaternion.LookRotation(relativePos);
      transform.rotation = rotation;
      transform.Rotate(0, 180, 0);
   }

   public void HideMenu(bool forceClose = false)
   {
      // If forceClose is true, destroy this object immediately
      if(forceClose)
      {
         Destroy(gameObject);
         return;
      }

      // Coroutines can't start on an inactive object, so an inactive label is left as it is unless
      // forceClose is set.
      if(gameObject.activeInHierarchy)
      {
         StartCoroutine(HideMenuIE());
      }
   }

   IEnumerator HideMenuIE()
   {
      if(autoHide)
      {
         yield return new WaitForSecondsRealtime(secondsTillHide);
      }
      else
      {
         yield return new WaitForEndOfFrame();
      }

      animator.SetTrigger("Close");
      // Waits a quarter second for the close animation before destroying.
      yield return new WaitForSecondsRealtime(0.25f);

      StartCoroutine(DestroyIE());
   }

   IEnumerator DestroyIE()
   {
      yield return new WaitForEndOfFrame();
      Destroy(this.gameObject);
   }

   #endregion
}
