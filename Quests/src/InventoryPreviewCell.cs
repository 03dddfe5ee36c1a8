public class InventoryPreviewCell : InventoryShopPanelPreviewCell {

    /// <summary>
    /// Turns off everything that's specific to shop items that does not apply in the preview
    /// </summary>
    public void Clear()
    {
        // Secondary button is left as it was.
        mainButton.gameObject.SetActive(false);
        infoText.gameObject.SetActive(false);
        itemImage.gameObject.SetActive(false);
        previewTitle.gameObject.SetActive(false);
    }
}
