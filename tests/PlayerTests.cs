/*
 * Drives stage 1's player and enemy through a Play host that takes scripted input commands, steps
 * frames and collects printed output, then checks positions, component state and logged sound
 * names. Each test builds its own host with Stage1, which discards the loading output with Take,
 * so later counts see only what the test's own commands caused. Small helpers read and place the
 * object named Player, record an object's x frame by frame, or bring the player to the caught
 * state that the escape tests start from. P tests cover player control and E tests cover the
 * enemy.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Callers own the returned host and dispose it with using. Without the Take call, sounds
    /// logged while loading would be added to each test's counts.
    /// </summary>
    static Play Stage1()
    {
        var play = new Play();
        play.Stage(1);
        play.Take();
        return play;
    }

    /// <summary>
    /// Each call looks the object up again by name instead of keeping a reference, so these helpers
    /// can be used across a stage restart.
    /// </summary>
    static Brimenix_PlayerAction Player(Play play) => play.Get<Brimenix_PlayerAction>("Player");
    static float X(Play play, string name = "Player") => play.Pos(name).x;
    static float Y(Play play) => play.Pos("Player").y;
    /// <summary>
    /// The default y of 0.8 is the ground height that the landing and restart asserts expect the
    /// player to rest at.
    /// </summary>
    static void Put(Play play, float x, float y = 0.8f) => play.Obj("Player").transform.position = new Vector3(x, y, 0);

    /// <summary>Runs the command n times and gives the object's x after each run.</summary>
    static float[] Track(Play play, string command, int n, string name = "Enemy") =>
        Enumerable.Range(0, n).Select(_ => { play.Do(command); return X(play, name); }).ToArray();

    /// <summary>Stands the player in front of the enemy, which sees it, chases, attacks and catches it.</summary>
    static void Caught(Play play)
    {
        // With the player at x 23, 70 frames cover the warning stop, the chase and the attack that
        // E2 times one by one. The assert makes a dependent test fail here if the catch no longer
        // happens.
        Put(play, 23);
        play.Do("wait 70");
        Assert.True(Player(play).InBucket);
    }

    [Fact]
    public void P1_KeysAndStickWalkAtMoveSpeedTurnTheSpriteAndStopWhenLetGo()
    {
        using var play = Stage1();
        var sprite = play.Get<SpriteRenderer>("Player");
        // Each tuple is an input and the x change expected over ten held frames. Fully pushing the
        // horizontal axis must move the player exactly like D.
        foreach (var (input, step) in new[] { ("D", 1f), ("A", -1f), ("Horizontal=1", 1f) })
        {
            // One held frame comes first, so the measured span starts with the player already
            // moving.
            play.Do($"hold {input} 1");
            float x = X(play);
            play.Do($"hold {input} 10");
            Assert.Equal(x + step, X(play), 3); // 5 units/s for 0.2 s
            // flipX is true while walking right and false while walking left.
            Assert.Equal(step > 0, sprite.flipX);
            // Two idle frames let the player come to rest before x is sampled. The next ten must
            // leave x unchanged to four decimals, so nothing drifts after release.
            play.Do("wait 2");
            x = X(play);
            play.Do("wait 10");
            Assert.Equal(x, X(play), 4);
        }
    }

    [Fact]
    public void P1_TheToeRayTiltsThePlayerToASlopeTurnedBelowZero()
    {
        using var play = Stage1();
        // A 1 by 0.5 box centred at x 1.2 and turned -10 degrees stands just ahead of the start,
        // so two frames of walking right bring the toe ray onto it.
        var slope = new GameObject("Slope");
        slope.AddComponent<BoxCollider2D>().size = new Vector2(1, 0.5f);
        slope.transform.position = new Vector3(1.2f, 0.25f, 0);
        slope.transform.rotation = Quaternion.Euler(0, 0, -10);
        play.Do("hold D 2");
        // Unity reports eulerAngles.z in the range 0 to 360, so a tilt of -10 degrees reads as
        // 350.
        Assert.Equal(350f, play.Obj("Player").transform.rotation.eulerAngles.z, 1);
    }

    [Fact]
    public void P1_StickBelowDeadZoneDoesNotMoveAndAPartialPushMovesInProportion()
    {
        using var play = Stage1();
        // An axis value of 0.1 held for 20 frames falls inside the dead zone. x stays 0 and the
        // sprite keeps its unflipped start state.
        play.Do("hold Horizontal=0.1 20");
        Assert.Equal(0f, X(play), 4);
        Assert.False(play.Get<SpriteRenderer>("Player").flipX);
        play.Do("hold Horizontal=0.5 1");
        float x = X(play);
        // Half a push over ten frames must give half of P1's one unit, 0.5, so speed scales
        // linearly with the axis.
        play.Do("hold Horizontal=0.5 10");
        Assert.Equal(x + 0.5f, X(play), 3);
        Assert.True(play.Get<SpriteRenderer>("Player").flipX);
    }

    [Fact]
    public void P2_SpaceWAndBtnAJumpFromTheGroundWithJumpAndLandingSounds()
    {
        using var play = Stage1();
        // All four rounds run on one host, and each starts where the previous landing left the
        // player.
        foreach (var presses in new[] { new[] { "press Space" }, new[] { "press W" }, new[] { "press BtnA" }, new[] { "press Space", "press Space" } })
        {
            play.Do(presses); // the last: a double tap on the ground, still one jump
            float top = 0;
            // Ninety single frames are enough to rise and land again, and top keeps the highest y
            // seen.
            for (int i = 0; i < 90; i++) { play.Frames(1); top = Mathf.Max(top, Y(play)); }
            // Take returns the output and clears it, so each round counts only its own sounds.
            var said = play.Take();
            Assert.Equal(1, Play.Count(said, "[Audio] PlayOneShot ジャンプSE"));
            Assert.Equal(1, Play.Count(said, "[Audio] PlayOneShot ジャンプ着地SE"));
            // The jump sound has to be logged before the landing sound.
            Assert.True(said.IndexOf("ジャンプSE") < said.IndexOf("ジャンプ着地SE"));
            Assert.InRange(top, 3f, 3.4f); // 7²/2g ≈ 2.4 above the start
            // Every round must end back at ground height, so the next round starts from the same
            // y.
            Assert.Equal(0.8f, Y(play), 2);
        }
    }

    [Fact]
    public void P2_NoJumpFromTheAirAndASlimeJumpsWithItsOwnSound()
    {
        using var play = Stage1();
        // The second Space, W and BtnA arrive 20 frames into the first jump, while the player is
        // in the air. Any of them starting a jump would make the count below 2.
        play.Do("press Space", "wait 20", "press Space", "press W", "press BtnA", "wait 20");
        Assert.True(Y(play) > 2f);
        play.Do("wait 60");
        Assert.Equal(1, Play.Count(play.Take(), "ジャンプSE"));
        // Press into the Slip floor's side and press jump while doing so; any jump started there
        // would raise the count above one.
        play.Do("hold D 25", "hold D Space 1", "hold D 15", "hold D Space 1", "hold D 25"); // against the Slip floor's side
        // Staying under 3.5 shows the Space presses made against the floor's side did not lift the
        // player over it.
        Assert.True(Y(play) < 3.5f);
        Assert.Equal(1, Play.Count(play.Take(), "ジャンプSE"));
        play.Do("wait 60", "press Mouse0", "wait 20");
        // 2.8 is the slime's resting height on top of the Slip floor, the same value P4 checks.
        Assert.Equal(2.8f, Y(play), 2); // on the Slip floor
        play.Do("press Space", "wait 20");
        Assert.True(Y(play) > 3.5f);
        // A slime's jump logs its own sound name instead of the human jump sound.
        Assert.Contains("[Audio] PlayOneShot スライムジャンプ", play.Take());
    }

    [Fact]
    public void P3_Mouse0AndBtnBTurnSlimeAndBackWithSoundsColliderMaterialAndLabel()
    {
        using var play = Stage1();
        var body = play.Get<Rigidbody2D>("Player");
        var col = play.Get<CapsuleCollider2D>("Player");
        // Play.Field reads the private label field of the player component, the text that shows
        // the current form.
        var label = Play.Field<Text>(Player(play), "txt_Mode");
        play.Do("press Mouse0", "wait 20");
        Assert.Contains("[Audio] PlayOneShot スライム化SE", play.Take());
        Assert.True(Player(play).IsSlime);
        // The slime capsule is shorter and shifted down, so its bottom stays where the human's
        // was. Worked: -0.5 - 0.6/2 = -0.8, and 0 - 1.6/2 = -0.8.
        Assert.Equal((new Vector2(0.8f, 0.6f), new Vector2(0, -0.5f)), (col.size, col.offset));
        Assert.Equal("SlimeMaterial", body.sharedMaterial.name);
        Assert.Equal("Slime", label.text);
        // y is still 0.8, so changing the collider did not move the transform.
        Assert.Equal(0.8f, Y(play), 2);
        play.Do("press BtnB", "wait 20");
        Assert.Contains("[Audio] PlayOneShot ヒト化SE", play.Take());
        Assert.False(Player(play).IsSlime);
        Assert.Equal((new Vector2(0.8f, 1.6f), Vector2.zero), (col.size, col.offset));
        // Human form has no physics material at all, so sharedMaterial is null.
        Assert.Null(body.sharedMaterial);
        Assert.Equal("Human", label.text);
    }

    [Fact]
    public void P3_APressDuringTheChangeAnimationIsIgnored()
    {
        using var play = Stage1();
        // All three presses arrive before the change animation ends. The first starts the slime
        // change and the next two are dropped.
        play.Do("press Mouse0", "press BtnB", "press Mouse0");
        Assert.True(Player(play).IsSlime);
        // After ten frames the animation is over and BtnB changes back. Each change sound must
        // appear exactly once in the whole sequence.
        play.Do("wait 10", "press BtnB");
        var said = play.Take();
        Assert.Equal((1, 1), (Play.Count(said, "スライム化SE"), Play.Count(said, "ヒト化SE")));
        Assert.False(Player(play).IsSlime);
    }

    [Fact]
    public void P4_SlimeSlidesWithDecayingSpeedThenPassesTheSlipFloorUpAndDown()
    {
        using var play = Stage1();
        var floor = play.Get<BoxCollider2D>("SlipFloor");
        // Thirty frames of walking build up speed, then Mouse0 turns the player into a slime while
        // D is still held.
        play.Do("hold D 30", "hold D Mouse0 1");
        var xs = Track(play, "wait 1", 60, "Player");
        // Step(i) is the x moved between recorded frames i and i+1.
        float Step(int i) => xs[i + 1] - xs[i];
        // Steps must shrink from frame 0 to 20 to 40 while staying positive, so the slide decays
        // gradually instead of stopping at once.
        Assert.True(Step(0) > 0.09f && Step(20) < Step(0) && Step(40) < Step(20) && Step(40) > 0);
        Assert.Equal(0f, Step(58), 4);
        Assert.InRange(xs[59], 4.5f, 7.5f); // right under the Slip floor
        play.Do("press Space", "wait 60");
        Assert.Equal(2.8f, Y(play), 2); // through from below, standing on its top (y 2)
        // Once the slime is through, the floor is solid again. That is why the slime keeps
        // standing on it during the 20 frames that follow.
        Assert.False(floor.isTrigger);
        play.Do("wait 20");
        Assert.Equal(2.8f, Y(play), 2);
        // Holding S for five frames drops the slime back through the floor to the ground height of
        // 0.8.
        play.Do("hold S 5", "wait 40");
        Assert.Equal(0.8f, Y(play), 2);
        play.Do("wait 10");
        // Ten frames after the downward pass, the floor has to be solid again.
        Assert.False(floor.isTrigger);
    }

    [Fact]
    public void P5_AHumanFallingDamagedHeightDiesAndTheStageStartsAgain()
    {
        using var play = Stage1();
        // From x 30, walking right for 30 frames takes the human off a drop.
        Put(play, 30);
        play.Do("hold D 30", "wait 50");
        // The landing at -4.2 alone causes one game-over sound and creates the fade object.
        Assert.Equal(-4.2f, Y(play), 2);
        Assert.Equal(1, Play.Count(play.Take(), "[Audio] PlayOneShot ゲームオーバーSE"));
        Assert.NotNull(play.Obj("FadeObj"));
        float x = X(play);
        play.Do("hold A 10");
        Assert.Equal(x, X(play)); // no control once dead
        play.Do("wait 60");
        Assert.Equal("Stage1", play.Scene);
        // After 60 frames the stage has been loaded again. The player is back at the start and the
        // enemy is back in its start range, 20 to 22.
        Assert.Equal(new Vector3(0, 0.8f, 0), play.Pos("Player"));
        Assert.InRange(X(play, "Enemy"), 20f, 22f);
        play.Do("hold D 11");
        // Eleven held frames from rest give exactly one unit, matching P1, where the first held
        // frame is measured apart from the next ten.
        Assert.Equal(1f, X(play), 2);
    }

    [Fact]
    public void P5_ASlimeSurvivesThatDropButNotFallingBelowDeadHeight()
    {
        using var play = Stage1();
        Put(play, 30);
        // The slime change happens during the walk off the edge, so the slime falls the same drop
        // the human died from.
        play.Do("hold D 10", "hold D Mouse0 1", "wait 80");
        Assert.Equal((true, -4.2f), (Player(play).IsSlime, Y(play)));
        Assert.DoesNotContain("ゲームオーバーSE", play.Take());
        // Back in human form, walk 75 more frames right, turn slime and fall into a deeper drop.
        // After 60 frames the slime is still between -5 and -9.9 and no game over has happened
        // yet.
        play.Do("press Mouse0", "wait 20", "hold D 75", "hold D Mouse0 1", "wait 60");
        Assert.True(Player(play).IsSlime);
        Assert.InRange(Y(play), -9.9f, -5f);
        Assert.DoesNotContain("ゲームオーバーSE", play.Take());
        // Twenty more frames carry it below the dead height, which ends the game even for a slime.
        play.Do("wait 20");
        Assert.Contains("ゲームオーバーSE", play.Take());
        play.Do("wait 60");
        Assert.Equal(new Vector3(0, 0.8f, 0), play.Pos("Player"));
    }

    [Fact]
    public void P6_CameraFollowsAtItsDepthAndMouse1OrTheRightStickShiftItUpToSize()
    {
        using var play = Stage1();
        // Shift is the camera's offset from the player, and its z of -10 is the camera depth.
        Vector3 Shift() => play.Pos("Main Camera") - play.Pos("Player");
        // Mouse X without Mouse1 held must not move the camera off the player.
        play.Do("hold D 20", "hold \"Mouse X=3\" 5");
        Assert.Equal(new Vector3(0, 0, -10), Shift());
        // With Mouse1 held, two frames of Mouse X at 3 shift the camera 1.2 units.
        play.Do("hold Mouse1 \"Mouse X=3\" 2");
        Assert.Equal(1.2f, Shift().x, 3);
        // Pushed longer in two directions, the shift is capped at a length of 2 in the x-y plane,
        // and a negative Mouse Y moves it down.
        play.Do("hold Mouse1 \"Mouse X=3\" \"Mouse Y=-3\" 10");
        Assert.Equal(2f, ((Vector2)Shift()).magnitude, 3);
        Assert.True(Shift().y < 0);
        // One frame after Mouse1 is released, the camera is back on the player.
        play.Do("wait 1");
        Assert.Equal(new Vector3(0, 0, -10), Shift());
        // The right stick shifts the camera without Mouse1. A full left push for 30 frames reaches
        // the cap of 2.
        play.Do("hold HorizontalR=-1 30");
        Assert.Equal(new Vector3(-2, 0, -10), Shift());
        // With only 0.05 held on the vertical stick, the horizontal stick is at rest and the
        // camera is centred on the player again.
        play.Do("hold VerticalR=0.05 1");
        Assert.Equal(new Vector3(0, 0, -10), Shift());
    }

    [Fact]
    public void E1_EnemyWalksStopsAtTheCliffWaitsTurnsAndWalksBack()
    {
        using var play = Stage1();
        // Records the enemy's x for 260 frames from stage start, with no player input.
        var xs = Track(play, "wait 1", 260);
        // 0.4 units over ten frames is speed 2 when each frame lasts 0.02 s.
        Assert.Equal(0.4f, xs[60] - xs[50], 3); // speed 2
        float end = xs.Max();
        Assert.InRange(end, 25f, 25.3f); // its box meets the cliff at 26
        // The count of frames spent at the furthest x measures the wait at the cliff. 48 to 53
        // frames is about 50 frames at 0.02 s each.
        Assert.InRange(xs.Count(x => x == end), 48, 53); // IntervalTime 1 s
        // After turning, the enemy walks left at the same speed.
        Assert.Equal(-0.4f, xs[259] - xs[249], 3);
        Assert.True(play.Obj("Enemy").transform.right.x < 0);
        // The search zone now lies to the enemy's left, so it turned along with the enemy.
        Assert.True(X(play, "SearchZone") < X(play, "Enemy"));
        Assert.DoesNotContain("バケツSE", play.Take());
    }

    [Fact]
    public void E2_EnemySeesThePlayerWarnsChasesFasterAttacksAndCatches()
    {
        using var play = Stage1();
        Put(play, 23);
        var xs = Track(play, "wait 1", 40);
        // The enemy's x stays the same from recorded frame 2 to frame 20 while it warns.
        Assert.Equal(xs[2], xs[20]); // warning: stopped for 0.5 s
        Assert.Equal(0.4f, xs[34] - xs[29], 3); // chasing at 2 × 2
        // The attack logs this sound once, before the catch.
        Assert.Equal(1, Play.Count(play.Take(), "[Audio] PlayOneShot バケツSE"));
        Assert.False(Player(play).InBucket);
        // Thirty more frames finish the attack and the catch. The catch hides the player's sprite
        // and turns the player into a slime.
        play.Do("wait 30");
        Assert.True(Player(play).InBucket);
        Assert.False(play.Get<SpriteRenderer>("Player").enabled);
        Assert.True(Player(play).IsSlime);
    }

    [Fact]
    public void E2_APlayerOutOfReachWhenTheAttackEndsIsNotCaughtAndLeavingTheSearchZoneEndsTheChase()
    {
        using (var play = Stage1())
        {
            // The player is attacked within 40 frames, then walks right out of reach before the
            // attack ends.
            Put(play, 23);
            play.Do("wait 40", "hold D 10", "wait 20");
            Assert.False(Player(play).InBucket);
            Assert.True(X(play, "Enemy") > 21.4f); // the chase goes on
        }
        using (var play = Stage1())
        {
            // Starting at 24.3, the player keeps walking right and leaves the search zone while
            // the enemy's x is recorded each frame.
            Put(play, 24.3f);
            play.Do("wait 8");
            var xs = Track(play, "hold D 1", 50);
            // steps holds the enemy's x change for each frame.
            var steps = xs.Zip(xs.Skip(1), (a, b) => b - a).ToArray();
            // The largest step, 0.08, is chase speed 4 when each frame lasts 0.02 s.
            Assert.Equal(0.08f, steps.Max(), 3);
            Assert.Equal(0.04f, steps[^1], 3); // back to walking at 2
            Assert.False(Player(play).InBucket);
        }
    }

    [Fact]
    public void E3_FivePressesFreeThePlayerAndStunTheEnemyBlinkingThenItWalksAtItsSpeed()
    {
        using var play = Stage1();
        Caught(play);
        // Five alternating presses of D and A free the player, because movement keys also count as
        // escape presses.
        play.Do("press D", "press A", "press D", "press A", "press D");
        Assert.False(Player(play).InBucket);
        Assert.True(play.Get<SpriteRenderer>("Player").enabled);
        var enemy = play.Get<SpriteRenderer>("Enemy");
        float x = X(play, "Enemy");
        int hidden = 0;
        // For 140 frames the stunned enemy stays in place. Counting the frames where its sprite is
        // disabled shows that it blinked.
        for (int i = 0; i < 140; i++) { play.Frames(1); if (!enemy.enabled) hidden++; }
        Assert.Equal(x, X(play, "Enemy"));
        Assert.InRange(hidden, 20, 35);
        play.Do("wait 10");
        // Eleven recorded x values span ten frames. A span of 0.4 means walking speed 2 again.
        var xs = Track(play, "wait 1", 11);
        Assert.Equal(0.4f, xs[10] - xs[0], 3);
        Assert.True(enemy.enabled);
        // Escaping in time avoids game over.
        Assert.DoesNotContain("ゲームオーバーSE", play.Take());
    }

    [Fact]
    public void E3_AHeldStickCountsOnceEachDirectionCountsAndTooSlowKills()
    {
        using (var play = Stage1())
        {
            Caught(play);
            // Holding the stick right for 20 frames counts as one press, and left, up and down
            // each count once, for four presses in total. That is one short of release.
            play.Do("hold Horizontal=1 20", "press Horizontal=-1", "press Vertical=1", "press Vertical=-1");
            Assert.True(Player(play).InBucket);
            play.Do("press Horizontal=1");
            Assert.False(Player(play).InBucket);
        }
        using (var play = Stage1())
        {
            Caught(play);
            // Four presses, then 140 frames of waiting, let the escape time run out. This ends in
            // game over and a restart that shows the player's sprite again.
            play.Do("press D", "press A", "press D", "press A", "wait 140");
            Assert.Contains("[Audio] PlayOneShot ゲームオーバーSE", play.Take());
            play.Do("wait 60");
            Assert.Equal(new Vector3(0, 0.8f, 0), play.Pos("Player"));
            Assert.True(play.Get<SpriteRenderer>("Player").enabled);
        }
    }
}
