/*
 * On show, this panel writes the player's level, builds coin and gem rewards plus furniture
 * unlocks for the new level, unlocks any room or location, and spawns result cells into two
 * horizontal scroll views. Category cells open the store on their item, and a trailing room cell
 * pans the camera to the unlocked room. On hide it removes the tutorial hand, applies the
 * collected rewards, destroys the cells and runs camera, map, story and rate-prompt follow-ups.
 * The two lock methods set a flag that the next FillItems consumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPanel : Panel
{
    [Header("UI")]
    [SerializeField] private TextMeshProUGUI playerLevel;
    /// <summary>
    /// Levels at which hiding the panel asks the rate panel to show; each entry is compared for
    /// equality with the current level.
    /// </summary>
    [SerializeField] private int[] rateLevels;

    [Header("Cells")]
    [SerializeField] private ResultCell currencyResultPrefab;
    [SerializeField] private ResultCell categoryResultPrefab;
    
    [Header("Sprites")]
    [SerializeField] private Sprite coin;
    [SerializeField] private Sprite gem;
    [SerializeField] private Sprite xp;
    
    [Header("Scroll-views")]
    [SerializeField] private Transform currencyTarget;
    [SerializeField] private ScrollRect currencyScrollRect;
    [SerializeField] private Transform categoryTarget;
    [SerializeField] private ScrollRect categoryScrollRect;
    [SerializeField] private KittyButton closeButton;

    /// <summary>
    /// Only furniture cells go in here, not currency cells or the room cell, so the tutorial hand
    /// and button locking touch only those. The list is replaced on each FillItems.
    /// </summary>
    private List<ResultCell> currentCells;
    
    [Header("Rewards")]
    [SerializeField] private List<IReward<PlayerReward>> rewards;
    /// <summary>
    /// FillItems adds this once per furniture cell: with 0.2 the cells get delays 0, 0.2 and 0.4.
    /// </summary>
    [SerializeField, Tooltip("Delay between instantiating reward tiles.")] private float staggerDelay;

    private RoomManager room;
    private LocationItem location;

    private TutorialHand tutorialHand;

    [SerializeField] private Canvas canvas;

    /// <summary>
    /// Set by either lock method and reset by the next FillItems, so it affects only one show.
    /// </summary>
    private bool lockAllButtons;
    
    /// <summary>
    /// A null reward builds the room cell from the seating icon and the room name, so room must be
    /// set in that case. The default delay of -1 is passed on to ConfigureCell unchanged.
    /// </summary>
    private ResultCell CreateCell(ResultCell result, Transform parent, ScrollRect scrollRect, IReward<PlayerReward> reward, float delay = -1f)
    {
        var cell = Instantiate(result, parent);
        
        if(reward == null)
        {
            cell.ConfigureCell(SpriteLookup.GetResourceSprite("ShopTabImages/Icon_Seating"), room.Name, delay);
        } else
        {
            cell.ConfigureCell(reward, delay);
        }
        
        StartCoroutine(Reposition(scrollRect));

        return cell;
    }

    /// <summary>
    /// Waiting for the end of the frame lets the layout include the new cell before the view is
    /// scrolled back to its left edge.
    /// </summary>
    private IEnumerator Reposition(ScrollRect scrollRect)
    {
        yield return new WaitForEndOfFrame();
        scrollRect.horizontalNormalizedPosition = 0;
    }
    
    /// <summary>
    /// The closure captures item, so each cell opens the store on its own item; the shop
    /// notification is cleared because the player is now looking at the store.
    /// </summary>
    private ResultCell.SelectDelegate CellSelection(ShopItem item = null)
    {
        return () =>
        {
            Hide();
            
            var panel = PanelManager.Instance.GetPanel<StorePanel>();
            panel.ShowWithSelectedItem(item);

            PanelManager.Instance.GetPanel<HUDPanel>().ToggleShopNotification(false);
        };
    }
    
    public void FillItems(List<IReward<PlayerReward>> currencyRewardItems, List<IReward<PlayerReward>> categoryRewardItems)
    {
        currentCells = new List<ResultCell>();

        foreach(var cRewardItem in currencyRewardItems)
        {
            CreateCell(currencyResultPrefab, currencyTarget, currencyScrollRect, cRewardItem);
        }
        
        var s = 0f;

        foreach(var categoryRewardItem in categoryRewardItems)
        {
            var cell = CreateCell(categoryResultPrefab, categoryTarget, categoryScrollRect, categoryRewardItem, s);
            s += staggerDelay;
            
            if(cell != null)
            {
                // ShopUnlocks yields only FurnitureReward entries, so the cast finds a ShopItem
                // for the cells built from PopulateData.
                cell.SetSelectDelegate(CellSelection((categoryRewardItem as FurnitureReward).ShopItem));
                currentCells.Add(cell);
            }
        }
        
        // The room cell comes after the furniture cells and stays out of currentCells, so it is
        // never locked or pulsed.
        if(room != null)
        {
            var roomCell = CreateCell(categoryResultPrefab, categoryTarget, categoryScrollRect, null);

            if(roomCell != null)
            {
                roomCell.SetSelectDelegate(() =>
                {
                    Hide();
                    
                    MasterCamera.Instance.ReturnToPan(false);
                    MasterCamera.Instance.SetPassiveCamPosition(room.RoomCameraNode.cameraPosition.position);
                });
            }
        }
        
        // Locking waits a frame in its coroutine, after this method has built the cells it
        // disables.
        if(lockAllButtons)
        {
            StartCoroutine(LockAllButtonsIE());
            lockAllButtons = false;
        }
    }

    /// <summary>
    /// Builds one cell per realtime wait, so it is unaffected by time scale, and empties the list
    /// passed in as it goes. The view is pushed to its right end after each cell.
    /// </summary>
    private IEnumerator StaggerCategoryItems(List<IReward<PlayerReward>> categoryRewardItems)
    {
        while(categoryRewardItems.Count > 0)
        {
            var reward = categoryRewardItems[0];
            var cell = CreateCell(categoryResultPrefab, categoryTarget, categoryScrollRect, reward);
            
            if(cell != null)
            {
                cell.SetSelectDelegate(CellSelection((reward as FurnitureReward).ShopItem));
                currentCells.Add(cell);
            }
            
            categoryScrollRect.horizontalNormalizedPosition = 1;
            categoryRewardItems.RemoveAt(0);

            yield return new WaitForSecondsRealtime(staggerDelay);
        }
        
        if(room != null)
        {
            var roomCell = CreateCell(categoryResultPrefab, categoryTarget, categoryScrollRect, null);

            if(roomCell != null)
            {
                roomCell.SetSelectDelegate(() =>
                {
                    Hide();
                    
                    MasterCamera.Instance.ReturnToPan(false);
                    MasterCamera.Instance.SetPassiveCamPosition(room.RoomCameraNode.cameraPosition.position);
                });
            }
        }
    }

    /// <summary>
    /// Waits one frame so the cells exist before the hand is placed.
    /// </summary>
    private IEnumerator ForceFirstItemIE()
    {
        yield return new WaitForEndOfFrame();
        
        SetFirstCellFtuHand();
    }

    /// <summary>
    /// Leaves only the first furniture cell pulsing and clickable, and points the hand at it; with
    /// no cells nothing changes.
    /// </summary>
    public void SetFirstCellFtuHand()
    {
        if(currentCells != null && currentCells.Count > 0)
        {
            for(int i = 0; i < currentCells.Count; i++)
            {
                currentCells[i].Button.Pulsing = i == 0;
                currentCells[i].Button.Interactable = i == 0;
                
                if(i == 0)
                {
                    RunHand(currentCells[i]);
                }
            }
        }
    }

    private void RunHand(ResultCell cell)
    {
        // The hand is kept so that OnHide can clean it up.
        tutorialHand = PawManager.Instance.PlayTapHandOnUI(cell.transform as RectTransform, 0.3f, 1);
        tutorialHand.LoopDelay = 1.5f;
    }

    private IEnumerator LockAllButtonsIE()
    {
        yield return new WaitForEndOfFrame();
        
        // Checked after the wait, since the cells are built in the same frame that starts this
        // coroutine.
        if(currentCells == null || currentCells.Count == 0) yield break;
        
        for(int i = 0; i < currentCells.Count; i++)
        {
            currentCells[i].Button.Interactable = false;
        }
    }
    
    /// <summary>
    /// Empties the reward list too, so rewards already applied in OnHide are not applied again on
    /// the next show.
    /// </summary>
    private void ClearItems()
    {
        foreach (Transform child in currencyTarget)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in categoryTarget)
        {
            Destroy(child.gameObject);
        }
        
        rewards.Clear();
    }

    /// <summary>
    /// Rewards are concatenated onto the existing list. The room unlock and location item take
    /// effect here at show time, while the currency and furniture rewards take effect only when the
    /// panel hides.
    /// </summary>
    public void PopulateData()
    {
        if(rewards == null) rewards = new List<IReward<PlayerReward>>();
        
        var toAddReward = CurrencyRewards();
        rewards = rewards.Concat(toAddReward).ToList();

        var shopItems = ShopUnlocks();
        rewards = rewards.Concat(shopItems).ToList();

        room = PlayerLevel.Instance.GetUnlockedRoomManager();
        location = PlayerLevel.Instance.GetUnlockedLocation();

        if(room != null)
        {
            room.RoomUnlock.Unlock();
        }

        if(location != null)
        {
            LocationInventory.Instance.AddItem(location.Id);
            PlayerInventory.Instance.UpdateItems();
        }
        
        FillItems(toAddReward, shopItems);
        
        // The notification is switched on only when furniture was unlocked; opening the store from
        // a cell switches it off.
        if(shopItems.Count > 0)
        {
            PanelManager.Instance.GetPanel<HUDPanel>().ToggleShopNotification(true);
        }
    }

    /// <summary>
    /// Also disables the close button, which blocks the back button as well; OnHide turns it back
    /// on.
    /// </summary>
    public void LockEverythingNextShow()
    {
        closeButton.Interactable = false;
        lockAllButtons = true;
    }
    
    /// <summary>
    /// Back closes the panel only while the close button is enabled.
    /// </summary>
    public override void OnBackPressed()
    {
        if(closeButton.Interactable)
        {
            Hide();
        }
    }

    public void LockButtonsNextShow()
    {
        lockAllButtons = true;
    }

    private void RoomUnlocked(RoomManager room)
    {
        MasterCamera.Instance.ReturnToPan(false);
        MasterCamera.Instance.SetPassiveCamPosition(room.RoomCameraNode.cameraPosition.position);
    }

    private void LocationUnlocked(LocationItem location)
    {
        PanelManager.Instance.GetPanel<HUDPanel>().MapRegionUnlocked(true);
    }

    private List<IReward<PlayerReward>> CurrencyRewards()
    {
        var rewardItems = new List<IReward<PlayerReward>>();
        rewardItems.Add(new CoinReward(new PlayerReward(PlayerReward.Reward.Coins, PlayerLevel.Instance.CoinsReward, "LevelUp")));
        rewardItems.Add(new GemReward(new PlayerReward(PlayerReward.Reward.Gems, PlayerLevel.Instance.GemsReward, "LevelUp")));
        
        return rewardItems;
    }

    private List<IReward<PlayerReward>> ShopUnlocks()
    {
        var rewardItems = new List<IReward<PlayerReward>>();

        var priorityItems = new List<ShopItem>();
        
        // Priority items are inserted at the front, so they come first but in reverse order: A
        // plain, B priority, C priority gives C, B, A. Findable furniture is skipped.
        foreach(var shopItem in ItemManager.Instance.AllItemsForMinimumLevel(PlayerLevel.Instance.Level.Value))
        {
            if(shopItem is ShopFurnitureItem si && si.IsFindable) continue;
            
            if(!shopItem.PriorityUnlock)
            {
                priorityItems.Add(shopItem);
            } else
            {
                priorityItems.Insert(0, shopItem);
            }
        }
        
        foreach(var shopItem in priorityItems)
        {
            // Marked new before wrapping; the furniture reward carries an amount of 0.
            shopItem.IsNew = true;
            rewardItems.Add(new FurnitureReward(new PlayerReward(PlayerReward.Reward.Furniture, 0, "LevelUp"), shopItem, false));
        }
        return rewardItems;
    }

    protected override void OnShow()
    {
        base.OnShow();

        playerLevel.text = PlayerLevel.Instance.Level.Value.ToString();
        
        PopulateData();
    }

    protected override void OnHide()
    {
        if(tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }
        
        // Must run before ClearItems, which empties the reward list.
        ApplyLevelUpRewards();
        ClearItems();

        if(room != null)
        {
            RoomUnlocked(room);
        }

        // Cleared so a later show without an unlock does not repeat the camera move.
        room = null;
        
        if(location != null)
        {
            LocationUnlocked(location);

            PlayerInventory.Instance.ShowMapCharacterDate.Value = DateTime.Now;
        }

        location = null;
        
        closeButton.Interactable = true;
        
        if(currentCells != null && currentCells.Count > 0)
        {
            // Stops the pulse that SetFirstCellFtuHand gave the first cell.
            currentCells[0].Button.Pulsing = false;
        }
        
        if(PlayerLevel.Instance.Level == 6)
        {
            StoryMomentManager.Instance.TriggerMomentOnAnytimeGroup(StoryMomentManager.AnytimeMomentTriggers.Level6);
        }

        HouseController.Instance.ShowSpecialKolaDealPanel = true;

        // The loop does not stop at a match, so a level listed twice calls ShowIfPossible twice.
        for(int i = 0; i < rateLevels.Length; i++)
        {
            if(rateLevels[i] == PlayerLevel.Instance.Level)
            {
                RateUsPanel panel = PanelManager.Instance.GetPanel<RateUsPanel>();
                if(panel != null)
                {
                    panel.ShowIfPossible();
                }
            }
        }

        PlayerLevel.Instance.LevelUpPanelShown = true;

        base.OnHide();
    }

    private void ApplyLevelUpRewards()
    {
        // Screen center in pixels: 1920 by 1080 gives (960, 540, 0).
        var screenCenter = new Vector3(Screen.width, Screen.height, 0) * 0.5f;

        foreach(var reward in rewards)
        {
            reward.ApplyWithParticles(screenCenter);
        }
    }
}
