/*
 * UI panel for the toy scene whose Exit loads the "Home" scene, replacing the current scene.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class ToyUIPanel : Panel
{
    #region ### VARIABLES ###

    #endregion ### VARIABLES ###

    #region ### CONSTRUCTORS & DESTRUCTORS ###
    public ToyUIPanel()
    {
    }

    public void Exit()
    {
        SceneManager.LoadScene("Home");
    }

    #endregion CONSTRUCTORS & DESTRUCTORS ###

    #region ### METHODS ###

    #endregion
}
