// The player prefab, as its prefab file would hold it.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Example
{
    public static partial class Prefabs
    {
        /// <summary>
        /// There are three clips per combo, in combo order. PlayerSlap receives three times beside
        /// each list, and AttackClips treats index 2 as the combo's last hit.
        /// </summary>
        public static readonly string[] KoiClips = { "KoiSlap1", "KoiSlap2", "KoiSlap3" };
        public static readonly string[] SwordClips = { "SwordSlap1", "SwordSlap2", "SwordSlap3" };

        // Root: body collider, rigidbody, animator and the player scripts. Children: ground check,
        // particles, the player canvas (win text, health bar with ice armour, number badge,
        // interact prompt with arrows, fishing slider), the attack hitboxes (off until an attack
        // clip plays), the eel arrow, the launch damage lines and the winner banner camera.
        public static GameObject Player()
        {
            // The root takes the Player tag and layer 10, the layer that the DrawLines and puffer
            // masks select.
            GameObject p = GameObject.Prefab("Player").Tagged("Player", Layers.Player);
            SpriteRenderer sprite = p.AddComponent<SpriteRenderer>();
            sprite.sprite = Art.Sprite("Cat");
            sprite.material = new Material { name = "SpriteDefault" };
            // Art.Cat caches by name, so every player built starts on the one shared "Blank"
            // controller.
            p.AddComponent<Animator>().runtimeAnimatorController = Art.Cat("Blank");
            p.AddComponent<Rigidbody2D>().gravityScale = 3;
            // A solid 1 by 1 box: its bottom edge is 0.5 below the centre, where GroundCheck is
            // placed.
            p.Box(1, 1, false);

            GameObject ground = p.Child("GroundCheck", 0, -0.5f);
            // The effects are built as children first so that the references can be handed to
            // MovePlayer, PlayerSlap and PlayerKnockBack further down.
            ParticleSystem landing = p.Particles("LandingParticles"), dash = p.Particles("DashParticles"),
                lightning = p.Particles("LightningDashParticles"), charge = p.Particles("ChargeParticles"),
                pulse = p.Particles("PulseParticles"), parry = p.Particles("ParryParticles"),
                launch = p.Particles("LaunchParticles");

            GameObject canvas = p.Child("PlayerCanvas", 0, 1);
            // A world-space canvas one unit above the root moves with the player instead of
            // sitting on the screen.
            canvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            canvas.Text("WinText");
            GameObject healthBar = canvas.Child("HealthBar", 0, 0.3f);
            Image[] bars = { healthBar.Image("Background"), healthBar.Image("HealthFill"), healthBar.Image("DamageFill") };
            PlayerNumberTimer number = canvas.Image("PlayerNumber", "P").gameObject.AddComponent<PlayerNumberTimer>()
                .With("TimeBeforeFade", 3f).With("fadeTime", 2f);
            Image icon = canvas.Image("InteractIcon");
            icon.color = Color.white;
            icon.gameObject.Child("ArrowLeft", -0.5f).AddComponent<SpriteRenderer>().sprite = Art.Sprite("ArrowLeft");
            icon.gameObject.Child("ArrowRight", 0.5f).AddComponent<SpriteRenderer>().sprite = Art.Sprite("ArrowRight");
            ImageActive prompt = icon.gameObject.AddComponent<ImageActive>();
            prompt.playerNumberImage = number.GetComponent<Image>();
            GameObject slider = canvas.Child("FishSlider", 0, 0.6f);
            Image sliderBack = slider.Image("SliderBackground"), sliderFill = slider.Image("SliderFill");
            // A fill of 0 shows the fishing slider empty until something fills it.
            sliderFill.fillAmount = 0;
            slider.AddComponent<SliderManager>().With("background", sliderBack).With("fill", sliderFill);

            // The ice-break effect is a separate object from Particle, not a child of the health
            // bar.
            healthBar.AddComponent<IceBlockManager>().With("particles", Particle("IceBreakParticles").GetComponent<ParticleSystem>());
            // PlayerHealth lives on the HealthBar child, not the root, which is why
            // Program.PrintPlayers looks it up with GetComponentInChildren and LeafWhenKO gets it
            // passed in.
            PlayerHealth health = healthBar.AddComponent<PlayerHealth>()
                .With("respawnParticles", healthBar.Particles("RespawnParticles"))
                .With("playerSprite", sprite)
                .With("whiteMat", new Material { name = "White" })
                .With("playerNumberScript", number)
                .With("playerIconScript", prompt)
                .With("showHealthTime", 2f).With("fadeOutTime", 1f)
                .With("damageShowTime", 0.5f).With("damageShowSpeed", 1f)
                .With("sliderImages", bars)
                .With("healthImageColor", Color.green).With("damageImageColor", Color.white)
                .With("armorPrefab", IceBlock());

            // AttackClips.Start finds these boxes by these exact names with transform.Find;
            // renaming one makes that lookup come back null.
            HitBox(p, "SlapHitBox", 0);
            HitBox(p, "KnockBackHitBox", 1);
            // The scratch box sits 0.7 ahead and is 1 by 1, shorter and narrower than the slap
            // boxes, which sit 0.8 ahead and are 1.2 wide.
            GameObject scratch = p.Child("ScratchHitBox", 0.7f).Tagged("Untagged", Layers.PlayerHitbox);
            scratch.Box(1, 1, true);
            // Each Prefabs call builds a new object, so this normal fish is separate from the one
            // given to PlayerHasFishManager below.
            scratch.AddComponent<UnarmedAttackDetect>()
                .With("fishPrefab", NormalFish())
                .With("stealParticles", scratch.Particles("StealParticles"))
                .With("SwipeSound", "Swipe").With("SwipeHitSound", "StealFish").With("UnarmedBombHit", "HitBombEmpty");
            // The scratch box is left inactive; AttackClips switches it on for a clip's length
            // when an Attack trigger fires.
            scratch.SetActive(false);

            GameObject arrow = p.Child("DirectionalArrow");
            arrow.AddComponent<ParticleSystem>();
            arrow.AddComponent<DirectionalUI>();
            p.Child("DamageLines").AddComponent<DrawLines>().With("playerMask", (LayerMask)(1 << Layers.Player));

            // WinCam asks the winning player for a PlayerCam to run the closing banner.
            GameObject banner = p.Child("WinnerBanner", 0, 2);
            TextMeshProUGUI countDown = banner.Text("CountDownText");
            countDown.gameObject.AddComponent<AnimateCountdown>();
            // This PlayerCam gets empty text arrays and just two panels, unlike the fuller one on
            // the match camera.
            banner.AddComponent<PlayerCam>()
                .With("countDownText", countDown)
                .With("allText", new TextMeshProUGUI[0])
                .With("allPanels", new[] { banner.Image("BannerPanel0"), banner.Image("BannerPanel1") })
                .With("fightTexts", new TextMeshProUGUI[0]);

            p.AddComponent<MovePlayer>()
                .With("jumpStrength", 15f).With("fallMultiplier", 4f).With("normalGravityMultiplier", 3f).With("lowJumpMultiplier", 5f)
                .With("ground", (LayerMask)(1 << Layers.Ground)).With("groundDetectRadius", 0.2f).With("groundDetectPoint", ground)
                .With("landingParticles", landing).With("dashParticles", dash).With("lightningDashParticles", lightning)
                .With("chargeParticles", charge).With("pulseParticles", pulse);
            p.AddComponent<PlayerStateManager>();
            // With returns the component's own type, so the result is a PlayerHasFishManager whose
            // public particle fields are set directly next.
            PlayerHasFishManager fish = p.AddComponent<PlayerHasFishManager>()
                .With("throwCoolDownNum", 0.3f).With("swordFishSpeed", 15f)
                .With("normalFishPrefab", NormalFish()).With("pufferFishPrefab", PufferFish())
                .With("swordFishPrefab", SwordFish()).With("icecreamFishPrefab", IcecreamFish())
                .With("eelPrefab", Eel()).With("boomerangPrefab", Boomerang());
            fish.splashParticles = p.Particles("SplashParticles");
            fish.fishingParticles = p.Particles("FishingParticles");
            fish.eatingParticles = p.Particles("EatingParticles");
            // Each time pairs with the clip at the same index: KoiSlap3 gets 0.45 and SwordSlap3
            // gets 0.5.
            p.AddComponent<PlayerSlap>()
                .With("koiAnims", KoiClips).With("swordAnims", SwordClips)
                .With("koiAnimTimes", new[] { 0.3f, 0.3f, 0.45f }).With("swordAnimTimes", new[] { 0.35f, 0.35f, 0.5f })
                .With("parryParticle", parry).With("shurikenObject", Shuriken());
            p.AddComponent<PlayerKnockBack>().With("launchParticles", launch);
            p.AddComponent<GetFishAtPond>().With("playerNumberIcon", number.GetComponent<Image>()).With("sliderImage", sliderFill);
            p.AddComponent<FallThroughPlatforms>().With("isGround", (LayerMask)(1 << Layers.Ground));
            p.AddComponent<KeepPlayerOnScreen>();
            p.AddComponent<LeafWhenKO>().With("playerHealth", health);
            // AttackClips is added last but depends only on objects already made. Its Start runs
            // before its first Update, after this build has added the animator, PlayerSlap and the
            // three hitboxes.
            p.AddComponent<AttackClips>();
            return p;
        }

        /// <summary>
        /// Both attack boxes come from here: each sits 0.8 ahead, measures 1.2 by 1 and is a
        /// trigger on the player hitbox layer, with damage type 0 for the slap and 1 for the knock
        /// back.
        /// </summary>
        static void HitBox(GameObject player, string name, int damageType)
        {
            GameObject box = player.Child(name, 0.8f).Tagged("Untagged", Layers.PlayerHitbox);
            box.Box(1.2f, 1, true);
            box.AddComponent<HitBoxKnockBack>().With("_damagetype", damageType).With("particleSystem", box.Particles("HitParticles"));
            box.SetActive(false);
        }
    }

    // Stands in for the player's animation clips, which switch the attack hitboxes on while an
    // attack plays: the koi and swordfish slaps (the last of each combo, the counter and the burst
    // knock back), and the scratch.
    public class AttackClips : MonoBehaviour
    {
        /// <summary>
        /// The non-public timer is looked up once for the class and read by reflection each frame.
        /// </summary>
        static readonly FieldInfo animationTimer = typeof(PlayerSlap).GetField("animationTimer", BindingFlags.Instance | BindingFlags.NonPublic);

        [SerializeField] float clipTime = 0.15f;

        Animator animator;
        PlayerSlap slap;
        GameObject slapBox, knockBackBox, scratchBox;
        float lastTimer, offAt;
        /// <summary>
        /// These hold the trigger counts seen last frame; a higher count now means a new trigger.
        /// </summary>
        int lastScratch, lastEmptyThrow;

        void Start()
        {
            animator = GetComponent<Animator>();
            slap = GetComponent<PlayerSlap>();
            slapBox = transform.Find("SlapHitBox").gameObject;
            knockBackBox = transform.Find("KnockBackHitBox").gameObject;
            scratchBox = transform.Find("ScratchHitBox").gameObject;
        }

        void Update()
        {
            // A timer that rises above last frame's value, and above zero, is taken as a new
            // attack starting.
            float timer = (float)animationTimer.GetValue(slap);
            int scratches = animator.TriggerCount("Attack"), emptyThrows = animator.TriggerCount("EmptyThrow");
            // For example, a timer at 0 last frame and 0.3 now starts a box; a steady or falling
            // timer goes to the expiry check instead.
            if (timer > lastTimer && timer > 0)
            {
                // A new Attack trigger picks the scratch box first, a new EmptyThrow picks none,
                // and otherwise the last played clip decides.
                GameObject box = scratches > lastScratch ? scratchBox : emptyThrows > lastEmptyThrow ? null : BoxFor(animator.LastPlayed);
                if (box != null)
                {
                    // Clearing all three boxes first keeps at most one on, even when a new attack
                    // overlaps the old one.
                    TurnOff();
                    box.SetActive(true);
                    // With clipTime at 0.15 and Time.time at 10, the box goes off once Time.time
                    // reaches 10.15.
                    offAt = Time.time + clipTime;
                }
            }
            else if (Time.time >= offAt)
            {
                TurnOff();
            }
            // These values are stored after either branch, so each frame compares against the one
            // before.
            lastTimer = timer;
            lastScratch = scratches;
            lastEmptyThrow = emptyThrows;
        }

        GameObject BoxFor(string clip)
        {
            // KoiSlap3, SwordSlap3, ParryAttack or BurstAttack give the knock-back box; KoiSlap1
            // or SwordSlap2 give the slap box; any other clip, or null, gives none.
            if (clip == Prefabs.KoiClips[2] || clip == Prefabs.SwordClips[2] || clip == "ParryAttack" || clip == "BurstAttack")
            {
                return knockBackBox;
            }
            return System.Array.IndexOf(Prefabs.KoiClips, clip) >= 0 || System.Array.IndexOf(Prefabs.SwordClips, clip) >= 0 ? slapBox : null;
        }

        void TurnOff()
        {
            slapBox.SetActive(false);
            knockBackBox.SetActive(false);
            scratchBox.SetActive(false);
        }
    }

    // Stands in for the star's appear clip, which shakes the camera (StarCameraShake.DoCameraShake)
    // each time the StarAppear trigger plays it; stars redrawn for earlier wins don't play it.
    public class StarAppearClip : MonoBehaviour
    {
        int played;

        void Update()
        {
            int appears = GetComponent<Animator>().TriggerCount("StarAppear");
            // Several triggers arriving within one frame still shake the camera once, since played
            // jumps straight to the new count.
            if (appears > played)
            {
                played = appears;
                GetComponent<StarCameraShake>().DoCameraShake();
            }
        }
    }
}
