/*
 * Controls a gamepad prompt image and its child direction arrows above a player, and swaps them
 * with the player-number display. Turning a prompt on hides the number, and turning it off shows
 * the number again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageActive : MonoBehaviour {
    [HideInInspector]
    public Image playerNumberImage;
    SpriteRenderer[] dirArrows;
    Color shownColor;
    Color invisible;
    [HideInInspector]
    public bool ImageIsOn;
    public Sprite[] buttons;
    public Image gamePadImage;
    PlayerNumberTimer playerNumberScript;
    public bool CanInteractWithShrine;
    private void Awake()
    {
        gamePadImage = gameObject.GetComponent<Image>();
        // The colour set in the editor is kept as the shown colour before the image and all child
        // sprites are made fully transparent. playerNumberImage must already be set at this point.
        shownColor = gamePadImage.color;
        invisible = new Color(0, 0, 0, 0);
        gamePadImage.color = invisible;
        playerNumberScript = playerNumberImage.gameObject.GetComponent<PlayerNumberTimer>();
        ImageIsOn = false;

        dirArrows = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < dirArrows.Length; i++)
        {
            dirArrows[i].color = invisible;
        }
    }
    public void TurnInteractImageOn()
    {
        gamePadImage.color = shownColor;

        // buttons needs at least four sprites: index 0 for interact and index 3 for jump.
        gamePadImage.sprite = buttons[0];
        playerNumberScript.TurnOff();

        ImageIsOn = true;
    }
    public void TurnJumpImageOn()
    {
        for (int i = 0; i < dirArrows.Length; i++)
        {
            dirArrows[i].color = shownColor;
        }
        gamePadImage.color = shownColor;
        gamePadImage.sprite = buttons[3];
        playerNumberScript.TurnOff();

        ImageIsOn = true;
    }
    public void TurnInteractImageOff()
    {
        for (int i = 0; i < dirArrows.Length; i++)
        {
            dirArrows[i].color = invisible;
        }
        gamePadImage.color = invisible;
        playerNumberScript.TurnOn();

        ImageIsOn = false;
        CanInteractWithShrine = false;
    }

}
