using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Touch button that tracks press, exit and drag itself so a click only fires when the press
/// started and ended on it, and drags that leave it are passed on to the parent.
/// </summary>
public class KittyButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler,
                             IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{



   #region Internals

   // Should we require the items to be active?
   [SerializeField]
   private bool interactable = true;
   /// <summary>
   /// Setting this changes both the logical flag and the animator, so the two never disagree after
   /// a direct assignment.
   /// </summary>
   public bool Interactable
   {
      get
      {
         return interactable;
      }
      set
      {
         SetInteractableSilently(value);
         SetInteractableAnimation(value);
      }
   }

   // Should we require the player to toggle while we are transitioning?
   private bool visuallyInteractable = false;
   public bool VisuallyInteractable
   {
      get
      {
         return visuallyInteractable;
      }
   }

   // Should any animation be running?
   [SerializeField]
   bool pulsing = false;
   bool temporaryPulse = false;

   // Event Handler Script//
   [SerializeField]
   UnityEvent onClickHandler;
   public UnityEvent OnClickHandler { get { return onClickHandler; } }

   [SerializeField]
   private string overridePressSound = string.Empty;

   // Animator
   protected Animator animator;
   /// <summary>
   /// Visual state is tracked apart from the logical flag so a subclass can change one without the
   /// other, and OnEnable can reapply it to a fresh animator.
   /// </summary>
   protected void SetInteractableAnimation(bool value)
   {
      visuallyInteractable = value;
      if (animator != null)
      {
         animator.SetBool("Disabled", !value);
      }
   }

   public virtual void SetInteractableSilently(bool value)
   {
      interactable = value;
   }

   /// <summary>
   /// Reads true while either the permanent or the timed pulse is on; turning the permanent pulse
   /// off also cancels any timed pulse.
   /// </summary>
   public bool Pulsing
   {
      get
      {
         return pulsing || TemporaryPulse;
      }
      set
      {
         pulsing = value;
         if (!pulsing)
         {
            temporaryPulse = false;
         }
         SetPulsingAnimation(value);
      }
   }

   bool TemporaryPulse
   {
      get
      {
         return temporaryPulse;
      }
      set
      {
         temporaryPulse = value;
         SetPulsingAnimation(Pulsing);
      }
   }

   /// <summary>
   /// Uses realtime seconds, so the pulse ends on time even when Time.timeScale is zero.
   /// </summary>
   public void TimedPulse(float time)
   {
      StartCoroutine(TemporaryPulseIE(time));
   }

   IEnumerator TemporaryPulseIE(float time)
   {
      TemporaryPulse = true;
      yield return new WaitForSecondsRealtime(time);
      TemporaryPulse = false;
   }

   protected void SetPulsingAnimation(bool value)
   {
      if (animator != null)
      {
         animator.SetBool("Pulsing", value);
      }
   }

   // Drag Variables
   bool dragging = false;
   bool hasExited = true;

   // Optional Highlight
   [SerializeField]
   Image highlight;
   public Image Highlight { get { return highlight; } }

   /// <summary>
   /// Initalize the gameobject and component.
   /// </summary>
   protected virtual void Awake()
   {
      animator = GetComponent<Animator>();
      visuallyInteractable = interactable;
   }

   protected virtual void Start()
   {

   }

   protected virtual void OnEnable()
   {
      // Animator parameters are lost on disable, so the stored state is pushed back on every
      // enable.
      SetInteractableAnimation(visuallyInteractable);
      SetPulsingAnimation(Pulsing);
   }

   protected virtual void OnDisable()
   {
      // A coroutine stops when the object is disabled, so the timed pulse flag is cleared here or
      // it would stay on.
      temporaryPulse = false;
      Reset();
   }

   protected void Reset()
   {
      hasExited = true;
      dragging = false;
   }

   #endregion

   #region Interaction Handlers

   void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
   {
      if (Interactable && animator != null)
      {
         animator.SetBool("Pressed", true);
      }
      // Marks a press as begun on this button; up, click and exit all check this flag.
      hasExited = false;
   }

   void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
   {
      if (Interactable && !hasExited && animator != null)
      {
         animator.SetBool("Pressed", false);
      }
   }

   void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
   {
      // Only the first exit after a press counts, so repeated exits do nothing.
      if (hasExited) return;

      //We are currently dragging and have a parent, so start pressing and dragging the parent.
      if (dragging && transform.parent != null)
      {
         // Sends the parent a press and a drag start so a scroll view behind the button takes over
         // the drag once the finger leaves it.
         ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerDownHandler);
         ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
      }

      if(Interactable && animator != null)
      {
         animator.SetBool("Pressed", false);
      }

      hasExited = true;
   }

   void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
   {
      if (Interactable && !hasExited)
      {
         // Set before the click runs so a second click event for the same press is ignored.
         hasExited = true; // Stops this being called more than once or if it has been unclicked.
         Clicked(eventData);
      }
   }

   protected virtual void Clicked(PointerEventData eventData)
   {
      OnClick();
   }

   protected virtual void OnClick()
   {
      // Any delegates attached to the OnClickHandler are called here
      if (onClickHandler != null)
      {
         onClickHandler.Invoke();
      }

      // Handle button press sound and animations
      PlayClick();
   }

   protected virtual void PlayClick()
   {
      // If no override sound, play the default button press sound
      if (string.IsNullOrEmpty(overridePressSound))
      {
         // Default sound, played when no override is set.
         TorvaRa.MKAudioManager.Play("ButtonClick");
      }
      else // Seperate the category and name so i can play from the manager
      {
         // The override must read "category/name"; any other shape, including extra slashes, plays
         // no sound at all.
         var split = overridePressSound.Split('/');
         if (split.Length == 2)
         {
            string category = split[0];
            string sound = split[1];
            TorvaRa.MKAudioManager.Play(sound, category);
         }
      }

      // Reset the mouse click animation
      if (animator != null)
      {
         animator.SetTrigger("Clicked");
      }
   }


   #region Drag Handlers
   void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
   {
      //We are dragging on our clicked object, so start dragging on our parent
      if (hasExited && transform.parent != null)
      {
         ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
      }

      dragging = true;
   }

   void IDragHandler.OnDrag(PointerEventData eventData)
   {
      //We are dragging on our clicked object, so drag on our parent
      if (hasExited && transform.parent != null)
      {
         ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
      }
   }

   void IEndDragHandler.OnEndDrag(PointerEventData eventData)
   {
      //We are dragging on our clicked object, so stop dragging on our parent
      if (hasExited && transform.parent != null)
      {
         ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
      }

      dragging = false;
   }
   #endregion

   #endregion

}
