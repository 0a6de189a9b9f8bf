/*
 * Exercises the player through the scripted engine: control mapping at join, walking, jumps,
 * dashes, platform drops, fish attacks and combos, counters, stealing, health displays, knock-outs
 * and respawns. Match presses each player's join button twice, starts a round with
 * RoundManager.StartNewRound instead of the level select, and waits out the countdown in fixed
 * steps. The tests then drive p[0] with keyboard 1 and p[1] with keyboard 2. Face, Axis and
 * LaunchEel feed input through the axis names held by the player's ConnectControllers. Tests that
 * count static events add a list's Add as the handler and remove it right after the action, so
 * later tests don't feed the same list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Kind = PlayerHasFishManager.Fish;

/// <summary>The player's moves, attacks and knock-outs, in a stage the players joined.</summary>
public class PlayerTests : GameTest
{
    /// <summary>
    /// The join test expects Pad33 to map to Xbox controls and Pad19 to PS4 controls.
    /// </summary>
    const string Pad19 = "Wireless Controller", Pad33 = "Controller (Xbox One For Windows)";

    // Players join and pick their cats, the level select starts a round of the scene, and the countdown ends.
    static MovePlayer[] Match(string scene = Scenes.Stage, int players = 2)
    {
        // Indexing with i % players presses each button twice. With 2 players that is
        // KeyboardJump1, KeyboardJump2, KeyboardJump1, KeyboardJump2; with 4 it is all four
        // buttons, then all four again.
        string[] joins = { "KeyboardJump1", "KeyboardJump2", "XboxJump1", "XboxJump2" };
        // Two Pad33 joysticks give the two Xbox join buttons pads to join with in four-player
        // matches.
        Input.SetJoystickNames(Pad33, Pad33);
        Load(Scenes.MainMenu);
        Load(Scenes.Join);
        for (int i = 0; i < 2 * players; i++)
        {
            Press(joins[i % players]);
        }
        Wait(1);
        Object.FindObjectOfType<RoundManager>().StartNewRound(scene);
        Wait(5);
        return Players();
    }

    static void Wait(float seconds)
    {
        // Steps are a fixed 0.1 s, so Wait(1) takes ten and Wait(2.5f) takes twenty-five. The 1e-4
        // margin stops an extra step when ten float additions of 0.1f land just below 1.
        for (float t = 0; t < seconds - 1e-4f; t += 0.1f)
        {
            Engine.Step(0.1f);
        }
    }

    // A tap of the stick turns the player to a side; then the rival is set just in front of it.
    static void Face(MovePlayer p, float side, MovePlayer rival = null)
    {
        Input.SetAxis(p.controller.horizontalAxisName, side);
        // A one-step tap turns the player without walking it far, and 0.2 s lets it settle.
        Engine.Step();
        Input.SetAxis(p.controller.horizontalAxisName, 0);
        Engine.Run(0.2f);
        if (rival != null)
        {
            // For example, side -1 puts the rival 1.1 units to the left, which the hit tests show
            // is within slap reach.
            rival.transform.position = p.transform.position + new Vector3(side * 1.1f, 0);
        }
    }

    static void Axis(MovePlayer p, float value, float seconds)
    {
        Input.SetAxis(p.controller.horizontalAxisName, value);
        Engine.Run(seconds);
        // The axis is released with no settling time afterwards, unlike Face.
        Input.SetAxis(p.controller.horizontalAxisName, 0);
    }

    static Vector2 Velocity(MovePlayer p) => p.GetComponent<Rigidbody2D>().velocity;
    static Animator Anim(MovePlayer p) => p.GetComponent<Animator>();
    static bool HasFish(MovePlayer p) => p.GetComponent<PlayerHasFishManager>().playerHasFish;

    static bool Ignored(Collider2D a, Collider2D b)
    {
        // Reads the static non-public "ignored" set of collider pairs by reflection; a pair may be
        // stored in either order, so both orders are checked.
        var set = (HashSet<(Collider2D, Collider2D)>)typeof(Physics2D).GetField("ignored", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return set.Contains((a, b)) || set.Contains((b, a));
    }

    // Holds the slap with an eel while aiming with an axis, then lets go of both.
    static void LaunchEel(string slap, string axis, float value)
    {
        // Slap and aim are held together for 1.2 s and let go in the same frame.
        Input.SetButton(slap, true);
        Input.SetAxis(axis, value);
        Engine.Run(1.2f);
        Input.SetButton(slap, false);
        Input.SetAxis(axis, 0);
    }

    [Theory]
    [InlineData("KeyboardJump1", "", ConnectControllers.ControllerList.keyboard1, "KeyboardHorizontal1", "KeyboardHorizontal1", "KeyboardSlap1", "Keyboard1")]
    [InlineData("KeyboardJump2", "", ConnectControllers.ControllerList.keyboard2, "KeyboardHorizontal2", "KeyboardHorizontal2", "KeyboardSlap2", "Keyboard2")]
    [InlineData("XboxJump1", Pad33, ConnectControllers.ControllerList.xbox, "XboxHorizontal1", "altXboxHorizontal1", "XboxSlap1", "Xbox")]
    [InlineData("Ps4Jump1", Pad19, ConnectControllers.ControllerList.ps4, "Ps4Horizontal1", "altPs4Horizontal1", "Ps4Slap1", "Ps4")]
    [InlineData("XboxJump1", "Gamepad", ConnectControllers.ControllerList.xbox, "XboxHorizontal1", "altXboxHorizontal1", "XboxSlap1", "Xbox")]
    [InlineData("Ps4Jump1", "Gamepad", ConnectControllers.ControllerList.ps4, "Ps4Horizontal1", "altPs4Horizontal1", "Ps4Slap1", "Ps4")]
    public void JoinButtonAndPadNameChooseTheControls(string join, string pad, ConnectControllers.ControllerList kind, string horizontal, string alt, string slap, string icons)
    {
        // The given pad is the only joystick. With "Gamepad", a name the other rows don't use, the
        // kind follows the join button, Xbox or PS4.
        Input.SetJoystickNames(pad);
        Load(Scenes.MainMenu);
        Load(Scenes.Join);
        Press(join);

        MovePlayer p = Object.FindObjectOfType<MovePlayer>();
        ConnectControllers c = p.controller;
        // Only one player joined, so playerNum is 1 and the jump button is the one pressed to
        // join.
        Assert.Equal((1, kind, join), (c.playerNum, c.myController, c.jumpButtonName));
        Assert.Equal((horizontal, alt, slap), (c.horizontalAxisName, c.altHorizontalAxisName, c.slapButtonName));
        // Character select shows the jump button from the controller's icon set.
        Assert.Equal((icons + "Interact", icons + "Jump"), (c.buttonIcons[0].name, c.fishingIcon.sprite.name));
    }

    [Fact]
    public void WalkingTurnsThePlayerAndJumpingRisesUntilReleased()
    {
        MovePlayer p = Match()[1];
        // p[1] plays on keyboard 2, so an Xbox jump leaves it still.
        Press("XboxJump1");
        Assert.Equal(Vector2.zero, Velocity(p));
        Transform badge = p.GetComponentInChildren<ImageActive>().playerNumberImage.transform;
        Transform bar = p.GetComponentInChildren<PlayerHealth>().transform;

        Axis(p, 1, 0.3f);
        // 0.3 s of right input must carry it past x -2.5 at more than 5 units a second.
        Assert.True(p.transform.position.x > -2.5f && Velocity(p).x > 5);
        Assert.Equal((1f, PlayerStateManager.State.running), (p.transform.localScale.x, p.GetComponent<PlayerStateManager>().AnimationState));
        Assert.True(Anim(p).GetFloat("Speed") > 5);
        Axis(p, -1, 0.3f);
        Assert.True(Velocity(p).x < -5);
        // Walking left mirrors the player, and its number badge and health bar children read -1 as
        // well.
        Assert.Equal((-1f, -1f, -1f), (p.transform.localScale.x, badge.localScale.x, bar.localScale.x));

        Engine.Run(0.5f);
        Input.SetButton("KeyboardJump2", true);
        Engine.Run(0.1f);
        float rising = Velocity(p).y;
        // After 0.1 s held, the jump rises at 10 to 15 units a second.
        Assert.InRange(rising, 10, 15);
        Assert.False(Anim(p).GetBool("Grounded"));
        Input.SetButton("KeyboardJump2", false);
        Engine.Run(0.05f);
        // Releasing early cuts the rise: 0.05 s later the upward speed is at most a quarter, so 12
        // would fall to 3 or less.
        Assert.InRange(Velocity(p).y, 0, rising / 4);
        Engine.Run(1);
        // A second later it stands on the floor at y -1.5, grounded again.
        Assert.Equal((-1.5f, true), (p.transform.position.y, Anim(p).GetBool("Grounded")));
    }

    // Lifted to the top of the view, the player falls: a press just after leaving the ground still
    // jumps, and a press just before it is set down on the floor jumps on landing.
    [Theory]
    [InlineData(false, 0.1f, true)]
    [InlineData(false, 0.3f, false)]
    [InlineData(true, 0.05f, true)]
    [InlineData(true, 0.3f, false)]
    public void JumpHasCoyoteTimeAndABufferedPress(bool pressBeforeLanding, float late, bool jumps)
    {
        MovePlayer p = Match()[1];
        p.transform.position = new Vector3(-3, 5);
        if (pressBeforeLanding)
        {
            Engine.Run(0.2f);
            Press("KeyboardJump2");
            Assert.True(Velocity(p).y < 0);
            // In the buffered case the press comes 0.2 s into the fall and the floor arrives
            // `late` seconds later: after 0.05 s it still jumps, after 0.3 s it doesn't.
            Engine.Run(late);
            p.transform.position = new Vector3(-3, -1.5f);
        }
        else
        {
            // In the coyote case a press 0.1 s into the fall still jumps, but one 0.3 s in
            // doesn't.
            Engine.Run(late);
            Press("KeyboardJump2");
        }
        Engine.Run(0.1f);
        // Whether it jumped is judged by upward velocity 0.1 s later.
        Assert.Equal(jumps, Velocity(p).y > 0);
    }

    [Fact]
    public void DashesOnceUntilLanding()
    {
        MovePlayer p = Match()[1];
        Rigidbody2D body = p.GetComponent<Rigidbody2D>();
        // KeyboardR2 is p[1]'s dash; its upward speed is checked to two decimals.
        Press("KeyboardR2");
        Assert.Equal(7.276f, body.velocity.y, 2);
        Assert.True(p.hasDashed);

        Engine.Run(0.3f);
        // Velocity is zeroed so a second dash in the air would show in x; it must stay 0.
        body.velocity = Vector2.zero;
        Press("KeyboardR2");
        Assert.Equal(0, body.velocity.x);

        Engine.Run(0.5f);
        Assert.Equal(-1.5f, p.transform.position.y);
        // Landing at y -1.5 clears hasDashed, and the next dash gives the same upward speed.
        Assert.False(p.hasDashed);
        Press("KeyboardR2");
        Assert.Equal(7.276f, body.velocity.y, 2);
    }

    [Fact]
    public void DropsThroughAPlatformAndStaysOnScreen()
    {
        MovePlayer p = Match()[0];
        Collider2D platform = GameObject.Find("Platform").GetComponent<BoxCollider2D>(), body = p.GetComponent<BoxCollider2D>();
        p.transform.position = new Vector3(0, 1.75f);
        // A step lets player one rest on the platform before the one-step drop press.
        Engine.Step();
        Input.SetAxis("KeyboardJumpDown1", 1);
        Engine.Step();
        Input.SetAxis("KeyboardJumpDown1", 0);
        // The drop makes physics ignore the platform and body pair, and 0.4 s later the pair
        // collides again.
        Assert.True(Ignored(platform, body));
        Engine.Run(0.4f);
        Assert.False(Ignored(platform, body));

        Axis(p, 1, 1.5f);
        // 1.5 s of right input stops the player at x 8.39, where it is held.
        Assert.Equal(8.39f, p.transform.position.x, 2);
        // Dropped to the floor below.
        Assert.Equal(-1.5f, p.transform.position.y);
        // Turned, the player is still held at the edge.
        p.transform.rotation = Quaternion.Euler(0, 0, 180);
        Axis(p, 1, 0.5f);
        Assert.Equal(8.39f, p.transform.position.x, 2);
    }

    [Fact]
    public void KoiComboStepsAndHitsTheRivalThenKnocksItBack()
    {
        MovePlayer[] p = Match();
        List<int> landed = new List<int>();
        System.Action<int> onLanded = landed.Add;
        HitBoxKnockBack.PlayerAttackLanded += onLanded;
        Give(p[0], Kind.normal);
        Face(p[0], -1, p[1]);
        float x = p[0].transform.position.x;

        for (int i = 0; i < 3; i++)
        {
            Press("KeyboardSlap1");
            Engine.Run(i < 2 ? 0.4f : 0.1f);
            Assert.Equal(Prefabs.KoiClips[i], Anim(p[0]).LastPlayed);
            // Each hit takes 10, leaving 90, then 80, then 70.
            Assert.Equal(90 - 10 * i, Health(p[1]));
        }
        HitBoxKnockBack.PlayerAttackLanded -= onLanded;
        // Over the combo the attacker moves more than 0.3 units toward the rival.
        Assert.True(p[0].transform.position.x < x - 0.3f);
        Assert.Equal(new Vector2(-11, 11), Velocity(p[1]));
        Assert.Equal(MovePlayer.PlayerState.stunned, p[1]._currentPlayerState);
        // The event is raised once per hit, each time with 1.
        Assert.Equal(new[] { 1, 1, 1 }, landed);
    }

    // An eel charged while aiming with the stick launches the player, hurting the rival it passes.
    [Fact]
    public void EelLaunchHitsTheRivalOnItsPath()
    {
        MovePlayer[] p = Match();
        Give(p[0], Kind.eel);
        Face(p[0], -1, p[1]);
        // The rival is moved one more unit left, 2.1 units away, so the launch has to travel to
        // reach it.
        p[1].transform.position += new Vector3(-1, 0);
        LaunchEel("KeyboardSlap1", "KeyboardHorizontal1", -1);
        Engine.Run(0.2f);
        Assert.Equal((90, MovePlayer.PlayerState.stunned), (Health(p[1]), p[1]._currentPlayerState));
        // The attacker ends up left of the rival, having flown past it.
        Assert.True(p[0].transform.position.x < p[1].transform.position.x);
    }

    // Up on the second keyboard (its own vertical axis, negative) aims the launch up.
    [Fact]
    public void TheSecondKeyboardPlayerAimsItsEelLaunchWithItsOwnKeys()
    {
        MovePlayer p = Match()[1];
        Give(p, Kind.eel);
        LaunchEel("KeyboardSlap2", "KeyboardJumpDown2", -1);
        Engine.Run(0.1f);
        // 0.1 s after release it is rising and above y 0, starting from the floor at -1.5.
        Assert.True(Velocity(p).y > 0 && p.transform.position.y > 0);
    }

    // In the fish basket challenge (door 2) a launch straight down lands beside the dummy: its
    // damage line runs along the flight and spares it.
    [Fact]
    public void EelLaunchDamagesOnlyAlongItsFlight()
    {
        Load(Scenes.Lobby);
        Press("KeyboardJump1");
        Object.FindObjectOfType<MovePlayer>().transform.position = new Vector3(4, -1.5f);
        Engine.Run(0.04f);
        // Standing at x 4, the interact press enters the challenge, and 2.2 s let it load. The
        // dummy is the one MovePlayer that isn't controllable.
        Press("KeyboardInteract1");
        Engine.Run(2.2f);
        MovePlayer[] all = (MovePlayer[])Object.FindObjectsOfType(typeof(MovePlayer));
        MovePlayer p = all.First(m => m.controllable), dummy = all.First(m => !m.controllable);
        Give(p, Kind.eel);
        p.transform.position = new Vector3(-12, 10);
        dummy.transform.position = new Vector3(-14.2f, -1.5f);
        LaunchEel("KeyboardSlap1", "KeyboardJumpDown1", 1);
        Engine.Run(0.4f);
        // The player lands straight below at (-12, -1.5), 2.2 units from the dummy, which keeps
        // 100 health.
        Assert.Equal((-12, -1.5f, 100), (p.transform.position.x, p.transform.position.y, Health(dummy)));
    }

    [Theory]
    [InlineData(Kind.normal, "KoiSlap")]
    [InlineData(Kind.swordFish, "SwordSlap")]
    public void CombosAdvanceWithinTheComboTimeAndWrap(Kind fish, string clip)
    {
        MovePlayer p = Match()[0];
        Give(p, fish);
        List<string> played = new List<string>();
        // Presses 1 to 3 are 0.6 s apart and play 1, 2, 3. The fourth wraps to 1 and the fifth
        // plays 2. The 3.2 s gap then ends the combo, so the sixth starts at 1, giving [1, 2, 3,
        // 1, 2, 1].
        foreach (float pause in new[] { 0.6f, 0.6f, 0.6f, 0.6f, 3.2f, 0.6f })
        {
            Press("KeyboardSlap1");
            // LastPlayed is read right after the press, before the pause runs.
            played.Add(Anim(p).LastPlayed);
            Engine.Run(pause);
        }
        Assert.Equal(new[] { 1, 2, 3, 1, 2, 1 }.Select(i => clip + i), played);
    }

    [Fact]
    public void SlapsLeaveATeammateAndAnArmouredRivalUnhurt()
    {
        MovePlayer[] p = Match(Scenes.Stage, 4);
        Give(p[0], Kind.normal);
        // In a four-player match p[0] and p[3] are teammates, so the slap leaves p[3] at 100.
        Face(p[0], 1, p[3]);
        Press("KeyboardSlap1");
        Assert.Equal(100, Health(p[3]));

        // p[3] is moved away so it stays out of what follows.
        p[3].transform.position = new Vector3(8, -1.5f);
        Give(p[1], Kind.icecreamFish);
        Press("KeyboardSlap2");
        IceBlockManager ice = p[1].GetComponentInChildren<IceBlockManager>();
        // The ice-cream fish slap gives p[1] three ice blocks.
        Assert.Equal(3, ice.IceBlocksCreated.Count);
        Engine.Run(0.6f);
        p[1].transform.position = p[0].transform.position + new Vector3(1.1f, 0);
        Press("KeyboardSlap1");
        // Hit in front of p[0], p[1] keeps 100 health and loses one block, leaving 2.
        Assert.Equal((100, 2), (Health(p[1]), ice.IceBlocksCreated.Count));
    }

    // The rival answers a slap: with a parry before it, or with a burst while stunned by it.
    [Theory]
    [InlineData(true, "ParryAttack", 100)]
    [InlineData(false, "BurstAttack", 90)]
    public void ParryOrBurstCountersTheAttacker(bool parry, string clip, int rivalHealth)
    {
        MovePlayer[] p = Match();
        Give(p[0], Kind.normal);
        Face(p[0], -1, p[1]);
        if (parry)
        {
            // KeyboardL2 is p[1]'s parry, pressed before the slap arrives.
            Press("KeyboardL2");
            Assert.Equal(MovePlayer.PlayerState.parrying, p[1]._currentPlayerState);
        }
        else
        {
            p[1].GetComponent<PlayerSlap>().AddBursts(2);
        }
        Press("KeyboardSlap1");
        if (!parry)
        {
            Assert.Equal(MovePlayer.PlayerState.stunned, p[1]._currentPlayerState);
            // While stunned, player two's slap button sets off the burst.
            Press("KeyboardSlap2");
        }
        Assert.True(p[1].GetComponentInChildren<PlayerHealth>().PlayerIsInvincible);
        Engine.Run(0.4f);
        Assert.Equal(clip, Anim(p[1]).LastPlayed);
        // Either counter costs the attacker 10, leaving 90. A parry spares the rival, while the
        // burst comes only after the slap's 10 has landed.
        Assert.Equal((rivalHealth, 90), (Health(p[1]), Health(p[0])));
        // Either way the attacker is knocked away at 11 units a second.
        Assert.Equal(11, Mathf.Abs(Velocity(p[0]).x));
        // One press bursts once and keeps the second charge.
        Assert.Equal(parry ? 0 : 1, p[1].GetComponent<PlayerSlap>().activeBurstCount);
    }

    [Fact]
    public void ScratchStealsTheRivalsFish()
    {
        MovePlayer[] p = Match();
        List<int> stole = new List<int>();
        System.Action<int> onStole = stole.Add;
        UnarmedAttackDetect.PlayerStoleFish += onStole;
        Give(p[1], Kind.swordFish);
        Face(p[0], -1, p[1]);
        // p[0] holds no fish, so its slap is a scratch: one Attack trigger, and the fish changes
        // hands keeping its kind.
        Press("KeyboardSlap1");
        UnarmedAttackDetect.PlayerStoleFish -= onStole;

        Assert.Equal(1, Anim(p[0]).TriggerCount("Attack"));
        Assert.True(HasFish(p[0]) && !HasFish(p[1]));
        Assert.Equal(Kind.swordFish, p[0].GetComponent<PlayerHasFishManager>().fishType);
        Assert.Equal(new[] { 1 }, stole);
    }

    [Theory]
    [InlineData(Scenes.Stage, "NormalFish")]
    [InlineData(Scenes.Stage, "blueShrine")]
    [InlineData(Scenes.BombStage, "Boulder")]
    public void ScratchPicksUpAFishTakesTheShrinesFishAndShakesTheBomb(string scene, string target)
    {
        MovePlayer p = Match(scene)[0];
        // A fresh NormalFish is spawned for that case; the shrine and the boulder are found by
        // name in the scene.
        Transform thing = target == "NormalFish" ? Object.Instantiate(Prefabs.NormalFish()).transform : GameObject.Find(target).transform;
        if (target == "blueShrine")
        {
            Give(p, Kind.normal);
            p.transform.position = thing.position;
            Engine.Step();
            Press("KeyboardInteract1");
            Assert.False(HasFish(p));
            // Interact at the shrine hands in the fish, and 2.5 s pass before the shrine is
            // scratched.
            Wait(2.5f);
        }
        p.transform.position = thing.position + new Vector3(1.1f, 0);
        Face(p, -1);
        Press("KeyboardSlap1");
        if (target == "Boulder")
        {
            Assert.Equal(1, thing.GetComponent<Animator>().TriggerCount("Shake"));
        }
        else
        {
            Assert.True(HasFish(p));
            // The shrine hands back a fish of a kind other than normal.
            Assert.Equal(target == "NormalFish", p.GetComponent<PlayerHasFishManager>().fishType == Kind.normal);
        }
    }

    [Fact]
    public void AHitTakesHealthShowsTheBarsAndStuns()
    {
        MovePlayer[] p = Match();
        Give(p[0], Kind.normal);
        Face(p[0], -1, p[1]);
        Image[] bars = p[1].GetComponentsInChildren<Image>().Where(i => i.transform.parent.name == "HealthBar").ToArray();
        Image[] hud = p[1].GetComponentInChildren<PlayerHealth>().HudHealthScript.GetComponentsInChildren<Image>();
        Press("KeyboardSlap1");
        Assert.Equal(90, Health(p[1]));
        // Right after the hit, bars[1] fills to 0.9 while bars[2] stays at 1, and the bars are
        // shown at full alpha.
        Assert.Equal((0.9f, 1f, 1f), (bars[1].fillAmount, bars[2].fillAmount, bars[1].color.a));
        Assert.Equal(0.9f, hud[1].fillAmount, 3);
        Assert.Equal(MovePlayer.PlayerState.stunned, p[1]._currentPlayerState);
        Engine.Run(0.15f);
        // 0.15 s in, the stunned rival drifts at x -1.
        Assert.Equal(-1, Velocity(p[1]).x);

        Engine.Run(1.5f);
        // By 1.5 s later, bars[2] and hud[2] have caught up to within 0.02 of 0.9 and the stun is
        // over.
        Assert.Equal(0.9f, bars[2].fillAmount, 0.02f);
        Assert.Equal(0.9f, hud[2].fillAmount, 0.02f);
        Assert.Equal(MovePlayer.PlayerState.normal, p[1]._currentPlayerState);
        Engine.Run(4);
        // Four more seconds without hits fade the bars out.
        Assert.Equal(0, bars[1].color.a);

        // Hit again while the bars still catch up with a heal, the bars settle on the health left.
        Give(p[1], Kind.starFish);
        Hold(1.4f, "KeyboardInteract2");
        Face(p[0], -1, p[1]);
        Press("KeyboardSlap1");
        Engine.Run(1.5f);
        // Health of 90 again shows the heal refilled it to 100 before this 10-point hit; without
        // the heal it would read 80.
        Assert.Equal((90, 0.9f), (Health(p[1]), bars[1].fillAmount));
        Assert.Equal(0.9f, bars[2].fillAmount, 0.02f);
        Assert.Equal(0.9f, hud[1].fillAmount, 3);
    }

    // A hit beyond the rival's health launches it out in slow motion; the knock-out counts only when
    // several controllers play; the player respawns blinking and invincible, or in sudden death is removed.
    [Theory]
    [InlineData(2, false)]
    [InlineData(1, false)]
    [InlineData(2, true)]
    public void KnockOutLaunchesCountsAndRespawnsOrRemoves(int controllers, bool suddenDeath)
    {
        if (suddenDeath)
        {
            // As a free-for-all tie leaves them.
            GlobalVars.isFreeForAll = GlobalVars.suddenDeath = true;
            // Players one and two are marked as tied.
            GlobalVars.tiedPlayers = new[] { true, true, false, false };
        }
        MovePlayer[] p = Match(suddenDeath ? Scenes.SuddenDeath : Scenes.Stage);
        // This is set after Match, so it is the value in force when the knock-out happens.
        GlobalVars.numOfControllers = controllers;
        List<int> kos = new List<int>();
        System.Action<int> onKo = kos.Add;
        PlayerKnockBack.KnockedOut += onKo;
        Give(p[0], suddenDeath ? Kind.swordFish : Kind.normal);
        Face(p[0], -1, p[1]);
        // Health of 10 lets one slap empty it.
        p[1].GetComponentInChildren<PlayerHealth>().SetSerialized("currentHealth", 10);
        Press("KeyboardSlap1");
        PlayerKnockBack.KnockedOut -= onKo;

        // The knock-out counts only with more than one controller: 1 for two controllers, 0 for
        // one.
        int counted = controllers > 1 ? 1 : 0;
        Assert.Equal(0, Health(p[1]));
        Assert.InRange(Time.timeScale, 0.05f, 0.1f);
        Assert.Equal(new Vector2(-45, 45), Velocity(p[1]));
        Assert.False(p[1].GetComponent<BoxCollider2D>().enabled);
        // There is either one KnockedOut event carrying 2 or none, and the attacker's score
        // matches the count.
        Assert.Equal(Enumerable.Repeat(2, counted), kos);
        Assert.Equal(counted, p[0].Score.Score);
        Engine.Run(1.5f);
        Assert.Equal(1, Time.timeScale);
        // After 1.5 s time runs normally again and leaf particles have spawned.
        Assert.NotNull(GameObject.Find("LeafParticles(Clone)"));

        if (suddenDeath)
        {
            Engine.Run(1);
            // Unity's == reports a destroyed object as null, so in sudden death the knocked-out
            // player is gone.
            Assert.True(p[1] == null);
            Assert.Equal(new[] { p[0].gameObject }, GlobalVars.players);
            return;
        }
        // At most 200 steps wait for the respawn, so a failure ends the loop instead of hanging.
        for (int i = 0; i < 200 && Health(p[1]) == 0; i++)
        {
            Engine.Step();
        }
        SpriteRenderer sprite = p[1].GetComponent<SpriteRenderer>();
        Assert.Equal((new Vector3(-3, -1.5f), 100), (p[1].transform.position, Health(p[1])));
        Assert.True(p[1].GetComponentInChildren<PlayerHealth>().PlayerIsInvincible);
        HashSet<string> looks = new HashSet<string>();
        // Twelve steps collect the material names; the blink alternates SpriteDefault and White,
        // sorted here for comparison.
        for (int i = 0; i < 12; i++, Engine.Step())
        {
            looks.Add(sprite.material.name);
        }
        Assert.Equal(new[] { "SpriteDefault", "White" }, looks.OrderBy(n => n));
        Face(p[0], -1, p[1]);
        Press("KeyboardSlap1");
        // Still invincible after the respawn, the player takes nothing from the new slap.
        Assert.Equal(100, Health(p[1]));
    }

    [Fact]
    public void TheDeathPlaneKillsAPlayerAndRemovesAFish()
    {
        MovePlayer p = Match()[1];
        GameObject fish = Object.Instantiate(Prefabs.NormalFish(), new Vector3(2, -5.5f), Quaternion.identity);
        p.transform.position = new Vector3(0, -5.5f);
        Engine.Step();
        // Two steps on the plane at y -5.5 kill the player and destroy the fish lying there.
        Engine.Step();
        Assert.Equal(0, Health(p));
        Assert.True(fish == null);
        Wait(2.2f);
        // 2.2 s later the player is back at (-3, -1.5) with full health.
        Assert.Equal((new Vector3(-3, -1.5f), 100), (p.transform.position, Health(p)));
    }

    // No scene holds the three-dot health display, so it is wired onto a player's health bar here.
    [Fact]
    public void HealthDotsShowHealthAndRespawnWhenEmpty()
    {
        MovePlayer p = Match()[1];
        GameObject bar = p.GetComponentInChildren<PlayerHealth>().gameObject;
        Image[] dots = { bar.Image("Dot1"), bar.Image("Dot2"), bar.Image("Dot3") };
        SpriteRenderer sprite = p.GetComponent<SpriteRenderer>();
        // The component is added and its fields filled before the first step, so its first update
        // already sees them.
        HealthDotManager health = bar.AddComponent<HealthDotManager>().With("healthDots", dots).With("getFishScript", p.GetComponent<GetFishAtPond>())
            .With("respawnParticles", bar.Particles("DotRespawn")).With("playerSprite", sprite);
        health.spawnPoint = GameObject.Find("SpawnPoints2").transform;
        health.healthAmount = 1;
        Engine.Step();
        // A healthAmount of 1 shows only the first dot.
        Assert.Equal(new[] { true, false, false }, dots.Select(d => d.gameObject.activeSelf));

        p.transform.position = new Vector3(6, -1.5f);
        // Health is emptied with the player at x 6; 2.05 s later it is at the spawn point with 3
        // health, invincible and tinted.
        health.healthAmount = 0;
        Engine.Run(2.05f);
        Assert.Equal((new Vector3(-3, -1.5f), 3), (p.transform.position, health.healthAmount));
        Assert.True(health.PlayerIsInvincible);
        Assert.NotEqual(Color.white, sprite.color);
        Engine.Step();
        // One more step shows all three dots for the refilled 3.
        Assert.True(dots.All(d => d.gameObject.activeSelf));
    }
}
