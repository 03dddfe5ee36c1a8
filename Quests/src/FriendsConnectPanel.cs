/*
 * Switches the friends widget between three exclusive views: login, loading and the friends list.
 * Only the friends view makes the expand button usable. ShowFriends rebuilds the list from
 * FacebookManager's friends, one cell per friend. Expanding replaces this widget with the full
 * FriendsPanel, while Facebook connect opens its panel on top without hiding this one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendsConnectPanel : Panel
{
	[SerializeField] private Transform loginParent;
	[SerializeField] private Transform loadingParent;
	[SerializeField] private Transform friendsParent;
	[SerializeField] private KittyButton expandButton;
    [SerializeField] private Transform friendsContentParent;
    [SerializeField] private GameObject friendItemPrefab;

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    public void OnExpand()
    {
	    PanelManager.Instance.ShowPanel(typeof(FriendsPanel));
	    Hide();
    }

    public void OnFacebookConnect()
    {        
        PanelManager.Instance.ShowPanel(typeof(FacebookConnectPanel));
    }
    

	public void ShowLogin()
	{
        loginParent.gameObject.SetActive(true);
        loadingParent.gameObject.SetActive(false);
        friendsParent.gameObject.SetActive(false);
		expandButton.Interactable = false;
	}

	public void ShowLoading()
	{
        loginParent.gameObject.SetActive(false);
        loadingParent.gameObject.SetActive(true);
        friendsParent.gameObject.SetActive(false);
		expandButton.Interactable = false;
	}

	public void ShowFriends()
	{
        loginParent.gameObject.SetActive(false);
        loadingParent.gameObject.SetActive(false);
        friendsParent.gameObject.SetActive(true);
        expandButton.Interactable = true;
		// Old friend cells are destroyed first, so repeated calls do not duplicate entries.
		foreach(Transform child in friendsContentParent)
		{
			Destroy(child.gameObject);
		}

	    // Each instantiated friend item must carry a FacebookFriendCell component.
	    foreach (Friend friend in FacebookManager.Instance.FriendsList)
	    {
		    GameObject friendItem = Instantiate(friendItemPrefab, friendsContentParent);
		    friendItem.GetComponent<FacebookFriendCell>().SetFriend(friend);
	    }
    }
}
