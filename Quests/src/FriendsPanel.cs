/*
 * Full friends list with a friends tab and an invite tab. Showing rebuilds one cell per Facebook
 * friend, selects the first tab and writes the friend total, which is 0 when the list is null.
 * Hiding destroys the cells. The first entry in tabs shows the friends view, and any other tab
 * shows the invite view.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendsPanel : Panel
{
    [SerializeField] private TextMeshProUGUI totalFriends;
    [SerializeField] private FacebookFriendCell friendCellPrefab;
    [SerializeField] private Transform scrollContent;
    
    private List<FacebookFriendCell> cells;
    [SerializeField] private List<FriendsTabButton> tabs;

    [SerializeField] private GameObject friendsParent;
    [SerializeField] private GameObject inviteParent;
    private FriendsTabButton selectedTab;

    [SerializeField] private Transform searchView;

    protected override void OnShow()
	{
		base.OnShow();

        FillItems();
        FillTabs();
        totalFriends.text = string.Format("{0}: {1}", Translation.Get("Panels/FriendsPanel/TotalFriends/Text"), 
            FacebookManager.Instance.FriendsList != null ? FacebookManager.Instance.FriendsList.Count.ToString() : "0");
	}

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
    }

    public void Configure()
    {
        Show();
    }

    void ClearItems()
    {
        foreach (Transform child in scrollContent)
        {
            Destroy(child.gameObject);
        }
        cells.Clear();
    }

    void FillItems()
    {
        if (cells == null)
        {
            cells = new List<FacebookFriendCell>();
        }

        // Clearing before filling keeps a show from stacking new cells on top of old ones.
        ClearItems();
        FacebookFriendCell friendCell;

        foreach (Friend friend in FacebookManager.Instance.FriendsList)
        {
            friendCell = Instantiate(friendCellPrefab, scrollContent);
            if (friendCell != null)
            {
                friendCell.SetFriend(friend);
            }
        }
    }

    void FillTabs()
    {
        // tabs must hold at least one button; the first one is treated as the friends tab.
        TabSelected(tabs[0]);
    }

    public void TabSelected(FriendsTabButton tabButton)
    {
        // All tabs are deselected first, so only the chosen one stays selected.
        foreach (FriendsTabButton tab in tabs)
        {
            tab.Deselect();
        }

        selectedTab = tabButton;
        tabButton.Select();

        if (selectedTab == tabs[0])
        {
            //friends tab
            inviteParent.SetActive(false);
            friendsParent.SetActive(true);
        }
        else
        {
            //invite tab
            inviteParent.SetActive(true);
            friendsParent.SetActive(false);
        }
    }

    public void InvitePressed()
    {
        // FacebookManager runs the invite flow itself.
        FacebookManager.Instance.ShowFriendInvite();
    }
}
