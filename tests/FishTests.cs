/*
 * Plays two-player rounds from the main menu with simulated input to check fishing, eating,
 * throwing, slapping, buffs and shrines for each kind of fish. Match sets up a round and stores
 * both players in p1 and p2, which every test reads after it. Give then puts a fish straight into
 * a hand, and Face, WalkTo, Land and Thrown turn players, place them and find or set down thrown
 * fish, so that outcomes do not depend on long physics travel. The numbers in the data rows are
 * health percentages, velocities and multipliers, compared to within the precision each assertion
 * gives.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using FishKind = PlayerHasFishManager.Fish;

public class FishTests : GameTest
{
    /// <summary>
    /// Match sets these. xUnit makes a new instance for each test, so they are null until Match
    /// runs in that test.
    /// </summary>
    MovePlayer p1, p2;

    // From the menu, two keyboard players join and pick their cats, one round of the first level
    // of a page is queued and started, and the stage's countdown runs out. P1 (blue) stands at x 3,
    // P2 (orange) at x -3, both in the pond, each facing the middle.
    void Match(string page = "TeamButton")
    {
        Load(Scenes.MainMenu);
        for (int i = 0; i < 3; i++)
        {
            // Three Submit presses and a one-second run bring the menu to the join screen that
            // JoinAndConfirm expects.
            Press("Submit");
        }
        Engine.Run(1);
        JoinAndConfirm(2);
        // The page is picked by its button name, and team mode is the default.
        Click(page);
        Press("KeyboardL1");
        Press("Submit");
        Engine.Run(0.3f);
        Press("Submit");
        Engine.Run(5);
        // Players sorts by player number, so players[0] is player 1 whatever order Unity finds
        // them in.
        MovePlayer[] players = Players();
        p1 = players[0];
        p2 = players[1];
    }

    /// <summary>
    /// GetComponentInChildren also searches the player's own object, so this finds components on
    /// the root as well as on its children.
    /// </summary>
    static T Of<T>(MovePlayer p) where T : Component => p.GetComponentInChildren<T>();

    // A tap of the player's horizontal axis turns it that way.
    static void Face(MovePlayer p, int dir)
    {
        Input.SetAxis(p.controller.horizontalAxisName, dir);
        // One frame of input turns the player. The zeroed frame after it keeps the player from
        // walking on.
        Engine.Step();
        Input.SetAxis(p.controller.horizontalAxisName, 0);
        Engine.Step();
    }

    static void WalkTo(MovePlayer p, float x)
    {
        // Mathf.Sign gives 1 for zero, so a player already at x walks right until the loop's
        // distance check stops it. From x 3 to x 7 the sign is +1.
        Input.SetAxis(p.controller.horizontalAxisName, Mathf.Sign(x - p.transform.position.x));
        // Walking stops within 0.3 of x, or after 600 frames if the player is blocked. The helper
        // does not check whether x was reached.
        for (int i = 0; i < 600 && Mathf.Abs(p.transform.position.x - x) > 0.3f; i++)
        {
            Engine.Step();
        }
        Input.SetAxis(p.controller.horizontalAxisName, 0);
        Engine.Step();
    }

    /// <summary>
    /// Single throws when there are none or several, so this needs exactly one live object of T.
    /// OfType lets T be an interface such as iFish.
    /// </summary>
    static T Thrown<T>() => UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).OfType<T>().Single();

    // Sets a thrown fish down at rest on the floor at x, as its fall would where the stand-in's floor
    // has no friction to stop its slide.
    static void Land(object fish, float x)
    {
        Component c = (Component)fish;
        // The velocity is cleared first so the fish does not slide away from x. The step lets it
        // settle and touch whatever lies there.
        c.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        c.transform.position = new Vector3(x, -1.7f, 0);
        Engine.Step();
    }

    [Fact]
    public void FishingAtThePondCatchesAFishAndEatingItHealsAndShowsItsBuff()
    {
        Match();
        int caught = 0;
        Action<int> onCaught = n => caught = n;
        GetFishAtPond.PlayerCaughtFish += onCaught;
        try
        {
            // Two seconds of holding interact at the pond catch one fish, reported through the
            // event with 1.
            Hold(2, "KeyboardInteract1");
        }
        finally
        {
            GetFishAtPond.PlayerCaughtFish -= onCaught;
        }
        PlayerHasFishManager fish = Of<PlayerHasFishManager>(p1);
        Assert.Equal(1, caught);
        Assert.True(fish.playerHasFish);
        Assert.Equal(FishKind.normal, fish.fishType);

        Of<PlayerHealth>(p1).DecreaseHealth(50);
        Engine.Run(1);
        Hold(2, "KeyboardInteract1");
        Assert.False(fish.playerHasFish);
        // Health goes from 50 to 70, so a normal fish heals 20, and the HUD shows the normalBuff
        // icon.
        Assert.Equal(70, Health(p1));
        Assert.Contains(p1.HudPowerup.GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == "normalBuff");
    }

    [Fact]
    public void TheSliderFillsOnlyWhileInteractIsHeldAndResetsOnRelease()
    {
        Match();
        Image fill = Of<SliderManager>(p1).transform.Find("SliderFill").GetComponent<Image>();
        Engine.Run(0.5f);
        // The fill rests at 0.05. Half a second of holding interact raises it to between 0.3 and
        // 0.45, and 0.05 s after the release it is back at rest.
        Assert.Equal(0.05f, fill.fillAmount, 3);
        Input.SetButton("KeyboardInteract1", true);
        Engine.Run(0.5f);
        Assert.InRange(fill.fillAmount, 0.3f, 0.45f);
        Input.SetButton("KeyboardInteract1", false);
        Engine.Run(0.05f);
        Assert.Equal(0.05f, fill.fillAmount, 3);
        // Half a second is too short to catch, since catching takes the two-second hold used in
        // the fishing test.
        Assert.False(Of<PlayerHasFishManager>(p1).playerHasFish);
    }

    [Theory]
    [InlineData(FishKind.swordFish, 50, 65)]
    [InlineData(FishKind.pufferFish, 50, 75)]
    [InlineData(FishKind.icecreamFish, 50, 80)]
    [InlineData(FishKind.eel, 50, 75)]
    [InlineData(FishKind.starFish, 50, 60)]
    [InlineData(FishKind.icecreamFish, 10, 100)]
    public void EatingHealsByTheFishValueUpToFullHealth(FishKind kind, int damage, int health)
    {
        Match();
        Of<PlayerHealth>(p1).DecreaseHealth(damage);
        Engine.Run(1);
        Give(p1, kind);
        Hold(1.5f, "KeyboardInteract1");
        Assert.False(Of<PlayerHasFishManager>(p1).playerHasFish);
        Assert.Equal(health, Health(p1));
    }

    [Fact]
    public void AThrownFishFliesFromItsThrowerAndBlinksOutAfterLanding()
    {
        Match();
        // P1 faces the middle, so its throw goes away from its team's shrine, which would take it.
        Give(p1, FishKind.normal);
        Press("KeyboardThrow1");
        Fish fish = Thrown<Fish>();
        Assert.Same(p1, fish.PlayerThatThrewFish);
        Assert.False(Of<PlayerHasFishManager>(p1).playerHasFish);
        Assert.Equal(MovePlayer.PlayerState.attacking, p1._currentPlayerState);
        Engine.Run(0.5f);
        // The thrower stays in the attacking state until 0.5 s after the throw.
        Assert.Equal(MovePlayer.PlayerState.normal, p1._currentPlayerState);
        Land(fish, 0);
        Engine.Run(4.6f);
        // 4.6 s after landing the fish has faded to an alpha of 50/255, and 1.5 s later it is
        // destroyed.
        Assert.Equal(50 / 255f, fish.GetComponent<SpriteRenderer>().color.a, 2);
        Engine.Run(1.5f);
        Assert.True(fish == null);
    }

    [Theory]
    [InlineData(FishKind.normal, 1, 1, 8, 5)]
    [InlineData(FishKind.pufferFish, -1, 1, -8, 5)]
    [InlineData(FishKind.icecreamFish, -1, 2, -16, 10)]
    [InlineData(FishKind.eel, 1, 2, 16, 10)]
    [InlineData(FishKind.swordFish, -1, 2, -30, 0)]
    public void EachThrowGoesTheFacingWayWithItsForceTimesTheMultiplier(FishKind kind, int dir, float multiplier, float vx, float vy)
    {
        Match();
        Face(p1, dir);
        // The multiplier starts at 1, so adding multiplier - 1 brings it to the row's value, and a
        // row of 1 keeps the base force.
        Of<PlayerHasFishManager>(p1).IncreaseForceMultiplier(multiplier - 1);
        Give(p1, kind);
        Input.SetButton("KeyboardThrow1", true);
        Engine.Step();
        Input.SetButton("KeyboardThrow1", false);
        iFish thrown = Thrown<iFish>();
        Transform t = ((Component)thrown).transform;
        Assert.Equal(kind, thrown.fishType);
        // Rising speed as thrown, before gravity pulls; sideways speed as flown.
        Assert.Equal(vy, t.GetComponent<Rigidbody2D>().velocity.y, 3);
        Engine.Step();
        Vector3 from = t.position;
        float start = Time.time;
        Engine.Run(0.1f);
        Vector3 v = (t.position - from) / (Time.time - start);
        // Sideways speed is measured from the distance flown over 0.1 s and compared rounded to
        // whole units.
        Assert.Equal(vx, v.x, 0);
    }

    [Fact]
    public void APlayerAtTheRightSpawnThrowsLeftBeforeItTurns()
    {
        Match();
        Give(p1, FishKind.normal);
        Press("KeyboardThrow1");
        // Player 1 spawns at x 3 facing the middle, so with no turn its throw goes left at -8.
        Assert.Equal(-8, Thrown<Fish>().GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void AThrowWithoutAFishSwingsEmptyUntilTheCooldownEnds()
    {
        Match();
        Animator animator = p1.GetComponent<Animator>();
        Press("KeyboardThrow1");
        Assert.Equal(1, animator.TriggerCount("EmptyThrow"));
        Assert.Equal(MovePlayer.PlayerState.attacking, p1._currentPlayerState);
        // The second press lands while the player is still attacking, so it adds no EmptyThrow.
        // After 0.6 s the state is normal again and a third press swings once more.
        Press("KeyboardThrow1");
        Assert.Equal(1, animator.TriggerCount("EmptyThrow"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).OfType<iFish>());
        Engine.Run(0.6f);
        Assert.Equal(MovePlayer.PlayerState.normal, p1._currentPlayerState);
        Press("KeyboardThrow1");
        Assert.Equal(2, animator.TriggerCount("EmptyThrow"));
    }

    [Theory]
    [InlineData(FishKind.normal, true)]
    [InlineData(FishKind.swordFish, false)]
    public void ALooseFishCanBePickedUpAgainButNotAThrownSwordfish(FishKind kind, bool pickedUp)
    {
        Match();
        Give(p1, kind);
        Input.SetButton("KeyboardThrow1", true);
        Engine.Step();
        iFish fish = Thrown<iFish>();
        Input.SetButton("KeyboardThrow1", false);
        // Grabbed the next frame, while still in reach.
        Input.SetButton("KeyboardInteract1", true);
        // A single 0.02 s frame keeps the fish close to the thrower when interact is read.
        Engine.Step(0.02f);
        Assert.Equal(pickedUp, Of<PlayerHasFishManager>(p1).playerHasFish);
        // The cast makes == use Unity's check, which is true for a destroyed fish. The interface
        // type alone would compare by plain reference.
        Assert.Equal(pickedUp, (Component)fish == null);
    }

    [Theory]
    [InlineData(false, 97, 0)]
    [InlineData(true, 100, 2)]
    public void ThePufferBlastSparesItsTeamAndArmourTakesTheHit(bool armoured, int rivalHealth, int armourLeft)
    {
        Match();
        if (armoured)
        {
            Give(p2, FishKind.icecreamFish);
            Press("KeyboardSlap2");
            // Slapping with an icecream gives player 2 three ice blocks.
            Assert.Equal(3, Of<IceBlockManager>(p2).IceBlocksCreated.Count);
        }
        Give(p1, FishKind.pufferFish);
        Press("KeyboardThrow1");
        Land(Thrown<PufferFish>(), 0);
        Engine.Run(1);
        Assert.Equal(100, Health(p1));
        // A puffer landed at x 0 blasts player 2 at x -3 and spares its thrower. Without armour
        // the blast costs 3 health, while with armour one ice block takes the hit and health stays
        // at 100.
        Assert.Equal(rivalHealth, Health(p2));
        Assert.Equal(armourLeft, Of<IceBlockManager>(p2).IceBlocksCreated.Count);
    }

    [Fact]
    public void ARivalStepsOnAPufferThatHasBlownWithoutASecondBlast()
    {
        Match();
        Give(p1, FishKind.pufferFish);
        Press("KeyboardThrow1");
        Land(Thrown<PufferFish>(), 1);
        Engine.Run(0.7f);
        // By 0.7 s the puffer has blown. Player 2 is then placed on it and loses nothing over the
        // next half second.
        p2.transform.position = new Vector3(1, -1.5f, 0);
        Engine.Run(0.5f);
        Assert.Equal(100, Health(p2));
    }

    [Theory]
    [InlineData(1.5f, 0)]
    [InlineData(2.5f, 1)]
    [InlineData(3.5f, 2)]
    public void AnEelChargedLongerGivesMoreExtraLaunches(float charge, int extra)
    {
        Match();
        Give(p1, FishKind.eel);
        PlayerSlap slap = Of<PlayerSlap>(p1);
        // Every charge starts one launch. Each following slap, pressed for a frame 0.4 s after the
        // last, adds a launch only while charge remains: 1.5 s gives none, 2.5 s one and 3.5 s
        // two.
        Hold(charge, "KeyboardSlap1");
        Assert.True(slap.IsCurrentlyLaunching);
        int launches = 0;
        for (int i = 0; i < 3; i++)
        {
            Engine.Run(0.4f);
            Input.SetButton("KeyboardSlap1", true);
            Engine.Step();
            launches += slap.IsCurrentlyLaunching ? 1 : 0;
            Input.SetButton("KeyboardSlap1", false);
        }
        Assert.Equal(extra, launches);
    }

    [Fact]
    public void StarfishSlapThrowsAVolleyAndItsThrowArcsBackToBeCaught()
    {
        Match();
        Face(p1, -1);
        Give(p1, FishKind.starFish);
        Press("KeyboardSlap1");
        Engine.Run(0.5f);
        // Facing player 2, the starfish volley costs it 15 health within 0.5 s.
        Assert.Equal(85, Health(p2));
        Engine.Run(1);
        PlayerHasFishManager fish = Of<PlayerHasFishManager>(p1);
        // The throw produces a Boomerang without a new Give, so the volley left the starfish in
        // hand.
        Press("KeyboardThrow1");
        Boomerang boomerang = Thrown<Boomerang>();
        Engine.Run(0.6f);
        Assert.True(fish.BoomerangThrown);
        // After 0.6 s the boomerang is over 2 units left of its thrower. Two seconds later it is
        // gone and the fish is back in hand.
        Assert.True(boomerang.transform.position.x < p1.transform.position.x - 2);
        Engine.Run(2);
        Assert.True(boomerang == null);
        Assert.False(fish.BoomerangThrown);
        Assert.True(fish.playerHasFish);
    }

    [Fact]
    public void IcecreamFreezesTheRivalItTouchesAndSwordfishFliesThroughTillItSplats()
    {
        Match("FFAButton");
        Face(p1, -1);
        Give(p1, FishKind.icecreamFish);
        Press("KeyboardThrow1");
        Land(Thrown<IcecreamFish>(), p2.transform.position.x);
        Assert.Equal(MovePlayer.PlayerState.normal, p2._currentPlayerState);
        Engine.Run(0.4f);
        // The rival is not frozen on the landing frame, is frozen within 0.4 s and is back to
        // normal 2.1 s later, by which time the icecream is gone.
        Assert.Equal(MovePlayer.PlayerState.frozen, p2._currentPlayerState);
        Engine.Run(2.1f);
        Assert.Equal(MovePlayer.PlayerState.normal, p2._currentPlayerState);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(IcecreamFish)));

        Give(p1, FishKind.swordFish);
        Press("KeyboardThrow1");
        SwordFish sword = Thrown<SwordFish>();
        Engine.Run(1);
        Assert.Equal(98, Health(p2));
        // The swordfish costs player 2 only 2 health, passes beyond it to the left and plays Splat
        // once, then is destroyed within 3 s.
        Assert.True(sword.transform.position.x < p2.transform.position.x);
        Assert.Equal(1, sword.GetComponent<Animator>().TriggerCount("Splat"));
        Engine.Run(3);
        Assert.True(sword == null);
    }

    [Fact]
    public void AnArmedIcecreamSparesAnInvincibleRivalStandingInIt()
    {
        Match();
        Of<PlayerHealth>(p2).PlayerIsInvincible = true;
        Give(p1, FishKind.icecreamFish);
        Press("KeyboardThrow1");
        Land(Thrown<IcecreamFish>(), p2.transform.position.x);
        Engine.Run(0.5f);
        Assert.Equal(MovePlayer.PlayerState.normal, p2._currentPlayerState);
    }

    [Fact]
    public void AFishOnTheTeamShrineBecomesASpecialFishToTakeAfterTwoSeconds()
    {
        Match();
        Give(p1, FishKind.normal);
        // Player 1's team shrine is reached at x 7.
        WalkTo(p1, 7);
        Press("KeyboardInteract1");
        PlayerHasFishManager fish = Of<PlayerHasFishManager>(p1);
        Assert.False(fish.playerHasFish);
        Engine.Run(1.5f);
        // 1.5 s after the fish is laid, interact gives nothing. At 2.1 s it hands over a fish
        // other than normal.
        Press("KeyboardInteract1");
        Assert.False(fish.playerHasFish);
        Engine.Run(0.6f);
        Press("KeyboardInteract1");
        Assert.True(fish.playerHasFish);
        Assert.NotEqual(FishKind.normal, fish.fishType);
    }

    [Fact]
    public void AThrownFishOnTheShrineIsLaidOnceThoughBothItsCollidersTouch()
    {
        Match();
        int summons = 0;
        System.Action<int> count = team => summons++;
        ShrineDetectFish.SpecialFishSummonedByTeam += count;
        Give(p1, FishKind.normal);
        Press("KeyboardThrow1");
        // Only one summon is counted, though the fish has two colliders touching the shrine.
        Land(Thrown<Fish>(), 7);
        Engine.Run(0.1f);
        ShrineDetectFish.SpecialFishSummonedByTeam -= count;
        Assert.Equal(1, summons);
    }

    [Fact]
    public void BesideARivalTheShrineTakesTheLayersFishAndItsTakerDoesNotEatTheSpecialFish()
    {
        Match();
        Give(p1, FishKind.normal);
        Give(p2, FishKind.normal);
        p1.transform.position = p2.transform.position = new Vector3(7, -1.5f, 0);
        Engine.Run(0.1f);
        // With both players on the shrine, player 1's interact lays its fish while player 2 keeps
        // its own.
        Press("KeyboardInteract1");
        Assert.False(Of<PlayerHasFishManager>(p1).playerHasFish);
        Assert.True(Of<PlayerHasFishManager>(p2).playerHasFish);
        Engine.Run(2.1f);
        // 1.6 s of holding is longer than the 1.5 s that eats a fish elsewhere, yet player 1 still
        // holds the special fish it took.
        Hold(1.6f, "KeyboardInteract1");
        Assert.True(Of<PlayerHasFishManager>(p1).playerHasFish);
    }

    [Fact]
    public void TheFreeForAllShrineGivesItsSpecialFishToAnyone()
    {
        Match("FFAButton");
        Give(p2, FishKind.normal);
        WalkTo(p2, -7);
        Press("KeyboardInteract2");
        // Player 2 lays its fish at the shrine at x -7 and walks away, and player 1 then takes the
        // special fish.
        WalkTo(p2, -3);
        WalkTo(p1, -7);
        Engine.Run(2);
        Press("KeyboardInteract1");
        PlayerHasFishManager fish = Of<PlayerHasFishManager>(p1);
        Assert.True(fish.playerHasFish);
        Assert.NotEqual(FishKind.normal, fish.fishType);
    }

    [Theory]
    [InlineData(FishKind.swordFish)]
    [InlineData(FishKind.none)]
    public void TheOneFishShrineOffersItsFishAgainAfterItsWait(FishKind kind)
    {
        Match("FFAButton");
        OneFishShrine shrine = UnityEngine.Object.FindObjectOfType<OneFishShrine>();
        // SetSerialized sets the shrine's fishTypeOnShrine field directly. The none row makes the
        // shrine offer any of the three kinds listed below.
        shrine.SetSerialized("fishTypeOnShrine", kind);
        WalkTo(p1, 7);
        Press("KeyboardInteract1");
        PlayerHasFishManager fish = Of<PlayerHasFishManager>(p1);
        Assert.True(fish.playerHasFish);
        Press("KeyboardThrow1");
        // The taken fish is thrown away, and 5.5 s later the shrine offers a fish again.
        Engine.Run(5.5f);
        Press("KeyboardInteract1");
        Assert.True(fish.playerHasFish);
        Assert.Contains(fish.fishType, kind == FishKind.none
            ? new[] { FishKind.swordFish, FishKind.pufferFish, FishKind.icecreamFish } : new[] { kind });
        // Each offer shows its fish once.
        Assert.Equal(2, new[] { "Sword", "Puffer", "IceCream" }.Sum(shrine.GetComponent<Animator>().TriggerCount));
    }

    [Fact]
    public void AHolderKeepsItsFishAtTheOneFishShrineBesideAnEmptyHandedRivalSwinging()
    {
        Match("FFAButton");
        p1.transform.position = p2.transform.position = new Vector3(7, -1.5f, 0);
        Give(p1, FishKind.normal);
        Engine.Run(0.1f);
        Press("KeyboardThrow2");
        // Player 1's interact next to the one-fish shrine, after player 2's empty swing, leaves
        // its normal fish in hand.
        Press("KeyboardInteract1");
        Assert.Equal(FishKind.normal, Of<PlayerHasFishManager>(p1).fishType);
    }

    [Theory]
    [InlineData(FishKind.swordFish, 1.1f, 1.2f, 1)]
    [InlineData(FishKind.pufferFish, 1, 1, 0)]
    public void AStackingPowerupStartsAgainANonStackingOneOnlyRefreshesAndBothRunOut(FishKind kind, float once, float twice, float after)
    {
        Match();
        Func<float> buff = () => kind == FishKind.swordFish
            ? Of<PlayerHasFishManager>(p1).GetThrowMultiplier() : Of<PlayerSlap>(p1).activeBurstCount;
        Func<int> icons = () => p1.HudPowerup.GetComponentsInChildren<Image>().Count(i => i.sprite?.name == kind + "Buff");
        Give(p1, kind);
        Hold(1.5f, "KeyboardInteract1");
        Assert.Equal(once, buff(), 3);
        Engine.Run(2);
        Give(p1, kind);
        Hold(1.5f, "KeyboardInteract1");
        // The second swordfish stacks the multiplier from 1.1 to 1.2, while a second puffer leaves
        // the burst count at 1. In both cases a single icon is shown.
        Assert.Equal(twice, buff(), 3);
        Assert.Equal(1, icons());
        Engine.Run(7);
        // The buff still holds 7 s after the second meal and has run out 3.5 s later, so the
        // remaining time counts from the second meal.
        Assert.Equal(twice, buff(), 3);
        Engine.Run(3.5f);
        Assert.Equal(after, buff(), 3);
        Assert.Equal(0, icons());
    }
}
