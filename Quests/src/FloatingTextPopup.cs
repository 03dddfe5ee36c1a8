/*
 * Shows a line of world-space text that keeps facing the main camera, fades in, holds, then fades
 * out and destroys its own GameObject. Animate starts FadeEffect, which chains into
 * AnimateFloatingXP. With the default values, the popup lives 0.5 + 1 + 0.5 = 2 seconds after
 * Animate is called.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FloatingTextPopup : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro floatingText;

    void Start()
    {
        LookAtCamera(Camera.main);
    }

    void Update()
    {
        LookAtCamera(Camera.main);
    }

    #region Public Methods
    void LookAtCamera(Camera camera = null)
    {
        if (camera == null) camera = Camera.main;
        Vector3 lookVec = camera.transform.position - transform.position;
        Quaternion rotation = Quaternion.LookRotation(lookVec);


        transform.rotation = rotation;
        // LookRotation points the object's forward axis at the camera, and turning 180° about Y
        // then leaves its back facing the camera instead.
        transform.Rotate(0, 180, 0);
    }

    public void SetText(string text)
    {
        if (floatingText == null) return;

        floatingText.text = text;
    }

    public void Animate(float duration = 0.5f)
    {
        StartCoroutine(FadeEffect(duration));
    }

    #endregion

    #region Private Methods


    IEnumerator AnimateFloatingXP(float duration = 1f, float fade = 0.5f)
    {
        yield return new WaitForSeconds(duration);
        DOTween.ToAlpha(() => floatingText.color, x => floatingText.color = x, 0f, fade);
        yield return new WaitForSeconds(fade);
        Destroy(gameObject);
    }

    public IEnumerator FadeEffect(float fade)
    {
        // Alpha is forced to 0 first, so the tween always fades in from invisible whatever color
        // the prefab starts with.
        Color floatingTextColor = floatingText.color;
        floatingTextColor.a = 0;
        floatingText.color = floatingTextColor;

        DOTween.ToAlpha(() => floatingText.color, x => floatingText.color = x, 1, fade);

        yield return new WaitForSeconds(fade);
        StartCoroutine(AnimateFloatingXP());
    }

    #endregion
}
