/*
 * Tests the stage select scene, reached from the title by Submit and 110 frames. Cards gathers
 * every live object carrying a SelStageAction, in Engine.Live order, and the asserts treat that
 * order as stage order. The checks cover locks from saved progress, the centred card's scale and
 * name fade, stick scrolling and its repeat timing, and starting a stage.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectTests
{
    static Play Select()
    {
        var play = new Play();
        // 110 frames let the scene change and fade finish, and Take discards everything printed so
        // far.
        play.Do("press Submit", "wait 110");
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        play.Take();
        return play;
    }

    static SelStageAction[] Cards() =>
        Engine.Live().Select(g => g.GetComponent<SelStageAction>()).Where(c => c != null).ToArray();

    static string Background(Play play) => play.Get<Image>("StageImage").sprite.name;

    [Fact]
    public void S1_ACardPerStageLockedPastProgressWithTheCentreLargest()
    {
        using var play = Select();
        var cards = Cards();
        Assert.Equal(new[] { "ステージ1", "ステージ2", "ステージ3", "ステージ4", "ステージ5" }, cards.Select(c => Play.Field<Text>(c, "txtStageName").text));
        Assert.Equal(new[] { false, true, true, true, true }, cards.Select(c => c.IsLocked));
        Assert.Equal(new[] { false, true, true, true, true }, cards.Select(c => Play.Field<Image>(c, "imgLock").gameObject.activeSelf));
        // A locked card's image is darkened to red 0.5.
        Assert.Equal(0.5f, Play.Field<Image>(cards[1], "imgStage").color.r);
        Assert.Equal("Stage2", Play.Field<Image>(cards[1], "imgStage").sprite.name);
        Assert.True(cards[0].transform.localScale.x > cards[1].transform.localScale.x);
        // Only the centred card shows its name, with alpha 1 against 0.
        Assert.Equal((1f, 0f), (Play.Field<Text>(cards[0], "txtStageName").color.a, Play.Field<Text>(cards[1], "txtStageName").color.a));
        Assert.Equal("Stage1", Background(play));
    }

    [Fact]
    public void S2_TheStickScrollsOneCardAPushAndTheBackgroundFollowsWhenTheScrollEnds()
    {
        using var play = Select();
        // A left push at the first card is refused without a sound. The right push scrolls once,
        // so exactly one cursor sound is logged.
        play.Do("hold Horizontal=-1 3", "wait 1", "hold Horizontal=1 3");
        Assert.Equal(1, Play.Count(play.Take(), "カーソルSE"));
        Assert.Equal("Stage1", Background(play));
        play.Do("wait 20");
        // After the scroll the card row sits 800 to the left, and only then does the background
        // change.
        Assert.Equal(-800f, play.Obj("Stages").transform.localPosition.x, 1);
        Assert.Equal("Stage2", Background(play));
        Assert.True(Cards()[1].transform.localScale.x > Cards()[0].transform.localScale.x);
    }

    [Fact]
    public void S2_AHeldStickRepeatsAfterHalfASecondThenAfterPointThreeThenEveryPointOneTwoAndStopsAtTheEnd()
    {
        using var play = Select();
        var moves = new System.Collections.Generic.List<int>();
        // Input.SetAxis keeps the stick pushed outside the Do commands, so every frame sees it.
        Input.SetAxis("Horizontal", 1);
        for (int i = 0; i < 80; i++)
        {
            play.Frames(1);
            if (play.Take().Contains("カーソルSE")) moves.Add(i);
        }
        Input.SetAxis("Horizontal", 0);
        // The gaps of 25, 15 and 6 frames are 0.5, 0.3 and 0.12 s when each frame lasts 0.02 s.
        // The fourth move reaches the last card, so no fifth move follows.
        Assert.Equal(4, moves.Count);
        Assert.InRange(moves[1] - moves[0], 25, 26);
        Assert.InRange(moves[2] - moves[1], 15, 16);
        Assert.InRange(moves[3] - moves[2], 6, 7);
        Assert.Equal("Stage5", Background(play));
    }

    [Fact]
    public void S3_LockedCardsAndScrollingRefuseThenAnUnlockedCardStartsItsStage()
    {
        using var play = Select();
        // Return pressed during a scroll is ignored, and Return on the locked second card is
        // refused. No decision sound is logged and the scene stays.
        play.Do("hold Horizontal=1 Return 1", "wait 20", "press Return", "wait 5");
        Assert.DoesNotContain("決定SE", play.Out);
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        // Back on card 1, BtnA is accepted and the sound manager's volume drops below 0.6 during
        // the transition. Stage 1 then plays its BGM at 0.80.
        play.Do("hold Horizontal=-1 1", "wait 20", "press BtnA", "wait 10");
        Assert.Contains("決定SE", play.Out);
        Assert.True(play.Get<AudioSource>("SoundManager").volume < 0.6f);
        play.Do("wait 100");
        Assert.Equal("Stage1", play.Scene);
        Assert.Contains("[Audio] Play プレイBGM 0.80", play.Out);
    }
}
