/*
 * Return home loads the scene at build index 1, which replaces the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendsHousePanel : Panel
{

	public void ReturnHomePressed()
	{
		SceneManager.LoadScene(1);
	}
	
}
