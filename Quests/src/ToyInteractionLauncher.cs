/*
 * Carries a toy request across scene loads. PrepareToyInteraction stores the type, room and kitty,
 * then loads ToyHome, where the sceneLoaded handler starts the interaction. On a later Home load,
 * the handler puts the camera back on that kitty. The object survives scene changes, and any
 * second copy destroys itself.
 */
using TorvaRa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ToyInteractionLauncher : MonoBehaviour
{
    public static ToyInteractionLauncher Instance;
    private ToyInteractionManager.ToyInteractionTypes nextInteractionType;
    private string nextRoomId;
    private CustomKittyAttributes nextKitty;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(transform.gameObject);
        // Subscribed only by the surviving instance. Scene objects have run Awake by the time this
        // fires, so ToyInteractionManager.Instance is set.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        //if the next scene loaded is toy home, start a toy interaction
        if (scene.name == Utils.Scenes.ToyHome)
        {
            ToyInteractionManager.Instance.StartToyInteraction(nextInteractionType, nextRoomId, nextKitty);
        }
        if (scene.name == Utils.Scenes.Home && nextKitty != null)
        {
            // nextKitty is kept after use, so every later Home load does this too. The coroutine
            // runs on the camera and waits for the end of the frame before finding the cat.
            MasterCamera.Instance.StartCoroutine(ReturnToKittyCam());
        }
    }

    private IEnumerator ReturnToKittyCam()
    {
        yield return new WaitForEndOfFrame();

        GameObject kitty = HouseController.Instance.FindCatInRooms(nextKitty.catId);
        MasterCamera.Instance.EnterKittyCam(kitty.GetComponentInChildren<KittyController>());
    }

    public void PrepareToyInteraction(ToyInteractionManager.ToyInteractionTypes type, string roomId, CustomKittyAttributes kittyAttributes)
    {
        //prepare the arguments to trigger my initialization
        nextInteractionType = type;
        nextRoomId = roomId;
        nextKitty = kittyAttributes;

        SceneManager.LoadScene(Utils.Scenes.ToyHome);
    }
}
