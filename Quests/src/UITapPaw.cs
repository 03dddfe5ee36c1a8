/*
 * Destroys its object when it is re-enabled after Shown has run; Die destroys it at once.
 */
using TorvaRa;
using UnityEngine;

public class UITapPaw : MonoBehaviour
{
    private bool played = false;

    private void Shown()
    {
        played = true;
    }

    private void OnEnable()
    {
        if (played)
        {
            MKLog.Log("DESTROYING FTU HAND: " + transform.parent.name);
            Destroy(gameObject);
        }
    }

    public void Die()
    {
        Destroy(gameObject);
    }
} 
