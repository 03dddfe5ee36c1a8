using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A piece of furniture standing in a room, built from its shop item (Data). Kitties play on it
/// with the animator trigger InteractionTrigger, and some sleep on it with SleepingTrigger.
/// FurnitureBuffer is the floor space it takes, which other pieces may not overlap.
/// </summary>
public class FurnitureItem : MonoBehaviour
{
    private const float TransparentAlpha = 0.5f;
    private const float FadeTime = 0.25f;
    // Pixels a finger may wander before a press stops counting as a hold.
    private const float HoldTolerance = 20f;

    [SerializeField] private Collider furnitureBuffer;
    [SerializeField] private string interactionTrigger;
    [SerializeField] private string sleepingTrigger;

    public ShopFurnitureItem Data { get; set; }
    public Collider FurnitureBuffer { get { return furnitureBuffer; } }
    public string InteractionTrigger { get { return interactionTrigger; } }
    public string SleepingTrigger { get { return sleepingTrigger; } }

    private Vector3 touchStart;

    // Free while no kitty is walking to it, playing on it or sleeping on it.
    public bool IsAvailable { get { return !InteractingKitties().Any(); } }

    // When the piece moves, the kitties on it or on their way to it stop and idle.
    public void PurgeInteractingKitties()
    {
        foreach (KittyController kitty in InteractingKitties().ToList())
        {
            kitty.ForceNonSleepingIdle();
        }
    }

    public void SetRenderersActive(bool active)
    {
        foreach (Renderer itemRenderer in GetComponentsInChildren<Renderer>(true))
        {
            itemRenderer.enabled = active;
        }
    }

    // A piece not yet bought shows see-through; it fades between the two unless instant.
    public void SetTransparent(bool transparent, bool instant = false)
    {
        float alpha = transparent ? TransparentAlpha : 1f;
        foreach (Renderer itemRenderer in GetComponentsInChildren<Renderer>(true))
        {
            Material material = itemRenderer.material;
            if (instant)
            {
                Color colour = material.color;
                colour.a = alpha;
                material.color = colour;
            }
            else
            {
                DOTween.ToAlpha(() => material.color, colour => material.color = colour, alpha, FadeTime);
            }
        }
    }

    // A long press on the piece opens the room's furniture for editing; ItemPlacement times it.
    private void OnMouseDown()
    {
        touchStart = Input.mousePosition;
        ItemPlacement.Instance.EditTouchStarted(this);
    }

    private void OnMouseDrag()
    {
        if ((Input.mousePosition - touchStart).magnitude > HoldTolerance)
        {
            ItemPlacement.Instance.EditTouchMoved();
        }
    }

    private void OnMouseUp()
    {
        ItemPlacement.Instance.EditTouchReleased();
    }

    private void OnMouseExit()
    {
        ItemPlacement.Instance.EditTouchExited();
    }

    private IEnumerable<KittyController> InteractingKitties()
    {
        RoomManager room = GetComponentInParent<RoomManager>();
        if (room == null || room.RoomKitties == null)
        {
            return Enumerable.Empty<KittyController>();
        }
        return room.RoomKitties.KittiesInRoom.Where(kitty => kitty != null && kitty.CurrentProp == this);
    }
}
