/*
 * Starts Facebook login through FacebookManager and then closes itself right away.
 */
using UnityEngine;

public class FacebookConnectPanel : Panel
{
    public void LoginPressed()
    {
        FacebookManager.Instance.LogInToFacebook();
        Hide();
    }
}
