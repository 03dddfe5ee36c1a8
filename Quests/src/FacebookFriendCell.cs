/*
 * Shows one friend's name and profile picture in a list cell, and sends the friend's facebookId to
 * the house loader when the cell's button is pressed. When the picture is not loaded yet, Update
 * checks the Friend object again every 0.2 seconds until a sprite appears.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FacebookFriendCell : MonoBehaviour
{
    [SerializeField]
    private Image friendImage;
    [SerializeField]
    private TextMeshProUGUI friendName;

    private Friend friend;

    private bool waitingOnImage = false;
    private float waitTime = 0;

    public void SetFriend(Friend friend)
    {

        this.friend = friend;
        friendName.text = friend.name;
        if (friend.profilePicture != null)
        {
            friendImage.sprite = friend.profilePicture;
            waitingOnImage = false;
        }
        else
        {
            waitingOnImage = true;
        }
    }

    private void Update()
    {
        waitTime += Time.deltaTime;
        // The timer runs even when the cell is not waiting, so the first check after SetFriend can
        // happen at once instead of 0.2 seconds later.
        if (friend != null && waitingOnImage && waitTime >= 0.2f)
        {
            if (friend.profilePicture != null)
            {
                friendImage.sprite = friend.profilePicture;
                waitingOnImage = false;
            }
            waitTime = 0;
        }
    }

    // Called by the Prefab Button
    public void VisitButtonPressed()
    {
        FriendHouseLoader.Instance.LoadFriendData(friend.facebookId);
    }
}
