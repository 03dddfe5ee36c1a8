/*
 * Panel whose CloseApp action quits the running application.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CloseAppPanel : Panel
{
    public CloseAppPanel() { }

    public void CloseApp()
    {
        Application.Quit();
    }
}
