/*
 * Tests the menu flow through simulated keys, UI submits and engine time: the intro timeline, the
 * main-menu panels, options saved to a file and read back, pause and quit, and several small UI
 * components. The helpers build a common start. Menu loads the main menu and skips the intro with
 * a Space press and release, Submit moves the EventSystem selection before pressing Submit, and
 * Options opens the options panel from there. Lookups go by object name, and Unity's
 * FindObjectsOfType skips inactive objects, so a null from Find is how many tests check that a
 * panel has closed.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The intro, the main menu, options, pause and the UI helpers.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Returns null instead of throwing when nothing matches, so tests can assert that an object is
    /// absent.
    /// </summary>
    static GameObject Find(string name) =>
        ((GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject))).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// Throws NullReferenceException when the object is not found, because Find returns null.
    /// </summary>
    static T Get<T>(string name) => Find(name).GetComponent<T>();

    /// <summary>
    /// The null-conditional makes a cleared selection read as null rather than throwing.
    /// </summary>
    static string Selected => EventSystem.current.currentSelectedGameObject?.name;

    static string Shown(string text) => Get<TextMeshProUGUI>(text).text;

    /// <summary>
    /// The AudioManager source playing ButtonClick; the sfx tests read its volume as the effect of
    /// the sfx level.
    /// </summary>
    static new AudioSource Click => AudioManager.instance.GetComponents<AudioSource>().First(s => s.clip.name == "ButtonClick");

    /// <summary>
    /// Yields NaN when the mixer has no MusicVolume value, and NaN fails any numeric equality
    /// check.
    /// </summary>
    static float MusicDb => Art.Mixer.GetFloat("MusicVolume", out float db) ? db : float.NaN;

    static void Key(KeyCode key, bool held)
    {
        // Holding or releasing the key for exactly one step makes each call one frame of input.
        Input.SetKey(key, held);
        Engine.Step();
    }

    // The menu as a player meets it: loaded, the intro skipped with a key.
    static void Menu()
    {
        Load(Scenes.MainMenu);
        // A full press and release is what skips the intro before any test step.
        Key(KeyCode.Space, true);
        Key(KeyCode.Space, false);
    }

    // Moves the selection to a button, as navigating does, and submits it.
    static void Submit(string button, int times = 1)
    {
        // Selecting first makes Submit act on this button rather than on whatever the menu had
        // selected.
        EventSystem.current.SetSelectedGameObject(Find(button));
        for (int i = 0; i < times; i++)
        {
            Press("Submit");
        }
    }

    static void Options()
    {
        Menu();
        Submit("OptionsButton");
    }

    [Fact]
    public void IntroRunsItsTimelineIntoTheMenu()
    {
        Load(Scenes.MainMenu);
        Engine.Step();
        Animator fade = Get<Animator>("FadePanel");
        GameObject splash = Find("SplashScreen");
        Assert.False(Cursor.visible);

        // The cursor is hidden during the intro. At 3.2 seconds the fade has been triggered once
        // while the splash is still shown; by 4.2 the splash is hidden and the trigger consumed;
        // the main menu appears by 5.2; and the fade panel is inactive by 6.2.
        Engine.Run(3.2f);
        Assert.Equal(1, fade.TriggerCount("StartFadeSequence"));
        Assert.True(splash.activeSelf);
        Engine.Run(1);
        Assert.False(splash.activeSelf);
        Assert.False(fade.IsTriggerSet("StartFadeSequence"));
        Assert.Null(Find("MainMenu"));
        Engine.Run(1);
        Assert.NotNull(Find("MainMenu"));
        Assert.NotNull(Find("SpinningFish"));
        Engine.Run(1);
        Assert.False(fade.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AKeyOrALaterVisitSkipsTheIntro(bool laterVisit)
    {
        GlobalVars.hasRunSplashScreen = laterVisit;
        Load(Scenes.MainMenu);
        if (!laterVisit)
        {
            Engine.Run(1);
            // Held during the step below, one second into the intro.
            Input.SetKey(KeyCode.Space, true);
        }
        Engine.Step();
        // Both ways skip the whole intro at once: the menu and fish exist, IntroSequence is gone,
        // StartButton is selected, the cursor shows and hasRunSplashScreen is set.
        Assert.NotNull(Find("MainMenu"));
        Assert.NotNull(Find("SpinningFish"));
        Assert.Null(Find("IntroSequence"));
        Assert.Equal("StartButton", Selected);
        Assert.True(Cursor.visible);
        Assert.True(GlobalVars.hasRunSplashScreen);
        // Running 4 seconds, past the 3.2-second mark where the intro fires the fade, proves the
        // skipped intro never triggers it.
        Engine.Run(4);
        Assert.Equal(0, Get<Animator>("FadePanel").TriggerCount("StartFadeSequence"));
    }

    [Theory]
    [InlineData("MultiPlayerButton", Scenes.Join)]
    [InlineData("SinglePlayerButton", Scenes.Lobby)]
    public void StartLeadsThroughTheControlsToEachPlayScene(string play, string scene)
    {
        Menu();
        // Start opens the controls panel with ControlsStartButton selected, and its own Start
        // leads to the play choice with MultiPlayerButton selected.
        Press("Submit");
        Assert.Equal("ControlsStartButton", Selected);
        Assert.Null(Find("MenuPanel"));
        Press("Submit");
        Assert.Equal("MultiPlayerButton", Selected);
        Assert.Null(Find("ControlsPanel"));
        Submit(play);
        // The chosen button plays the click and fires the CrossFade Start trigger once; 0.6
        // seconds later the target scene is active.
        Assert.True(Click.isPlaying);
        Assert.Equal(1, Get<Animator>("CrossFade").TriggerCount("Start"));
        Engine.Run(0.6f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData("OptionsButton", "OptionsPanel", "OptionsBackButton", "OptionsBackButton", "OptionsButton")]
    [InlineData("CreditsButton", "CreditsPanel", "BackButton", "BackButton", "StartButton")]
    [InlineData("StartButton", "ControlsPanel", "ControlsStartButton", "ControlsBackButton", "StartButton")]
    public void EachPanelOpensOnItsButtonAndGoesBack(string open, string panel, string first, string back, string backTo)
    {
        Menu();
        Submit(open);
        Assert.NotNull(Find(panel));
        Assert.Null(Find("MenuPanel"));
        Assert.Equal(first, Selected);
        // With the selection cleared, one step is enough for the open panel to select its first
        // button again.
        EventSystem.current.SetSelectedGameObject(null);
        Engine.Step();
        Assert.Equal(first, Selected);
        Submit(back);
        Assert.Null(Find(panel));
        Assert.NotNull(Find("MenuPanel"));
        // Going back from options selects OptionsButton, while going back from credits or controls
        // selects StartButton.
        Assert.Equal(backTo, Selected);
    }

    [Fact]
    public void TheLinkOpensAndQuitQuits()
    {
        Menu();
        Submit("CreditsButton");
        Submit("LinkButton");
        // The link opens CreditsLink once, and Quit, reached after going back to the menu, sets
        // QuitRequested.
        Assert.Equal(new[] { Scenes.CreditsLink }, Application.OpenedUrls);
        Submit("BackButton");
        Submit("QuitButton");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void OptionsAreAppliedSavedAndReadBackInAFreshRun()
    {
        Options();
        Assert.Equal("1920 x 1080", Shown("ResolutionText"));
        // From the defaults: one resolution step up, three music steps and two sfx steps down from
        // 10, and fullscreen off. After Apply the screen is 2560 x 1440 windowed, the multiplier
        // is 0.8 for sfx level 8, and music is -18.5 dB for level 7.
        Submit("ResolutionUp");
        Submit("MusicDown", 3);
        Submit("SfxDown", 2);
        Submit("FullScreenToggle");
        Submit("ApplyButton");
        Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0.8f, AudioManager.instance.GetMultiplier(), 3);
        Assert.Equal(-18.5f, MusicDb, 3);

        // A fresh run: new world, new statics, the file kept.
        Engine.Reset();
        // Statics are rebuilt and the mixer set to 0 so that the values checked next can only come
        // from the saved file.
        GlobalVars.save = new Save();
        Scenes.RegisterAll();
        Art.Mixer.SetFloat("MusicVolume", 0);
        Options();
        Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(0.8f, AudioManager.instance.GetMultiplier(), 3);
        Assert.Equal(-18.5f, MusicDb, 3);
        // The panel shows the saved levels again as 7 and 8.
        Assert.Equal(("7", "8"), (Shown("MusicText"), Shown("SfxText")));
        Assert.False(Get<Toggle>("FullScreenToggle").isOn);
    }

    [Theory]
    [InlineData(-1)]
    [InlineData(0)]
    [InlineData(6)]
    public void AMissingOrCutShortOptionsFileLeavesTheDefaults(int bytesKept)
    {
        // Saves non-default values first, so reading them back would show whether a damaged file
        // is still used.
        GlobalVars.SaveOptions(false, 2560, 1440, 0.3f, 0.4f);
        string file = Path.Combine(Application.persistentDataPath, "options.save");
        // -1 deletes the file, 0 empties it, and 6 keeps only its first six bytes; every case must
        // fall back to 1920 x 1080 fullscreen, multiplier 1, music -5 dB and both levels at 10.
        if (bytesKept < 0)
        {
            File.Delete(file);
        }
        else
        {
            File.WriteAllBytes(file, File.ReadAllBytes(file).Take(bytesKept).ToArray());
        }
        // A new Save makes the options be read again from the altered file.
        GlobalVars.save = new Save();
        Options();
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(1, AudioManager.instance.GetMultiplier());
        Assert.Equal(-5, MusicDb, 3);
        Assert.Equal(("10", "10"), (Shown("MusicText"), Shown("SfxText")));
    }

    [Theory]
    [InlineData("ResolutionUp", "2560 x 1440", "1280 x 720")]
    [InlineData("ResolutionDown", "1280 x 720", "2560 x 1440")]
    public void ResolutionStepsWrapBothWays(string button, string once, string twice)
    {
        Options();
        // From 1920 x 1080 the list wraps: Up gives 2560 x 1440 and then 1280 x 720, Down gives
        // the reverse, and Apply sets the screen to the second value.
        Submit(button);
        Assert.Equal(once, Shown("ResolutionText"));
        Submit(button);
        Assert.Equal(twice, Shown("ResolutionText"));
        Submit("ApplyButton");
        Assert.Equal(twice, Screen.width + " x " + Screen.height);
    }

    [Theory]
    [InlineData("MusicUp", "MusicText", "10", -5f)]
    [InlineData("MusicDown", "MusicText", "0", -80f)]
    [InlineData("SfxUp", "SfxText", "10", 0.8f)]
    [InlineData("SfxDown", "SfxText", "0", 0f)]
    public void MusicAndSfxStayWithinZeroToTen(string button, string text, string shown, float effect)
    {
        Options();
        // Twelve presses run past the 0 to 10 range from the default, so the level clamps. Music
        // maps to -5 dB at 10 and -80 dB at 0; sfx sets the click volume to 0.8 at 10 and 0 at 0.
        Submit(button, 12);
        Assert.Equal(shown, Shown(text));
        Assert.Equal(effect, text == "MusicText" ? MusicDb : Click.volume, 3);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PauseStopsTimeAndResumingRestoresIt(bool resumeButton)
    {
        Load(Scenes.MainMenu);
        Load(Scenes.Join);
        // Pausing stops time, sets isPaused and selects ResumeButton; either the Resume button or
        // the pause key must undo all three.
        Press("KeyboardPause");
        Assert.NotNull(Find("PausePanel"));
        Assert.Equal(0, Time.timeScale);
        Assert.True(PauseMenuManager.isPaused);
        Assert.Equal("ResumeButton", Selected);
        Press(resumeButton ? "Submit" : "KeyboardPause");
        Assert.Null(Find("PausePanel"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(PauseMenuManager.isPaused);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void QuitGoesBackToTheMenu(bool roundManager)
    {
        Load(Scenes.MainMenu);
        // The stage loaded through LevelSelect has a RoundManager-tagged object; a join scene with
        // one confirmed player has none, and the assertion below checks which set-up is running.
        if (roundManager)
        {
            Load(Scenes.LevelSelect);
            Load(Scenes.Stage);
        }
        else
        {
            // A player joins and confirms a character.
            Load(Scenes.Join);
            Press("KeyboardJump1");
            Press("KeyboardJump1");
        }
        Assert.Equal(roundManager, GameObject.FindGameObjectWithTag("RoundManager") != null);
        int raised = 0;
        Action count = () => raised++;
        // The handler is removed in finally so that the static event holds no counter into later
        // tests, even when a step throws.
        PauseMenuManager.QuitButtonPressed += count;
        try
        {
            Press("KeyboardPause");
            Submit("QuitButton");
        }
        finally
        {
            PauseMenuManager.QuitButtonPressed -= count;
        }
        // Quit raises QuitButtonPressed once, restores time, clears every controller and any
        // RoundManager, and has MainMenu loaded within 0.6 seconds.
        Assert.Equal(1, raised);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, GlobalVars.numOfControllers);
        Assert.Empty(GlobalVars.playerControllers);
        Assert.Null(GameObject.FindGameObjectWithTag("RoundManager"));
        Engine.Run(0.6f);
        Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FuiFlipsTheUIMaskOncePerPress()
    {
        Load(Scenes.MainMenu);
        int everything = Camera.main.cullingMask;
        Key(KeyCode.F, true);
        Key(KeyCode.U, true);
        Key(KeyCode.I, true);
        Assert.Equal(~(1 << 5), Camera.main.cullingMask);
        Engine.Step();
        Assert.Equal(~(1 << 5), Camera.main.cullingMask);
        Key(KeyCode.I, false);
        Key(KeyCode.I, true);
        Assert.Equal(everything, Camera.main.cullingMask);
    }

    [Fact]
    public void MenuHelpersSpinTheFishAndSelectTheFirstButtonWhenThePanelOpens()
    {
        Menu();
        Transform fish = Find("SpinningFish").transform;
        float z = fish.rotation.eulerAngles.z;
        // Ten steps turn the fish by one degree about z.
        for (int i = 0; i < 10; i++)
        {
            Engine.Step();
        }
        Assert.Equal(z + 1, fish.rotation.eulerAngles.z, 3);

        // The helper watches MenuPanel; after two steps the QuitButton selection is replaced by
        // the panel's first button, StartButton.
        new GameObject("Reselect").AddComponent<SelectOnInput>()
            .With("myEventSystem", EventSystem.current).With("selectedObject", Find("MenuPanel"));
        EventSystem.current.SetSelectedGameObject(Find("QuitButton"));
        Engine.Step();
        Engine.Step();
        Assert.Equal("StartButton", Selected);
        // Only the panel's opening selects it; moving on to another button then stays.
        EventSystem.current.SetSelectedGameObject(Find("QuitButton"));
        Engine.Step();
        Engine.Step();
        Assert.Equal("QuitButton", Selected);
    }

    [Fact]
    public void PlayerHelpersShowPromptsBadgeAndSliderColours()
    {
        Load(Scenes.MainMenu);
        Load(Scenes.Lobby);
        // Joining in the lobby shows the white Keyboard1Jump prompt and a white left arrow with
        // the badge hidden; confirming with the second press clears both and shows the badge.
        Press("KeyboardJump1");
        // In character select the jump prompt and its arrows show instead of the badge.
        Image prompt = Get<Image>("InteractIcon");
        SpriteRenderer arrow = Get<SpriteRenderer>("ArrowLeft");
        Image badge = prompt.transform.parent.Find("PlayerNumber").GetComponent<Image>();
        Assert.Equal((Color.white, Color.white, "Keyboard1Jump"), (prompt.color, arrow.color, prompt.sprite.name));
        Assert.False(badge.gameObject.activeSelf);
        Press("KeyboardJump1");
        Assert.Equal((Color.clear, Color.clear), (prompt.color, arrow.color));
        Assert.True(badge.gameObject.activeSelf);
        // The interact calls reuse the same Image, turning it white with the Keyboard1Interact
        // sprite; it is switched off again before the fade check.
        prompt.GetComponent<ImageActive>().TurnInteractImageOn();
        Assert.Equal((Color.white, "Keyboard1Interact"), (prompt.color, prompt.sprite.name));
        prompt.GetComponent<ImageActive>().TurnInteractImageOff();

        Image badgeImage = badge;
        // The badge is still opaque at 2.5 seconds and has faded below alpha 0.05 by 5.5 seconds.
        Engine.Run(2.5f);
        Assert.Equal(1, badgeImage.color.a);
        Engine.Run(3);
        Assert.True(badgeImage.color.a < 0.05f);

        SliderManager slider = Get<SliderManager>("FishSlider");
        Image back = Get<Image>("SliderBackground"), fill = Get<Image>("SliderFill");
        // The slider starts invisible; the eating colour puts a cyan fill on a white background,
        // and the fishing colour makes both white.
        Assert.Equal((Color.clear, Color.clear), (back.color, fill.color));
        slider.TurnNormalEatingColor();
        Assert.Equal((Color.white, Color.cyan), (back.color, fill.color));
        slider.TurnNormalFishingColor();
        Assert.Equal((Color.white, Color.white), (back.color, fill.color));
    }

    [Fact]
    public void ChallengeHelpersBlinkThePromptAndPopTheCountdown()
    {
        Load(Scenes.MainMenu);
        Load(Scenes.Lobby);
        // Joining in the lobby before loading Challenge gives player 1's keyboard prompt: the
        // Key1Down sprite labelled E.
        Press("KeyboardJump1");
        Load(Scenes.Challenge);
        Engine.Step();
        Image prompt = Get<Image>("InteractPrompt");
        Assert.Equal(("Key1Down", "E"), (prompt.sprite.name, prompt.GetComponentInChildren<TextMeshProUGUI>().text));
        Transform count = Find("CountDownText").transform;
        float biggest = 0;
        // Over 15 steps the countdown text swells past scale 1.9 and settles back at exactly 1.
        for (int i = 0; i < 15; i++)
        {
            Engine.Step();
            biggest = Math.Max(biggest, count.localScale.x);
        }
        Assert.True(biggest > 1.9f);
        Assert.Equal(1, count.localScale.x);
        // The prompt then blinks: Key1Up after another 0.3 seconds, and Key1Down again 0.5 seconds
        // after that.
        Engine.Run(0.3f);
        Assert.Equal("Key1Up", prompt.sprite.name);
        Engine.Run(0.5f);
        Assert.Equal("Key1Down", prompt.sprite.name);
    }

    [Fact]
    public void JoinAndLevelSelectHelpersMarkReadyAndLabelLevels()
    {
        Load(Scenes.MainMenu);
        Load(Scenes.Join);
        Press("KeyboardJump1");
        Image one = Get<Image>("ReadySlot1"), two = Get<Image>("ReadySlot2");
        // Ready slot 1 stays clear after joining, and only the confirming press turns it white and
        // shows its ReadyText; slot 2 stays clear throughout.
        Assert.Equal(Color.clear, one.color);
        Press("KeyboardJump1");
        Assert.Equal((Color.white, Color.clear), (one.color, two.color));
        Assert.True(one.transform.Find("ReadyText").gameObject.activeSelf);
        Assert.False(two.transform.Find("ReadyText").gameObject.activeSelf);

        // One player: only the free-for-all page is open to them.
        Load(Scenes.LevelSelect);
        Engine.Step();
        Submit("FFAButton");
        Toggle level = Find("FFAPanel").GetComponentInChildren<Toggle>();
        // The FFA level shows its preview and the same name in both its active and inactive
        // labels, and it sits in the panel's ToggleGroup, which lets only one toggle be on at a
        // time.
        Assert.Equal("FFAStagePreview", level.transform.Find("LevelImage").GetComponent<Image>().sprite.name);
        Assert.Equal("Shrine Square", level.transform.Find("ActiveText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Shrine Square", level.transform.Find("InactiveText").GetComponent<TextMeshProUGUI>().text);
        Assert.Same(Get<ToggleGroup>("FFAPanel"), level.group);
    }

    [Fact]
    public void StageHelpersShowOvertimeAndShakeForAStar()
    {
        Load(Scenes.MainMenu);
        Load(Scenes.LevelSelect);
        Load(Scenes.EventStage);
        Engine.Step();
        TextMeshProUGUI overtime = Get<TextMeshProUGUI>("OvertimeText");
        // The overtime text starts clear. 0.6 seconds after DisplayOvertimeText it reads OVERTIME
        // in white at scale 1, and 2 seconds later it is clear again at scale 8.
        Assert.Equal(Color.clear, overtime.color);
        overtime.GetComponent<OvertimeText>().DisplayOvertimeText();
        Engine.Run(0.6f);
        Assert.Equal(("OVERTIME", Color.white, 1f), (overtime.text, overtime.color, overtime.transform.localScale.x));
        Engine.Run(2);
        Assert.Equal((Color.clear, 8f), (overtime.color, overtime.transform.localScale.x));

        GameObject star = UnityEngine.Object.Instantiate(Prefabs.Star("Blue"), Find("HUD").transform);
        // A blue star placed under the HUD raises one impulse for one DoCameraShake call.
        star.GetComponent<StarCameraShake>().DoCameraShake();
        Assert.Equal(1, star.GetComponent<Cinemachine.CinemachineImpulseSource>().ImpulseCount);
    }
}
