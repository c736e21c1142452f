using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectTests
{
    static Play Select()
    {
        var play = new Play();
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
        Assert.Equal(new[] { "ステージ1", "ステージ2" }, cards.Select(c => Play.Field<Text>(c, "txtStageName").text));
        Assert.Equal(new[] { false, true }, cards.Select(c => c.IsLocked));
        Assert.Equal(new[] { false, true }, cards.Select(c => Play.Field<Image>(c, "imgLock").gameObject.activeSelf));
        Assert.Equal(0.5f, Play.Field<Image>(cards[1], "imgStage").color.r);
        Assert.Equal("Stage2", Play.Field<Image>(cards[1], "imgStage").sprite.name);
        Assert.True(cards[0].transform.localScale.x > cards[1].transform.localScale.x);
        Assert.Equal((1f, 0f), (Play.Field<Text>(cards[0], "txtStageName").color.a, Play.Field<Text>(cards[1], "txtStageName").color.a));
        Assert.Equal("Stage1", Background(play));
    }

    [Fact]
    public void S2_TheStickScrollsOneCardAPushStopsAtTheEndsAndTheBackgroundFollowsWhenItEnds()
    {
        using var play = Select();
        play.Do("hold Horizontal=1 3");
        Assert.Equal("Stage1", Background(play));
        play.Do("wait 20");
        Assert.Equal(-800f, play.Obj("Stages").transform.localPosition.x, 1);
        Assert.Equal("Stage2", Background(play));
        play.Do("hold Horizontal=1 40");
        Assert.Equal(1, Play.Count(play.Take(), "カーソルSE"));
        Assert.Equal(-800f, play.Obj("Stages").transform.localPosition.x, 1);
        Assert.True(Cards()[1].transform.localScale.x > Cards()[0].transform.localScale.x);
    }

    [Fact]
    public void S3_LockedCardsAndScrollingRefuseThenAnUnlockedCardStartsItsStage()
    {
        using var play = Select();
        play.Do("hold Horizontal=1 Return 1", "wait 20", "press Return", "wait 5");
        Assert.DoesNotContain("決定SE", play.Out);
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        play.Do("hold Horizontal=-1 1", "wait 20", "press BtnA", "wait 10");
        Assert.Contains("決定SE", play.Out);
        Assert.True(play.Get<AudioSource>("SoundManager").volume < 0.6f);
        play.Do("wait 100");
        Assert.Equal("Stage1", play.Scene);
        Assert.Contains("[Audio] Play プレイBGM 0.80", play.Out);
    }
}
