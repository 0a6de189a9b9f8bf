/*
 * Drives an options menu for screen resolution, fullscreen, music volume and sound-effect volume.
 * ApplyOptionsOnStart loads saved options and pushes both volumes to the mixer and AudioManager.
 * Start then turns the two multipliers into whole steps from 0 to 10 for the on-screen counters,
 * so ApplyOptionsOnStart has to run first. Volume buttons take effect at once, while resolution
 * and fullscreen choices stay in fields until Apply saves every option through GlobalVars and
 * resizes the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using TMPro;

public class OptionsManager : MonoBehaviour
{

    /// <summary>
    /// Paired by index with resolutionHeights. Both lists must be the same length, since every
    /// index used on one is also used on the other.
    /// </summary>
    [SerializeField]
    private List<int> resolutionWidths;

    [SerializeField]
    private List<int> resolutionHeights;

    [SerializeField]
    private TextMeshProUGUI resDisplayText;

    [SerializeField]
    private TextMeshProUGUI musicDisplayText;

    [SerializeField]
    private TextMeshProUGUI sfxDisplayText;

    [SerializeField]
    private Toggle toggle;

    [SerializeField]
    AudioMixer audioMixer;


    private AudioManager audioManager;
    /// <summary>
    /// Index into the two resolution lists for the choice on display. SetResolution copies
    /// chosenWidth and chosenHeight from it.
    /// </summary>
    private int resolutionIndex;
    private int chosenWidth;
    private int chosenHeight;
    private bool isFullScreen;
    /// <summary>
    /// Volume steps from 0 to 10 shown on screen. A step becomes a multiplier when multiplied by
    /// 0.1, so 7 gives 0.7.
    /// </summary>
    private int sfx;
    private int music;
    private float sfxMultiplier;
    private float musicMultiplier;


    public void ApplyOptionsOnStart()
    {
        GlobalVars.LoadOptions();
        // The SFX level is read back from AudioManager, not from the save, while music comes from
        // the saved options.
        sfxMultiplier = AudioManager.instance.GetMultiplier();
        musicMultiplier = GlobalVars.save.MusicMultiplier;
        AudioManager.instance.SetMultiplier(sfxMultiplier);
        SetMusicVolume(musicMultiplier);
        if (Screen.fullScreen)
        {
            isFullScreen = true;
        }
        else
        {
            isFullScreen = false;
        }
        // Selects the screen's resolution (the saved one, once loaded) where the list has it, else
        // index 1, which requires at least two configured resolutions. This only selects and
        // displays a resolution; the screen itself changes only in Apply.
        resolutionIndex = 1;
        for (int i = 0; i < resolutionWidths.Count; i++)
        {
            if (resolutionWidths[i] == Screen.width && resolutionHeights[i] == Screen.height) resolutionIndex = i;
        }
        SetResolution();
    }


    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        toggle.isOn = isFullScreen;
        // The cast truncates, so a multiplier of 0.55 shows as step 5.
        music = (int)(musicMultiplier * 10);
        sfx = (int)(sfxMultiplier * 10);
        DisplayChosenMusic();
        DisplayChosenSFX();
    }

    public void Toggle()
    {
        isFullScreen = toggle.isOn;
        audioManager.PlaySound("ButtonClick");
    }

    public void AddResolution()
    {
        // Wraps past the last resolution back to index 0; SubtractResolution wraps the other way.
        if(resolutionIndex < resolutionWidths.Count - 1)
        {
            resolutionIndex++;
        }
        else
        {
            resolutionIndex = 0;
        }

        SetResolution();
        audioManager.PlaySound("ButtonClick");
    }

    public void SubtractResolution()
    {
        if (resolutionIndex != 0)
        {
            resolutionIndex--;
        }
        else
        {
            resolutionIndex = resolutionWidths.Count - 1;
        }

        SetResolution();
        audioManager.PlaySound("ButtonClick");
    }

    public void AddMusic()
    {
        audioManager.PlaySound("ButtonClick");
        // Clamped at 10. The new level reaches the mixer at once, before Apply saves it.
        if (music < 10)
        {
            music++;
        }
        DisplayChosenMusic();
        SetMusicVolume( music * .1f);
    }

    public void SubtractMusic()
    {
        audioManager.PlaySound("ButtonClick");
        if (music > 0)
        {
            music--;
        }
        DisplayChosenMusic();
        SetMusicVolume( music * .1f);
    }

    public void AddSFX()
    {
        audioManager.PlaySound("ButtonClick");
        if (sfx < 10)
        {
            sfx++;
        }
        DisplayChosenSFX();
        SetSFX();
    }

    public void SubtractSFX()
    {
        audioManager.PlaySound("ButtonClick");
        if (sfx > 0)
        {
            sfx--;
        }
        SetSFX();
        DisplayChosenSFX();
    }

    void SetResolution()
    {
        chosenWidth = resolutionWidths[resolutionIndex];
        chosenHeight = resolutionHeights[resolutionIndex];
        DisplayChosenRes();
    }

    public void Apply()
    {
        audioManager.PlaySound("ButtonClick");
        // Recomputes both multipliers from the steps, so the saved values match what the counters
        // show.
        sfxMultiplier = sfx * .1f;
        musicMultiplier = music * .1f;
        GlobalVars.SaveOptions(isFullScreen, chosenWidth, chosenHeight, musicMultiplier, sfxMultiplier);
        // Only here do the chosen resolution and fullscreen state reach the screen.
        Screen.SetResolution(chosenWidth, chosenHeight, isFullScreen);
    }

    void SetMusicVolume(float multiplier)
    {
        musicMultiplier = multiplier;
        // Maps the multiplier linearly onto decibels, so 0.1 gives -45.5 dB and 1.0 gives -5 dB.
        // Zero jumps to -80 dB instead of the -50 the formula would give.
        if(musicMultiplier > 0)
        {
            audioMixer.SetFloat("MusicVolume", -50f + 45f * musicMultiplier);
        }

        else
        {
            audioMixer.SetFloat("MusicVolume", -80);
        }
        
    }

    void SetSFX()
    {
        sfxMultiplier = sfx * .1f;
        AudioManager.instance.SetMultiplier(sfxMultiplier);
    }

    void DisplayChosenRes()
    {
        resDisplayText.text = chosenWidth + " x " + chosenHeight;
    }

    void DisplayChosenMusic()
    {
        musicDisplayText.text = "" + music;
    }

    void DisplayChosenSFX()
    {
        sfxDisplayText.text = "" + sfx;
    }
}
