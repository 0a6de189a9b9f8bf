/*
 * Shows a blinking button prompt that matches the first player's controller. Every
 * timeBeforeImageChanges seconds the Image swaps between a pressed and an unpressed sprite from
 * that controller's set. The controller type is read once in Start from
 * GlobalVars.playerControllers[0], so a later change of controller is not picked up. For keyboard
 * players the optional child TextMeshProUGUI label shows the key name and changes colour in step
 * with the sprite.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ControlIndicator : MonoBehaviour
{
    [SerializeField]
    private Sprite xboxButtonUnPressed;
    [SerializeField]
    private Sprite xboxButtonPressed;
    [SerializeField]
    private Sprite psButtonUnPressed;
    [SerializeField]
    private Sprite psButtonPressed;
    [SerializeField]
    private Sprite keyboardOneButtonUnPressed;
    [SerializeField]
    private Sprite keyboardOneButtonPressed;
    [SerializeField]
    private Sprite keyboardTwoButtonUnPressed;
    [SerializeField]
    private Sprite keyboardTwoButtonPressed;
    [SerializeField, Tooltip("Set this true if we don't have a graphic for the key we need.")]
    private bool doesKeyNeedTextbox;
    [SerializeField, Tooltip("The text to display on the key (Keyboard P1).")]
    private string keyNameOne;
    [SerializeField, Tooltip("The text to display on the key (Keyboard P2).")]
    private string keyNameTwo;
    [SerializeField]
    private Color unPressedTextColor;
    [SerializeField]
    private Color pressedTextColor;

    /// <summary>
    /// Cached once in Start, this picks the sprite set in UpdateButtonIcon's switch; a type with no
    /// case leaves the sprite as it is.
    /// </summary>
    private ConnectControllers.ControllerList playerOneControllerType;
    private TextMeshProUGUI buttonText;
    private Image image;
    private bool pressed = false;
    private float timeLastUpdated;
    [SerializeField]
    private float timeBeforeImageChanges = 0.5f;
    
    // Start is called before the first frame update
    void Start()
    {
        playerOneControllerType = GlobalVars.playerControllers[0].myController;
        image = GetComponent<Image>();
        buttonText = GetComponentInChildren<TextMeshProUGUI>();
        // Any controller type ordered after keyboard2 in the enum hides the label, and so does a
        // key that has its own graphic; keyboard1 and keyboard2 keep the label only when
        // doesKeyNeedTextbox is set.
        if (playerOneControllerType > ConnectControllers.ControllerList.keyboard2 || !doesKeyNeedTextbox)
        {
            buttonText.enabled = false;
        }
        // pressed starts false, so this first call flips it and shows the pressed look straight
        // away.
        UpdateButtonIcon();
    }

    // Update is called once per frame
    void Update()
    {
        // Example with 0.5: the look swaps in Start, then on the first frame at or after 0.5 s,
        // and so on, each interval measured from the frame time of the previous swap.
        if (Time.time - timeLastUpdated >= timeBeforeImageChanges)
        {
            UpdateButtonIcon();
        }
    }

    private void UpdateButtonIcon()
    {
        // Toggling before the switch makes each call alternate the look; for a type with no case
        // only the flag and the timestamp change.
        pressed = !pressed;
        switch (playerOneControllerType)
        {
            case ConnectControllers.ControllerList.keyboard1:
                if (doesKeyNeedTextbox)
                {
                    buttonText.text = keyNameOne;
                    if (pressed)
                    {
                        buttonText.color = pressedTextColor;
                    }
                    else
                    {
                        buttonText.color = unPressedTextColor;
                    }
                }
                if (pressed)
                {
                    image.sprite = keyboardOneButtonPressed;
                }
                else
                {
                    image.sprite = keyboardOneButtonUnPressed;
                }
                break;
            case ConnectControllers.ControllerList.keyboard2:
                if (doesKeyNeedTextbox)
                {
                    buttonText.text = keyNameTwo;
                    if (pressed)
                    {
                        buttonText.color = pressedTextColor;
                    }
                    else
                    {
                        buttonText.color = unPressedTextColor;
                    }
                }
                if (pressed)
                {
                    image.sprite = keyboardTwoButtonPressed;
                }
                else
                {
                    image.sprite = keyboardTwoButtonUnPressed;
                }
                break;
            case ConnectControllers.ControllerList.xbox:
                if (pressed)
                {
                    image.sprite = xboxButtonPressed;
                }
                else
                {
                    image.sprite = xboxButtonUnPressed;
                }
                break;
            case ConnectControllers.ControllerList.ps4:
                if (pressed)
                {
                    image.sprite = psButtonPressed;
                }
                else
                {
                    image.sprite = psButtonUnPressed;
                }
                break;
        }
        // Stamped after every swap, so Update measures the next interval from here.
        timeLastUpdated = Time.time;
    }

}
