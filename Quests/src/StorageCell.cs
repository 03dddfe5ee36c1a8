/*
 * An inventory slot that shows an item's sprite and count, configured from raw values, a treat or
 * a hardware item. Selecting it shows the stored title and info in a description panel and hides
 * the panel after one real-time second. Disabling stops that timer, hides the panel and releases
 * the shown sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StorageCell : MonoBehaviour
{
    [SerializeField] private Image item;
    [SerializeField] private TextMeshProUGUI amount;
    [SerializeField] private DescriptionPanel description;
    private MaterialItem hardwareItem;
    private TreatItem treatItem;
    public SelectionDelegate selectionDelegate;
    private string title;
    private string info;
    /// <summary>
    /// Handle of the running hide timer, kept so OnDisable can stop it.
    /// </summary>
    private Coroutine coroutine;
    const string amountFormat = "{0}";
    public delegate void SelectionDelegate(MaterialItem item, Transform transform);

    public void Configure(Sprite sprite, int count, string title, string info, SelectionDelegate selectionDelegate = null)
    {
        this.selectionDelegate = selectionDelegate;
        this.title = title;
        this.info = info;

        // A null sprite leaves the previous image in place rather than clearing it.
        if (sprite != null)
        {
            item.sprite = sprite;
            item.preserveAspect = true;
        }
        amount.text = string.Format(amountFormat, count);
    }

    public void Configure(TreatItem treatItem, SelectionDelegate selectionDelegate = null)
    {
        this.treatItem = treatItem;
        this.selectionDelegate = selectionDelegate;

        title = treatItem.TreatDisplayName;
        info = treatItem.TreatDescription;
        item.sprite = SpriteLookup.GetResourceSprite("Treats/" + treatItem.ImageName);
        item.preserveAspect = true;
        // The player must hold a record for this treat, since its amount is read without a check.
        amount.text = string.Format(amountFormat, PlayerTreats.Instance.GetTreat(treatItem.TreatId).amount);

    }

    public void Configure(MaterialItem hardwareItem, SelectionDelegate selectionDelegate = null)
    {
        this.hardwareItem = hardwareItem;
        this.selectionDelegate = selectionDelegate;

        title = hardwareItem.Name;
        info = hardwareItem.MaterialDescription;
        item.sprite = hardwareItem.Sprite;
        item.preserveAspect = true;
        amount.text = string.Format(amountFormat, HardwareManager.Instance.GetHardwareCount(hardwareItem));
    }

    /// <summary>
    /// Only hardware cells re-read their count, and the rebuild resets the selection callback to
    /// null.
    /// </summary>
    public void Refresh()
    {
        if (hardwareItem != null)
        {
            Configure(hardwareItem);
        }
    }
    public void OnSelection()
    {
        description.Configure(title, info);
        coroutine = StartCoroutine(HideAfterDelay(1));
    }

    private IEnumerator HideAfterDelay(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        description.Hide();
        coroutine = null;
    }

    private void OnDisable()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = null;
        description.Hide();
        // After this release, a re-enabled cell shows no image until it is configured again.
        if (item.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(item.sprite);
            item.sprite = null;
        }
    }
}
