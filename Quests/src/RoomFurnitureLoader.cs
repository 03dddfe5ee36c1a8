using UnityEngine;

/// <summary>
/// Builds the furniture pieces that stand in the rooms from their shop items.
/// </summary>
public class RoomFurnitureLoader : Singleton<RoomFurnitureLoader>
{
    public FurnitureItem CreateFurnitureItem(ShopFurnitureItem data, Transform parent, Vector3 position)
    {
        if (data == null || data.FurniturePrefab == null)
        {
            return null;
        }

        FurnitureItem item = Instantiate(data.FurniturePrefab, position, data.FurniturePrefab.transform.rotation, parent);
        item.Data = data;

        // The shop item may override the material of the whole piece.
        if (data.FurnitureMaterial != null)
        {
            foreach (Renderer itemRenderer in item.GetComponentsInChildren<Renderer>(true))
            {
                itemRenderer.sharedMaterial = data.FurnitureMaterial;
            }
        }
        return item;
    }
}
