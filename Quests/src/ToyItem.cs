/*
 * Defines a toy asset with an inspector-assigned image and a display name translated from a key
 * built from the toy ID.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Toy Item.asset", menuName = "KittyKeeper/ToyItems/Toy")]
public class ToyItem : ScriptableObject
{
    [SerializeField] private string toyId;

    [SerializeField] private string toyName;

    [SerializeField] private Sprite image;

    public string ToyId => toyId;

    public string NameTerm => $"Toys/{toyId}/Name";

    public string Name => Translation.Get(NameTerm);

    public Sprite Image => image;
}
