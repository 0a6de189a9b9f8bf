/*
 * Keeps a persistent object that, if Steam is initialized when it is enabled, listens for the
 * Steam overlay opening. It then toggles the pause screen on the object named pause, and logs
 * instead if no such object is found.
 */
using UnityEngine;
using Steamworks;
using System;

public class SteamScript : MonoBehaviour
{
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    private PauseMenuManager pauseScript;

    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            // The callback is stored in a field so it stays registered.
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (pCallback.m_bActive != 0)
        {
            try
            {
                GameObject.Find("pause").GetComponent<PauseMenuManager>().TogglePauseScreen();
            }
            catch (NullReferenceException)
            {
                Debug.Log("Steam Overlay has been activated and I can't pause it");
            }
        }
        else
        {

        }
    }
}
