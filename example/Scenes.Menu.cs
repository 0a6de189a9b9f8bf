// The main menu: splash intro, menu panels, options, and the game-wide singletons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the main menu scene in code. It first creates the game-wide helper objects: audio
        /// and scene transition through Persistent, and the event manager, UI check and Steam
        /// objects only when none is found. It then builds one canvas holding the splash, the fade
        /// panel, hidden animated objects and a hidden main menu whose panels' buttons call
        /// MenuManager and OptionsManager methods. Values are handed over through chained With
        /// calls that pair a field name with an object built earlier, so each object must exist
        /// before the With call that names it.
        /// </summary>
        public const string CreditsLink = "https://example.com/credits";

        static void BuildMainMenu()
        {
            Camera();
            Persistent<AudioManager>(Prefabs.AudioManager);
            Persistent<SceneTransitionController>(Prefabs.SceneTransition);
            // FindObjectOfType guards each helper, so building the menu again while one already
            // exists adds no second copy.
            if (Object.FindObjectOfType<GameEventManager>() == null)
            {
                Root("GameEventManager").AddComponent<GameEventManager>()
                    .With("joinSceneIndex", JoinIndex).With("firstLevelIndex", FirstLevelIndex).With("singlePlayerIndex", LobbyIndex);
            }
            if (Object.FindObjectOfType<TurnOffUICheck>() == null)
            {
                // (LayerMask)(-1) sets all 32 layer bits; ~(1 << 5) sets every bit except layer 5,
                // which is Unity's built-in UI layer, giving 0xFFFFFFDF.
                Root("TurnOffUICheck").AddComponent<TurnOffUICheck>()
                    .With("everything", (LayerMask)(-1)).With("everythingButUI", (LayerMask)~(1 << 5));
            }
            if (Object.FindObjectOfType<SteamScript>() == null)
            {
                // SteamManager and SteamScript share one GameObject and are created together under
                // the same check.
                GameObject steam = Root("SteamManager");
                steam.AddComponent<SteamManager>();
                steam.AddComponent<SteamScript>();
            }

            // The MenuManager lives on the canvas object beside its AudioSource, and every panel
            // below is a descendant of this canvas.
            GameObject canvas = Root("MenuCanvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<AudioSource>();
            MenuManager menu = canvas.AddComponent<MenuManager>();
            GameObject splash = canvas.Image("SplashScreen", "Splash").gameObject;
            GameObject fade = canvas.Image("FadePanel").gameObject;
            fade.AddComponent<Animator>();
            GameObject animated = canvas.Child("AnimatedMenuObjects");
            // The spinning fish and its parent start inactive; IntroSequence is given the parent
            // below.
            animated.Image("SpinningFish", "MenuFish").gameObject.AddComponent<MenuRotator>();
            animated.SetActive(false);
            GameObject main = canvas.Child("MainMenu");
            // The whole main menu starts hidden, and IntroSequence also receives it, so nothing
            // under it shows during the splash.
            main.SetActive(false);
            GameObject background = main.Image("Background", "MenuBackground").gameObject;

            GameObject menuPanel = main.Child("MenuPanel");
            // Each Button call names a child and binds a MenuManager method as its click handler,
            // so these panels only work with the menu created above.
            Button start = menuPanel.Button("StartButton", menu.MainStartButton);
            Button options = menuPanel.Button("OptionsButton", menu.OptionsButton);
            Button credits = menuPanel.Button("CreditsButton", menu.CreditsButton);
            Button quit = menuPanel.Button("QuitButton", menu.QuitButton);

            GameObject controlsPanel = main.Child("ControlsPanel");
            Button controlsStart = controlsPanel.Button("ControlsStartButton", menu.ControlsStartButton);
            Button controlsBack = controlsPanel.Button("ControlsBackButton", menu.ControlsBackButton);
            // Only MenuPanel stays active inside MainMenu; the controls, credits, player and
            // options panels start hidden.
            controlsPanel.SetActive(false);

            GameObject creditsPanel = main.Child("CreditsPanel");
            creditsPanel.Button("BackButton", menu.BackButton);
            // A lambda is used because OpenLink takes the URL as an argument, unlike the other
            // handlers.
            creditsPanel.Button("LinkButton", () => menu.OpenLink(CreditsLink));
            creditsPanel.SetActive(false);

            GameObject playerPanel = main.Child("PlayerPanel");
            Button multi = playerPanel.Button("MultiPlayerButton", menu.MultiPlayerButton);
            Button single = playerPanel.Button("SinglePlayerButton", menu.SinglePlayerButton);
            playerPanel.SetActive(false);

            GameObject optionsPanel = main.Child("OptionsPanel");
            OptionsManager optionsManager = optionsPanel.AddComponent<OptionsManager>();
            Toggle fullScreen = optionsPanel.Child("FullScreenToggle").AddComponent<Toggle>();
            // The toggle's new value is ignored; every change just calls OptionsManager.Toggle().
            fullScreen.onValueChanged.AddListener(on => optionsManager.Toggle());
            optionsPanel.Button("ResolutionDown", optionsManager.SubtractResolution);
            optionsPanel.Button("ResolutionUp", optionsManager.AddResolution);
            optionsPanel.Button("MusicDown", optionsManager.SubtractMusic);
            optionsPanel.Button("MusicUp", optionsManager.AddMusic);
            optionsPanel.Button("SfxDown", optionsManager.SubtractSFX);
            optionsPanel.Button("SfxUp", optionsManager.AddSFX);
            optionsPanel.Button("ApplyButton", optionsManager.Apply);
            Button optionsBack = optionsPanel.Button("OptionsBackButton", menu.OptionsBackButton);
            // Widths and heights pair by index, so 1280x720, 1920x1080 and 2560x1440 are the
            // offered resolutions; both lists must keep the same length and order.
            optionsManager.With("resolutionWidths", new List<int> { 1280, 1920, 2560 })
                .With("resolutionHeights", new List<int> { 720, 1080, 1440 })
                .With("resDisplayText", optionsPanel.Text("ResolutionText"))
                .With("musicDisplayText", optionsPanel.Text("MusicText"))
                .With("sfxDisplayText", optionsPanel.Text("SfxText"))
                .With("toggle", fullScreen)
                .With("audioMixer", Art.Mixer);
            optionsPanel.SetActive(false);

            // Made before the event system, so a key that skips the intro is also the menu's first submit.
            Root("IntroSequence").AddComponent<IntroSequence>()
                .With("splashScreen", splash).With("fadePanel", fade).With("animatedMenuObjects", animated)
                .With("mainMenu", main).With("startButton", start);
            GameObject events = Events(Root("EventSystem"), start.gameObject).gameObject;
            // The MenuManager is wired last because it needs the EventSystem object and the
            // OptionsManager, which only exist at this point.
            menu.With("multiPlayerNextScene", Join).With("singlePlayerNextScene", Lobby)
                .With("menuPanel", menuPanel).With("creditsPanel", creditsPanel).With("controlsPanel", controlsPanel)
                .With("optionsPanel", optionsPanel).With("background", background).With("playerPanel", playerPanel)
                .With("eventSystem", events).With("startButton", start).With("controlsStartButton", controlsStart)
                .With("controlsBackButton", controlsBack).With("creditsButton", credits).With("quitButton", quit)
                .With("singlePlayerButton", single).With("multiPlayerButton", multi).With("optionsButton", options)
                .With("optionsBackButton", optionsBack).With("click", Art.Clip("ButtonClick")).With("beep", Art.Clip("ButtonHover"))
                .With("beepVolume", 0.5f).With("clickVolume", 0.5f).With("options", optionsManager);

        }
    }
}
