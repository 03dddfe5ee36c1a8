/*
 * Keeps one persistent transition overlay. RunTransition plays the Show animation; after the next
 * scene loads it waits one real second, plays Hide, and deactivates the animator a second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransitionCanvas : MonoBehaviour
{
    [SerializeField]
    private Animator animator = null;
    public static SceneTransitionCanvas Instance;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Surviving scene loads lets the overlay hide itself in the new scene.
        DontDestroyOnLoad(gameObject);
    }

    public void RunTransition()
    {
        Show();
    }

    void Show()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        animator.gameObject.SetActive(true);
        animator.SetTrigger("Show");
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        StartCoroutine(HideIE());
    }

    IEnumerator HideIE()
    {
        // Realtime waits run even when the time scale is zero.
        yield return new WaitForSecondsRealtime(1.0f);
        animator.SetTrigger("Hide");
        yield return new WaitForSecondsRealtime(1.0f);
        animator.gameObject.SetActive(false);
    }
}
