/*
 * Places a popup on a canvas over a world-space point and sets how full its fill image is. SetPos
 * caches the main camera, so it must run before GetScreenCoordsFromObject, which reads that cached
 * camera.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing.Extension;
using UnityEngine.UI;

public class FurnitureEditPopup : MonoBehaviour
{
    [SerializeField]
    private RectTransform canvasRect;
    [SerializeField]
    private RectTransform buttonParent;
    [SerializeField]
    private Image fill;
    [SerializeField]
    private Vector2 offset;
    private Camera mainCamera;

    public void SetFill(float fillAmount)
    {
        fill.fillAmount = fillAmount;
    }

    public void SetPos(Vector3 pos)
    {
        mainCamera = MasterCamera.Instance.MainCam;

        buttonParent.anchoredPosition = GetScreenCoordsFromObject(pos, true);
    }

    // returns a screen Vector2 based on a world space Game Object
    public Vector3 GetScreenCoordsFromObject(Vector3 worldObjPos, bool clamped)
    {
        // Convert furniture world space location to screen space
        Vector2 pos = mainCamera.WorldToViewportPoint(worldObjPos);

        //Clamp the position if needed
        if (clamped)
        {
            // Clamp01 keeps off-screen points on the screen edge in viewport terms, which run from
            // 0 to 1 on each axis.
            pos = new Vector2(Mathf.Clamp01(pos.x), Mathf.Clamp01(pos.y));
        }

        //Convert to anchored position
        Vector2 proportionalPosition = new Vector2(pos.x * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f),
                                                    pos.y * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f));

        //Clamp to edge of screen
        float furnitureSelectionPopupMinX = (-canvasRect.sizeDelta.x / 2f) + ((buttonParent.sizeDelta.x / 2f) + offset.x);
        // These bounds keep the whole button parent, plus the offset, inside the canvas, whose
        // centre is 0. A 1080-wide canvas with a 200-wide button parent and offset.x of 20 gives
        // bounds of -420 to 420. A viewport x of 0.75 maps to 0.75 × 1080 − 540 = 270, which stays
        // unchanged.
        float furnitureSelectionPopupMaxX = (canvasRect.sizeDelta.x / 2f) - ((buttonParent.sizeDelta.x / 2f) + offset.x);
        proportionalPosition.x = Mathf.Clamp(proportionalPosition.x, furnitureSelectionPopupMinX,
                                            furnitureSelectionPopupMaxX);

        float furnitureSelectionPopupMinY = (-canvasRect.sizeDelta.y / 2f) + ((buttonParent.sizeDelta.y / 2f) + offset.y);
        float furnitureSelectionPopupMaxY = (canvasRect.sizeDelta.y / 2f) - ((buttonParent.sizeDelta.y / 2f) + offset.y);
        proportionalPosition.y = Mathf.Clamp(proportionalPosition.y, furnitureSelectionPopupMinY,
                                            furnitureSelectionPopupMaxY);

        // The Vector2 is returned as a Vector3 with z set to 0.
        return proportionalPosition;
    }
}
