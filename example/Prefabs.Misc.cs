// The other prefabs the scripts instantiate, as their prefab files would hold them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Cinemachine;

namespace Example
{
    public static partial class Prefabs
    {
        public static readonly string[] SoundNames =
        {
            "ButtonBoop", "ButtonCancel", "ButtonClick", "ButtonHover", "CatLand", "CatMeowTwo", "Chew", "CounterAttackHit",
            "Dash", "DeathFishSmack", "EndCountDown", "FishSmack", "Fishing", "FumaShuriken", "GotFish", "HitBomb",
            "HitBombEmpty", "IceBreak", "IceFreeze", "IceHit", "Jump", "PlayerBurst", "PowerUp", "PufferExplosion",
            "ScoreSound", "ShrineFishBite", "ShurikenHitGround", "ShurikenHitPlayer", "Shurikens", "StaticLoop", "StealFish",
            "Swallow", "Swipe", "SwingWithFish", "SwordBounce", "SwordStab", "SwordToss", "TargetBreak0", "TargetBreak1",
            "ThrowFish", "Thunderclap", "VictorySound",
        };

        // Every sound the scripts play by name, each with a blank clip of that name.
        public static GameObject AudioManager()
        {
            GameObject a = GameObject.Prefab("AudioManager");
            List<AudioManager.Sound> sounds = new List<AudioManager.Sound>();
            foreach (string name in SoundNames)
            {
                sounds.Add(new AudioManager.Sound { name = name, clip = Art.Clip(name), volume = 0.8f, loop = name == "StaticLoop" || name == "Chew" });
            }
            a.AddComponent<AudioManager>().With("sounds", sounds.ToArray());
            return a;
        }

        // The fade that covers scene loads: an animator child and a short real-time wait.
        public static GameObject SceneTransition()
        {
            GameObject t = GameObject.Prefab("SceneTransition");
            t.AddComponent<SceneTransitionController>().With("transitionTime", 0.5f);
            GameObject fade = t.Child("CrossFade");
            fade.AddComponent<Canvas>();
            fade.AddComponent<Image>().color = Color.black;
            fade.AddComponent<Animator>();
            return t;
        }

        // One player's HUD panel: score text first (InitializeHuds colours the first text), the
        // portrait named AvatarImage, powerup icons, round stars and the health bar.
        public static GameObject HudPanel()
        {
            GameObject h = GameObject.Prefab("HudPanel");
            h.AddComponent<RectTransform>();
            h.Text("ScoreText", "0").gameObject.AddComponent<ScoreBoard>();
            h.Image("AvatarImage", "PortraitDefault");
            h.Child("Powerups").AddComponent<HudPowerupManager>().With("powerupPrefab", PowerupIcon());
            h.Child("Stars").AddComponent<RoundStarsManager>();
            GameObject health = h.Child("Health");
            health.AddComponent<HUDHealth>().With("damageShowTime", 0.5f).With("damageShowSpeed", 1f)
                .With("sliderImages", new[] { health.Image("Background"), health.Image("HealthFill"), health.Image("DamageFill") });
            return h;
        }

        public static GameObject PowerupIcon()
        {
            GameObject i = GameObject.Prefab("PowerupIcon");
            i.AddComponent<Image>();
            return i;
        }

        // A round star; team is "Blue", "Orange" or "Neutral".
        public static GameObject Star(string team)
        {
            GameObject s = GameObject.Prefab(team + "Star");
            s.AddComponent<Image>().sprite = Art.Sprite(team + "Star");
            s.AddComponent<Animator>();
            s.AddComponent<CinemachineImpulseSource>();
            s.AddComponent<StarCameraShake>();
            s.AddComponent<StarAppearClip>();
            return s;
        }

        // A level button of the level select: a toggle with its picture and two labels.
        public static GameObject LevelToggle()
        {
            GameObject t = GameObject.Prefab("LevelToggle");
            t.AddComponent<Toggle>();
            t.AddComponent<EventTrigger>();
            t.AddComponent<LevelSelectToggle>()
                .With("levelImage", t.Image("LevelImage"))
                .With("inactiveText", t.Text("InactiveText"))
                .With("activeText", t.Text("ActiveText"));
            return t;
        }

        // The challenge target; the manager sets its collider's trigger flag.
        public static GameObject Target()
        {
            return Breakable<Target>("Target");
        }

        // The event levels' target, which credits whoever breaks it.
        public static GameObject EventTarget()
        {
            return Breakable<EventTarget>("EventTarget");
        }

        static GameObject Breakable<T>(string name) where T : MonoBehaviour
        {
            GameObject t = GameObject.Prefab(name).Tagged("Target", Layers.Target);
            t.AddComponent<SpriteRenderer>();
            t.Box(1, 1, true);
            t.AddComponent<T>().With("fishLayer", Layers.Fish).With("playerHitboxLayer", Layers.PlayerHitbox)
                .With("targetSprites", new List<Sprite> { Art.Sprite("TargetA"), Art.Sprite("TargetB") })
                .With("particlePrefab", Particle("TargetBreakParticles"));
            return t;
        }

        // A one-shot effect: a particle system on its own object.
        public static GameObject Particle(string name)
        {
            GameObject p = GameObject.Prefab(name);
            p.AddComponent<ParticleSystem>();
            return p;
        }

        // The win confetti, which follows the win camera.
        public static GameObject WinParticles()
        {
            GameObject p = Particle("WinParticles");
            p.AddComponent<FollowTarget>();
            return p;
        }

        // The powerup effects in the order PowerupActions indexes them: normal, sword, puffer,
        // ice cream, eel, starfish.
        public static GameObject[] PowerupEffects() => System.Array.ConvertAll(
            new[] { "NormalFish", "SwordFish", "PufferFish", "IcecreamFish", "Eel", "Starfish" }, n => Particle(n + "PowerupEffect"));
    }
}
