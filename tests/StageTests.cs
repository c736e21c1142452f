/*
 * Plays stage 2's gimmicks, the goals and the pause menu, observing positions, private fields and
 * printed output frame by frame. Watch pairs a value with each frame's own output, so FirstSaid
 * can find the first frame that logged a sound name. Several tests start with JumpOntoSwitch so
 * that the switch fires from the start position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Stage2's switch, lift, rocks and log, the goals and the pause menu, played through the host.</summary>
public class StageTests
{
    /// <summary>
    /// The default null dir gives a host that uses a new directory, while a dir from a save lets a
    /// test start with stored progress.
    /// </summary>
    static Play Stage(int n, string dir = null)
    {
        var play = new Play(dir);
        play.Stage(n);
        play.Take();
        return play;
    }

    /// <summary>Setup only: puts the player on the ground at x where walking there is not the job.</summary>
    static void Put(Play play, float x)
    {
        play.Obj("Player").transform.position = new Vector3(x, 0.8f, 0);
        // Two frames let physics settle at the new position, and Take drops what those frames
        // printed.
        play.Frames(2);
        play.Take();
    }

    /// <summary>Runs frames one at a time, keeping a value and what was printed in each.</summary>
    static List<(T v, string said)> Watch<T>(Play play, int frames, Func<T> value, string each = "wait 1")
    {
        var seen = new List<(T, string)>();
        // Output is taken right after each frame, so said holds only that frame's lines.
        for (int i = 0; i < frames; i++) { play.Do(each); seen.Add((value(), play.Take())); }
        return seen;
    }

    /// <summary>
    /// Returns -1 when no frame printed the name.
    /// </summary>
    static int FirstSaid<T>(List<(T v, string said)> seen, string part) => seen.FindIndex(s => s.said.Contains(part));

    /// <summary>From the start, a human's jump that comes down on the switch about 47 frames later.</summary>
    static readonly string[] JumpOntoSwitch = { "hold D 5", "hold D Space 1", "hold D 24" };

    [Fact]
    public void G1_HumanLandingOnTheSwitchFiresTheLiftAndThePitRockAndSinksIt()
    {
        using var play = Stage(2);
        var lift = play.Get<Rennetro_MoveFloor>("MoveFloor");
        var pitRock = play.Get<Rennetro_DropDown>("PitRock");
        play.Do(JumpOntoSwitch);
        // Right after the jump sequence, the lift has not started yet.
        Assert.False(Play.Field<bool>(lift, "moveFlg"));
        // The pit rock's flg must turn true during the 60 watched frames, once the landing presses
        // the switch.
        var fired = Watch(play, 60, () => Play.Field<bool>(pitRock, "flg"));
        Assert.Contains(fired, f => f.v);
        Assert.True(Play.Field<bool>(lift, "moveFlg"));
        // The pressed switch sits at -0.2, and ten frames later the pit rock has sunk below 4.
        Assert.InRange(play.Pos("Switch").y, -0.201f, -0.199f);
        play.Frames(10);
        Assert.True(play.Pos("PitRock").y < 4);
    }

    [Fact]
    public void G1_SlimeDoesNotPressTheSwitchAndAHumanPressesItOnlyOnce()
    {
        using var play = Stage(2);
        var lift = play.Get<Rennetro_MoveFloor>("MoveFloor");
        // Jumping and then turning slime in the air makes the player land on the switch as a
        // slime.
        play.Do("hold D 3", "hold D Space 1", "hold D Mouse0 1", "wait 80");
        Assert.True(play.Get<Brimenix_PlayerAction>("Player").IsSlime);
        Assert.InRange(play.Pos("Player").y, 1.29f, 1.31f); // resting on the switch top
        // 0.25 is the raised switch height, so the slime did not press it.
        Assert.Equal(0.25f, play.Pos("Switch").y);
        Assert.False(Play.Field<bool>(lift, "moveFlg"));

        // Back in human form, a jump and fall onto the switch presses it.
        play.Do("press Mouse0", "wait 20", "press Space", "wait 100");
        Assert.InRange(play.Pos("Switch").y, -0.201f, -0.199f);
        Assert.True(Play.Field<bool>(lift, "moveFlg"));

        play.Do("press Space"); // off and down onto it again
        // Records the switch's y and the player's y for 90 frames after jumping off the switch
        // again.
        var again = Watch(play, 90, () => (sw: play.Pos("Switch").y, y: play.Pos("Player").y));
        Assert.True(again.Max(s => s.v.y) > 2);
        // The player ends at 0.85, standing on the pressed switch, which stays at -0.2 throughout,
        // so the second landing changes nothing.
        Assert.InRange(again[^1].v.y, 0.84f, 0.86f);
        Assert.All(again, s => Assert.InRange(s.v.sw, -0.201f, -0.199f));
    }

    [Fact]
    public void G2_SwitchStartsTheLiftWhichCarriesThePlayerUpWaitsAtTheTopAndComesBack()
    {
        using var play = Stage(2);
        Transform lift = play.Obj("MoveFloor").transform, player = play.Obj("Player").transform;
        play.Do(JumpOntoSwitch);
        play.Do("wait 50");
        // Fifty frames after the press, the lift is still near its lower position.
        Assert.InRange(lift.position.y, 0.2f, 0.26f);
        play.Do("hold D 12", "hold D Space 1", "hold D 18");
        var ride = Watch(play, 270, () => (lift: lift.position.y, player: player.position.y, on: player.parent == lift));

        float top = ride.Max(r => r.v.lift);
        Assert.InRange(top, 4.74f, 4.8f);
        // The number of frames spent at the highest y measures the wait at the top.
        int topFrames = ride.Count(r => r.v.lift == top);
        Assert.InRange(topFrames, 74, 78); // interval 1.5 s
        Assert.True(ride[^1].v.lift < top - 0.5f);
        int boarded = ride.FindIndex(r => r.v.on);
        Assert.InRange(boarded, 0, 80);
        // From two frames after boarding, the player stays parented to the lift and about 1.05
        // above it. r.ToString names the frame that fails.
        Assert.All(ride.Skip(boarded + 2), r => Assert.True(r.v.on && Math.Abs(r.v.player - r.v.lift - 1.05f) < 0.06f, r.ToString()));
    }

    [Fact]
    public void G3_RockShakesDropsToTheGroundWaitsCoolTimeRisesAndRearms()
    {
        using var play = Stage(2);
        var rock = play.Get<Rennetro_DropDown>("Rock");
        Put(play, 16);
        Func<Vector3> at = () => rock.transform.position;
        // Records the rock's position while the player walks under it, then over 200 idle frames.
        var seen = Watch(play, 45, at, "hold D 1"); // passes under it
        seen.AddRange(Watch(play, 200, at));
        int fell = FirstSaid(seen, "岩落下SE");
        Assert.True(fell > 0);
        // Before falling, the rock moved off x 19 while still at y 6, which shows the shake.
        Assert.Contains(seen.Take(fell), s => s.v.y == 6 && Math.Abs(s.v.x - 19) > 0.05f);
        Assert.InRange(seen[fell].v.y, 0.74f, 0.76f); // resting on the ground
        // The first frame after the fall where the rock rises off the ground marks the end of the
        // cool time.
        int rises = seen.FindIndex(fell, s => s.v.y > 0.76f);
        Assert.InRange(rises - fell, 49, 52); // coolTime 1 s
        // The rock is back at its start and its flg is cleared, so it can fall again.
        Assert.Equal(new Vector3(19, 6, 0), seen[^1].v);
        Assert.False(Play.Field<bool>(rock, "flg"));
        Assert.DoesNotContain("ゲームオーバーSE", string.Concat(seen.Select(s => s.said)));
    }

    [Fact]
    public void G3_HumanUnderTheRockDiesWhileASlimeUnderItLives()
    {
        using (var play = Stage(2))
        {
            Put(play, 16);
            // The human stays under the rock and dies, and after that no object named Rock is
            // found.
            play.Do("hold D 30", "wait 50");
            Assert.Contains("ゲームオーバーSE", play.Out);
            Assert.Null(play.Obj("Rock"));
            play.Do("wait 60");
            Assert.Equal(new Vector3(0, 0.8f, 0), play.Pos("Player")); // the stage started again
        }
        using (var play = Stage(2))
        {
            Put(play, 16);
            // Turning slime right after walking under lets the falling rock rest on the slime
            // instead of killing it.
            play.Do("hold D 30", "press Mouse0", "wait 60");
            Assert.Contains("岩落下SE", play.Out);
            Assert.DoesNotContain("ゲームオーバーSE", play.Out);
            Assert.InRange(play.Pos("Rock").y, 1, 1.5f); // stopped on the slime
            Assert.Equal("Stage2", play.Scene);
        }
    }

    [Fact]
    public void G3_WithNoGroundBelowThePitRockTurnsBackAfterDownInterval()
    {
        using var play = Stage(2);
        var pitRock = play.Obj("PitRock");
        Put(play, 31);
        play.Do("hold D 12", "hold D Space 1", "hold D 45"); // jumps over the pit under it
        Assert.Contains("岩揺れSE", play.Out);
        var seen = Watch(play, 170, () => (y: pitRock.transform.position.y, vy: pitRock.GetComponent<Rigidbody2D>().velocity.y));
        // With no ground below, the rock's fall sound marks the frame where it turns back.
        int back = FirstSaid(seen, "岩落下SE");
        Assert.InRange(seen[back].v.y, -10.2f, -9.8f); // downiIntelvalMax 2 s at downSpeed 8
        Assert.Equal(3, seen[^1].v.vy); // rising again after coolTime
        Assert.DoesNotContain("ゲームオーバーSE", string.Concat(seen.Select(s => s.said)));
    }

    [Fact]
    public void G4_TriggerSpawnsTheLogWhichRollsIntoThePlayerAndKills()
    {
        using var play = Stage(2);
        Put(play, 22);
        // No log exists before the trigger.
        Assert.Null(play.Obj("Log"));
        play.Do("hold D 12");
        var log = play.Obj("Log");
        Assert.Equal(new Vector3(30, 1, 0), log.transform.position);
        play.Do("wait 1");
        // One frame after spawning, the log already rolls left.
        Assert.Equal(-10, log.GetComponent<Rigidbody2D>().velocity.x, 3); // vel × 100 over one step
        play.Do("wait 40");
        Assert.Contains("ゲームオーバーSE", play.Take());
        play.Do("wait 60");
        Assert.Equal(new Vector3(0, 0.8f, 0), play.Pos("Player"));
        // After the restart, no log remains.
        Assert.Null(play.Obj("Log"));
    }

    [Fact]
    public void G4_LeavingAndReenteringTheTriggerSpawnsNoSecondLog()
    {
        using var play = Stage(2);
        Put(play, 22.9f);
        // Leaving and re-entering the trigger spawns nothing more, so only one log exists.
        play.Do("hold D 3", "hold A 8", "hold D 8");
        Assert.Single(Engine.Live(), g => g.name == "Log");
    }

    [Fact]
    public void G5_GoalSavesProgressPlaysTitleBgmAndFadesToStageSelectWithTheNextCardUnlocked()
    {
        string dir;
        using (var play = Stage(1))
        {
            dir = play.Dir;
            // Stage 1's goal lies left of the start, and 60 held frames reach it.
            play.Do("hold A 60");
            Assert.Equal(1, SaveManager.Instance.saveData.process);
            Assert.Contains("[Audio] Play タイトルBGM", play.Out);
            Assert.NotNull(play.Obj("FadeObj"));
            play.Do("wait 120");
            Assert.Equal("Mellazo_StageSelectScene", play.Scene);
            // Clearing stage 1 unlocks the second card.
            var cards = Engine.Live().Select(g => g.GetComponent<SelStageAction>()).Where(c => c != null).ToList();
            Assert.Equal(new[] { false, false, true, true, true }, cards.Select(c => c.IsLocked));
            Assert.Null(play.Obj("FadeObj"));
        }
        // A new host over the same directory reads process 1 back.
        using (var again = new Play(dir))
            Assert.Equal(1, SaveManager.Instance.saveData.process);
    }

    [Fact]
    public void G5_GoalsOfAReachedStageAndOfAStagePastTheLastSaveNothing()
    {
        // The saved text is kept so the file can be compared character for character after each
        // goal.
        string dir = Play.SaveFile("{ \"process\": 1 }"), file = Path.Combine(dir, "SaveData.json");
        string before = File.ReadAllText(file);
        using var play = Stage(1, dir);
        // Clearing stage 1 again when process is already 1 leaves the file untouched.
        play.Do("hold A 60", "wait 120");
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        Assert.Equal(before, File.ReadAllText(file));

        // Stage 5's goal plays the title BGM and fades too, but saves nothing either.
        play.Stage(5);
        play.Do("hold A 60");
        Assert.Contains("[Audio] Play タイトルBGM", play.Out);
        play.Do("wait 120");
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        Assert.Equal(1, SaveManager.Instance.saveData.process);
        Assert.Equal(before, File.ReadAllText(file));
    }

    [Fact]
    public void M1_EscapeOrMenuPausesWithTheMenuWhoseStickWrapsAndEscapeOrBackToGameResumes()
    {
        using var play = Stage(2);
        var events = play.Get<UnityEngine.EventSystems.EventSystem>("EventSystem");
        // Escape opens the menu, sets timeScale to 0 and selects the back-to-game button.
        play.Do("press Escape");
        Assert.NotNull(play.Obj("MenuCanvas"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("BtnBackGame", events.currentSelectedGameObject.name);
        float time = Time.time;
        // While paused, holding D moves nothing and Time.time stands still.
        play.Do("hold D 20");
        Assert.Equal((0f, time), (play.Pos("Player").x, Time.time));

        // Down moves to the back-to-title button, and another down wraps to the first button. Each
        // move logs the cursor sound.
        play.Do("press Vertical=-1");
        Assert.Equal("BtnBackTitle", events.currentSelectedGameObject.name);
        play.Do("wait 1", "press Vertical=-1");
        Assert.Equal("BtnBackGame", events.currentSelectedGameObject.name);
        Assert.Equal(2, Play.Count(play.Take(), "カーソルSE"));

        play.Do("press Escape");
        Assert.Null(play.Obj("MenuCanvas"));
        Assert.Equal(1, Time.timeScale);
        // The Menu button pauses as well, and Submit on the selected first button resumes.
        play.Do("press Menu");
        Assert.Equal(0, Time.timeScale);
        play.Do("press Submit"); // Back to game
        Assert.Null(play.Obj("MenuCanvas"));
        play.Do("hold D 10");
        Assert.InRange(play.Pos("Player").x, 0.9f, 1.1f);
    }

    [Fact]
    public void M2_BackToTitleFadesOnceToTheTitleAtNormalSpeed()
    {
        using var play = Stage(2);
        // Up from the first button wraps to the back-to-title button.
        play.Do("press Escape", "press Vertical=1");
        var back = play.Get<Button>("BtnBackTitle");
        // Submit restores timeScale 1 and closes the menu before the fade starts.
        play.Do("press Submit");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(play.Obj("MenuCanvas"));
        back.onClick.Invoke(); // a second click meanwhile
        Assert.Equal(1, Time.timeScale);
        var fade = Watch(play, 120, () => Engine.Live().Count(g => g.name == "FadeObj"));
        string said = string.Concat(fade.Select(f => f.said));
        // At most one fade object exists on any frame. By the end the title scene is loaded, no
        // fade object remains, the title BGM started once and no error was printed.
        Assert.All(fade, f => Assert.InRange(f.v, 0, 1));
        Assert.Equal("Mellazo_TitleScene", play.Scene);
        Assert.Equal(0, fade[^1].v);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, Play.Count(said, "[Audio] Play タイトルBGM"));
        Assert.DoesNotContain("[Error]", said);
    }
}
