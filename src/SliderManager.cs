/*
 * Colors a slider's fill and background images: both white for fishing, a cyan fill on a white
 * background for eating, and both fully transparent otherwise. The slider starts transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderManager : MonoBehaviour
{
    /// <summary>
    /// Zero alpha hides the images while leaving their objects active.
    /// </summary>
    Color invisible = new Color32(0, 0, 0, 0);

    Color normalColor;
    Color eatingColor;

    [SerializeField]
    Image background;
    [SerializeField]
    Image fill;

    void Start()
    {
        normalColor = Color.white;
        eatingColor = Color.cyan;
        TurnInvisible();
    }

    public void TurnNormalFishingColor()
    {
        fill.color = normalColor;
        background.color = normalColor;
    }

    public void TurnNormalEatingColor()
    {
        fill.color = eatingColor;
        background.color = normalColor;
    }

    public void TurnInvisible()
    {
        fill.color = invisible;
        background.color = invisible;
    }
}
