/*
 * Fills one level-select toggle with a preview sprite and a label shown in both its inactive and
 * active text, then joins it to its parent's ToggleGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelSelectToggle : MonoBehaviour
{
    [SerializeField]
    private Image levelImage;
    [SerializeField]
    private TextMeshProUGUI inactiveText;
    [SerializeField]
    private TextMeshProUGUI activeText;

    public void SetAttributes(Sprite image, string label)
    {
        levelImage.sprite = image;
        inactiveText.text = label;
        activeText.text = label;

        // The ToggleGroup must sit on the direct parent; selecting this toggle then turns the
        // group's other toggles off.
        GetComponent<Toggle>().group = transform.parent.GetComponent<ToggleGroup>();
    }
}
