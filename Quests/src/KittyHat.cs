/*
 * Shows or hides one hat by id, optionally with a pop-in where the hat scales up from zero with an
 * elastic tween while a short-lived particle spawns. Its natural scale is captured once, the first
 * time it is seen nonzero, so the zeroing doesn't overwrite it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class KittyHat : MonoBehaviour
{
    [SerializeField]
    private string hatId;
    public string HatId
    {
        get { return hatId; }
    }
    private bool scaleSet;
    private Vector3 expectedScale = Vector3.one;
    public void Show(bool showPayoff = false)
    {
        if (showPayoff)
        {
            if (!scaleSet && transform.localScale != Vector3.zero)
            {
                expectedScale = transform.localScale;
                scaleSet = true;
            }
            transform.localScale = Vector3.zero;
            gameObject.SetActive(true);
            transform.DOScale(expectedScale, 1f).SetEase(Ease.InOutElastic);
            
            // Started after SetActive(true), because a coroutine can't start on an inactive
            // object.
            StartCoroutine(RunParticle());
        }
        else
        {
            //showPayoff is false means its opening from edit scene
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (!scaleSet && transform.localScale != Vector3.zero)
        {
            expectedScale = transform.localScale;
            scaleSet = true;
        }
        gameObject.SetActive(false);
        // Restoring the recorded scale means a hat hidden mid-tween appears at full size on a
        // plain Show.
        gameObject.transform.localScale = expectedScale;
    }

    IEnumerator RunParticle()
    {

        // Realtime waits: the particle appears after 0.5 s and is destroyed 1 s later, regardless
        // of timeScale.
        yield return new WaitForSecondsRealtime(0.5f);
        GameObject particle = Instantiate(HatManager.Instance.SpawnParticle, transform.position, transform.rotation,transform);
        yield return new WaitForSecondsRealtime(1f);
        Destroy(particle);
    }
}
