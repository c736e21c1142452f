/*
 * Drives the fade and sound managers through a fresh Play host and checks only what they leave
 * behind: the FadeObj overlay's alpha, animator time or material value, the active scene name, and
 * the log and [Audio] lines captured from the console. Each test opens its own Play with a using
 * declaration, so disposal puts the console back and resets the engine before the next test.
 * Frames advances the game and Take empties the captured output, so later checks count only what
 * the following calls print.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ManagerTests
{
    [Fact]
    public void X2_EveryFadeFormCoversAndUncovers()
    {
        using var play = new Play();
        var fade = FadeManager.Instance;
        fade.FadeOut(Color.black, 0.2f);
        play.Frames(15);
        Assert.True(play.Get<Image>("FadeObj").color.a >= 1);
        fade.FadeIn(0.2f);
        play.Frames(15);
        // Once uncovered, the overlay object must be gone, not merely transparent.
        Assert.Null(play.Obj("FadeObj"));

        fade.AnimFadeOut("Fade", 2);
        play.Frames(30);
        Assert.True(play.Get<Animator>("FadeObj").GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
        Assert.False(fade.FadeNow);
        fade.AnimFadeIn(2);
        play.Frames(30);
        Assert.Null(play.Obj("FadeObj"));

        // A duration of 0 must finish within a single frame: the overlay's material reads _Alpha
        // exactly 1, and the matching fade-in removes it one frame later.
        fade.TransitionFadeOut("Fade", Color.black, 0);
        play.Frames(1);
        Assert.Equal(1f, play.Get<Image>("FadeObj").material.GetFloat("_Alpha"));
        fade.TransitionFadeIn(0);
        play.Frames(1);
        Assert.Null(play.Obj("FadeObj"));

        // The first 15 frames must cover and load the scene; the next 15 must uncover it and
        // remove the overlay.
        fade.FadeChangeScene(0.2f, Color.black, "Mellazo_StageSelectScene");
        play.Frames(15);
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        play.Frames(15);
        Assert.Null(play.Obj("FadeObj"));
        fade.AnimFadeChangeScene("Fade", 4, "Mellazo_TitleScene");
        play.Frames(20);
        Assert.Equal("Mellazo_TitleScene", play.Scene);
        play.Frames(20);
        Assert.Null(play.Obj("FadeObj"));
        Assert.DoesNotContain("[Error]", play.Out);

        // A manager that is not kept across loads still uncovers the next scene.
        Play.Set(fade, "isDontDestroy", false);
        SceneManager.MoveGameObjectToScene(fade.gameObject, SceneManager.GetActiveScene());
        fade.TransitionChangeScene("Fade", Color.black, 0.2f, "Mellazo_StageSelectScene");
        play.Frames(30);
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        Assert.Null(play.Obj("FadeObj"));
        Assert.False(FadeManager.Instance.FadeNow);
    }

    [Fact]
    public void X2_AFadeIsRefusedWhileCoveredWhileFadingOrNamingNoKnownFade()
    {
        using var play = new Play();
        var fade = FadeManager.Instance;
        // Clears the startup output so the counts below concern only these three calls: the FadeIn
        // logs the first message once, and the two names with no known fade log the second message
        // twice.
        play.Take();
        fade.FadeIn();
        fade.AnimFadeOut("Nothing");
        fade.TransitionChangeScene("Nothing", Color.black, 1, "Mellazo_StageSelectScene");
        Assert.Equal(1, Play.Count(play.Out, "フェイドアウトされていない為"));
        Assert.Equal(2, Play.Count(play.Take(), "フェード用オブジェクトが見つかりませんでした"));
        Assert.False(fade.FadeNow);
        Assert.Null(play.Obj("FadeObj"));

        fade.FadeOut(Color.black, 0.2f);
        fade.FadeIn();
        // A FadeIn while the fade-out still runs is refused with a message.
        Assert.Contains("フェイド中の為", play.Take());
        play.Frames(15);
        // After full cover, a further fade-out and a scene-change fade are both refused, so 60
        // frames later the title scene and the opaque overlay remain.
        fade.TransitionFadeOut("Fade", Color.black);
        fade.FadeChangeScene(1, Color.black, "Mellazo_StageSelectScene");
        Assert.Contains("既にフェイドアウトされている為", play.Out);
        play.Frames(60);
        Assert.Equal("Mellazo_TitleScene", play.Scene);
        Assert.True(play.Get<Image>("FadeObj").color.a >= 1);
    }

    [Fact]
    public void X3_LoudnessIsClipTimesKindTimesMasterAndTheBgmFadesInAndOut()
    {
        using var play = new Play();
        var sound = SoundManager.Instance;
        var bgm = play.Get<AudioSource>("SoundManager");
        // Worked loudness: master 0.5 with BGM 0.5 and SE 0.5 gives the first SE 1 × 0.5 × 0.5 =
        // 0.25, and after its clip volume is set to 0.4 it gives 0.4 × 0.5 × 0.5 = 0.10.
        sound.SetMasterVolume(0.5f);
        Assert.Equal(0.5f, bgm.volume, 3);
        sound.SetBgmVolume(0.5f);
        sound.SetSeVolume(0.5f);
        play.Take();
        sound.PlaySe("決定SE");
        sound.SetVolume("決定SE", 0.4f);
        sound.PlaySe("決定SE");
        Assert.Contains("PlayOneShot 決定SE 0.25", play.Out);
        Assert.Contains("PlayOneShot 決定SE 0.10", play.Out);

        // The one-second fade-in must still be rising at 0.1 after 25 frames and at 0.2 after 55,
        // below the full 0.25.
        sound.PlayBgm("プレイBGM", 1f);
        play.Frames(25);
        Assert.Equal(0.1f, bgm.volume, 2);
        play.Frames(30);
        Assert.Equal(0.2f, bgm.volume, 2);
        sound.StopBgm(0.5f);
        play.Frames(30);
        Assert.False(bgm.isPlaying);
        Assert.Contains("Stop プレイBGM", play.Out);

        // A BGM started while a fade-out still runs keeps playing at its full volume.
        sound.PlayBgm("プレイBGM");
        sound.StopBgm(0.5f);
        play.Frames(10);
        sound.PlayBgm("タイトルBGM");
        play.Frames(30);
        Assert.True(bgm.isPlaying);
        Assert.Equal(0.25f, bgm.volume, 2);
    }

    [Fact]
    public void X3_AnUnknownSoundNameLogsAnErrorAndPlaysNothing()
    {
        using var play = new Play();
        var sound = SoundManager.Instance;
        play.Take();
        sound.PlaySe("無い音");
        sound.PlayBgm("無い曲");
        sound.SetVolume("無い音", 1);
        var output = play.Out;
        Assert.Equal(3, Play.Count(output, "[Error]"));
        Assert.DoesNotContain("[Audio]", output);
        // Each of the three calls logs one error; the BGM source keeps the title BGM it already
        // held.
        Assert.Equal("タイトルBGM", play.Get<AudioSource>("SoundManager").clip.name);
    }
}
