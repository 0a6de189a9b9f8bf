/*
 * Shows a per-player ready marker. It starts hidden, and ShowReady reveals it and sets
 * playerIsReady only after other code has set playerHasJoined.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReadyText : MonoBehaviour
{
    TextMeshProUGUI readyText;
    Image readyImage;

    public bool playerIsReady;
    public bool playerHasJoined;

    void Start()
    {
        playerIsReady = false;
        readyText = GetComponentInChildren<TextMeshProUGUI>();
        readyText.gameObject.SetActive(false);

        // The search starts at the text's own object and goes upward, so the Image may sit on the
        // text itself or on an ancestor.
        readyImage = readyText.GetComponentInParent<Image>();
        readyImage.color = Color.clear;
    }

    public void ShowReady()
    {
        if (playerHasJoined)
        {
            readyImage.color = Color.white;
            readyText.gameObject.SetActive(true);
            playerIsReady = true;
        }
    }
}
