/*
 * Blinks a glow image on and off while the current special event is Halloween and canAnimate is
 * set. It uses unscaled time, so the blink continues when time scale is zero. The event is looked
 * up each frame until one is found.
 */
using UnityEngine;

public class EventBadge : MonoBehaviour 
{
    [SerializeField]
    private UnityEngine.UI.Image badgeBack;

    [SerializeField]
    private UnityEngine.UI.Image glow;

    [SerializeField]
    private UnityEngine.UI.Image badgeFront;

    [SerializeField]
    private bool canAnimate;

    [SerializeField] 
    private float glowOnTime = 5.0f;
    
    [SerializeField] 
    private float glowOffTime = 2.5f;	
    private float glowDisplayTime;

    private float glowTime;	

    private SpecialEvent specialEvent;

    private void Awake()
    {
        // Starting with the off duration means the first flip comes after 2.5 seconds by default.
        glowDisplayTime = glowOffTime;
    }

    private void Update ()
    {
        if (specialEvent == null)
        {
            specialEvent = SpecialEventManager.Instance.GetCurrentEvent();
        }
        
        if (canAnimate && specialEvent != null && specialEvent.EventCategory == SpecialEventManager.EventCategory.Halloween)
        {
            ToggleGlow();
        }
    }
    
    private void ToggleGlow()
    {
        if (glow == null)
        {
            return;
        }
        
        glowTime += Time.unscaledDeltaTime;
        if (glowTime >= glowDisplayTime)
        {
            glow.gameObject.SetActive(glow.gameObject.activeInHierarchy ? false : true);
        }

        if (glowTime >= glowDisplayTime)
        {
            // The wait alternates: with defaults the glow flips after 2.5 s, then 5 s, then 2.5 s.
            // The timer resets to zero instead of carrying over the excess.
            glowDisplayTime = glowDisplayTime == glowOnTime ? glowOffTime : glowOnTime;
            glowTime = 0f;
        }
    }
}
