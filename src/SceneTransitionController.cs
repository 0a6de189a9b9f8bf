using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes behind a transition. The first copy survives scene loads; any later copy removes
/// itself.
/// </summary>
public class SceneTransitionController : MonoBehaviour
{
    public static SceneTransitionController instance;

    /// <summary>
    /// Real seconds between the transition starting and the load, so it also runs while paused.
    /// </summary>
    [SerializeField]
    private float transitionTime = 1f;

    // While a transition runs, further loads are ignored, so a double press loads one scene.
    private bool isTransitioning;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(string sceneName)
    {
        if (!isTransitioning)
        {
            StartCoroutine(Transition(sceneName));
        }
    }

    IEnumerator Transition(string sceneName)
    {
        isTransitioning = true;
        Animator transition = GetComponentInChildren<Animator>();
        if (transition != null)
        {
            transition.SetTrigger("Start");
        }
        yield return new WaitForSecondsRealtime(transitionTime);
        SceneManager.LoadScene(sceneName);
        isTransitioning = false;
    }
}
