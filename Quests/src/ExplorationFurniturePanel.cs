/*
 * Places a rewarded furniture item in the house and closes once placement ends, calling the stored
 * callback on hide. In the house camera view, when a RoomSelectorPanel exists, it first lets the
 * player pick a room, then enters that room's camera and starts placement. Otherwise it hands the
 * item straight to ItemPlacement. The exit paths route into Hide, where the room selector flag,
 * the furniture lock and the daily-rewards state are reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplorationFurniturePanel : Panel
{
	private ShopFurnitureItem item;
    private Action onComplete;

    public void Show(ShopFurnitureItem furnitureItem, Action onCompleteCallback)
    {
        Show();
        onComplete = onCompleteCallback;
        item = furnitureItem;

        if (MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.House)
        {
            RoomSelectorPanel roomSelectorPanel = PanelManager.Instance.GetPanel<RoomSelectorPanel>();
            if (roomSelectorPanel != null)
            {
                roomSelectorPanel.Configure(true);
                roomSelectorPanel.ConfigureWithShop(item);
                // Turned off while this flow uses the selector, and turned back on in OnHide.
                roomSelectorPanel.RestoreQuestCellsOnClose = false;
                roomSelectorPanel.SetCollectionDelegate(this.Hide);
                roomSelectorPanel.SetConfirmDelegate((RoomManager room) =>
                {
                    ItemPlacement.Instance.SetCompletionDelegate(this.Hide);
                    MasterCamera.Instance.StartCoroutine(PlaceFurnitureItem(room));
                }, this.Hide);
                return;
            }
        }

        // Uses an exact type match, so items of derived types are not placed on this path.
        if (item.GetType() == typeof(ShopFurnitureItem))
        {
            ItemPlacement.Instance.SetCompletionDelegate(this.Hide);
            ItemPlacement.Instance.PlaceFurnitureItem(item);
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        RoomSelectorPanel roomSelectorPanel = PanelManager.Instance.GetPanel<RoomSelectorPanel>();
        if (roomSelectorPanel != null) roomSelectorPanel.RestoreQuestCellsOnClose = true;
        ItemPlacement.Instance.LockFurnitureAdd = false;
        if (onComplete != null)
        {
            onComplete();
        }

        if (HouseController.Instance.StateMachine.IsState(typeof(DailyRewardsState)))
        {
            HouseController.Instance.StateMachine.GetCurrentState().Exit();
        }
    }
	
	private IEnumerator PlaceFurnitureItem(RoomManager room)
	{

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Furniture adding stays locked from here until the completion delegate or OnHide clears
        // it.
        ItemPlacement.Instance.LockFurnitureAdd = true;
        MasterCamera.Instance.EnterRoomCam(room);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Replaces the delegate set in the confirm handler, so completion also hides MapPanel
        // before hiding this panel.
        ItemPlacement.Instance.SetCompletionDelegate(() =>
        {
            PanelManager.Instance.HidePanel(typeof(MapPanel));
            Hide();
            ItemPlacement.Instance.LockFurnitureAdd = false;
        });
        ItemPlacement.Instance.PlaceFurnitureItem(item);
    }
    public override void OnBackPressed()
    {
        //do nothing.
    }
}
