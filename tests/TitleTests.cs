/*
 * Tests the title scene: BGM volume from the saved volumes, menu wrapping, the logo's scale range
 * and the scrolling background. It also covers starting, settings that persist to the next host,
 * quitting and the F11 toggle.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    static string Selected(Play play) => play.Get<EventSystem>("EventSystem").currentSelectedGameObject.name;

    [Fact]
    public void T1_TitlePlaysBgmAtSavedVolumesSelectsStartAndTheStickWrapsTheSelection()
    {
        // The expected BGM volume is the product 0.5 × 0.8 = 0.40.
        using var play = new Play(Play.SaveFile("{\"process\":0,\"mastorVolume\":0.5,\"bgmVolume\":0.8,\"seVolume\":1}"));
        Assert.Contains("[Audio] Play タイトルBGM 0.40", play.Take());
        Assert.Equal("BtnStart", Selected(play));
        var order = new System.Collections.Generic.List<string>();
        // Three downs from BtnStart go to Setting, then Quit, then wrap back to Start, and an up
        // wraps back to Quit.
        foreach (var dir in new[] { "-1", "-1", "-1", "1" })
        {
            play.Do("hold Vertical=" + dir + " 1", "wait 1");
            order.Add(Selected(play));
        }
        Assert.Equal(new[] { "BtnSetting", "BtnQuit", "BtnStart", "BtnQuit" }, order);
        Assert.Equal(4, Play.Count(play.Out, "[Audio] PlayOneShot カーソルSE 0.25"));

        var logo = play.Get<TItleLogoAction>("Logo");
        // Setting the private startScale and endScale to 2 and 3 makes the logo's pulse range
        // known. Over 120 frames the scale must reach both ends.
        Play.Set(logo, "startScale", 2f);
        Play.Set(logo, "endScale", 3f);
        float min = 9, max = 0;
        for (int i = 0; i < 120; i++)
        {
            play.Frames(1);
            min = Mathf.Min(min, logo.transform.localScale.x);
            max = Mathf.Max(max, logo.transform.localScale.x);
        }
        Assert.InRange(min, 2f, 2.05f);
        Assert.InRange(max, 2.95f, 3f);
        // By then the background's texture offset has moved right.
        Assert.True(play.Get<SpriteRenderer>("BackGround").material.mainTextureOffset.x > 0);
    }

    [Fact]
    public void T2_StartFadesToTheStageSelectOnceAndUncoversIt()
    {
        using var play = new Play();
        play.Take();
        // Submit and a click on BtnStart in one call start only one transition, so one decision
        // sound is logged.
        play.Do("press Submit", "click BtnStart", "wait 25");
        Assert.Equal(1, Play.Count(play.Out, "決定SE"));
        // Partway through, the fade material's _Alpha lies between 0.3 and 0.8.
        Assert.InRange(play.Get<Image>("FadeObj").material.GetFloat("_Alpha"), 0.3f, 0.8f);
        play.Do("wait 30");
        Assert.Equal("Mellazo_StageSelectScene", play.Scene);
        // After the scene change the fade object remains while it uncovers the scene. It is gone
        // 60 frames later, with FadeNow false.
        Assert.NotNull(play.Obj("FadeObj"));
        play.Do("wait 60");
        Assert.Null(play.Obj("FadeObj"));
        Assert.False(FadeManager.Instance.FadeNow);
    }

    [Fact]
    public void T3_SettingsMoveSaveAndComeBackAtTheNextStart()
    {
        string dir;
        using (var play = new Play())
        {
            dir = play.Dir;
            // One down reaches Setting, and Submit opens the settings canvas with the master
            // slider selected.
            play.Do("hold Vertical=-1 1", "wait 1", "press Submit");
            Assert.True(play.Obj("SettingCanvas").activeSelf);
            Assert.Equal("SliderMaster", Selected(play));
            var order = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 5; i++)
            {
                play.Do("hold Vertical=-1 1", "wait 1");
                order.Add(Selected(play));
            }
            Assert.Equal(new[] { "SliderBgm", "SliderSe", "BtnSave", "SliderMaster", "SliderBgm" }, order);
            // Two left pushes lower the BGM slider from its default of 1 to 0.8, and the sound
            // manager's volume follows.
            play.Do("hold Horizontal=-1 1", "wait 1", "hold Horizontal=-1 1");
            Assert.Equal(0.8f, play.Get<Slider>("SliderBgm").value, 3);
            Assert.Equal(0.8f, play.Get<AudioSource>("SoundManager").volume, 3);
            play.Take();
            // From SliderBgm, two ups wrap through SliderMaster to BtnSave. Its Submit logs the
            // decision sound, closes the canvas and writes the file.
            play.Do("slider SliderMaster 0.5", "hold Vertical=1 1", "wait 1", "hold Vertical=1 1", "wait 1", "press Submit");
            Assert.Contains("決定SE", play.Out);
            Assert.Null(play.Obj("SettingCanvas"));
            Assert.True(File.Exists(Path.Combine(dir, "SaveData.json")));
            // Opening settings again selects the master slider first.
            play.Do("press Submit", "wait 3");
            Assert.Equal("SliderMaster", Selected(play));
        }
        using (var again = new Play(dir))
        {
            // The new host plays the title BGM at 0.5 × 0.8, and the sliders show the saved
            // values.
            Assert.Contains("[Audio] Play タイトルBGM 0.40", again.Out);
            again.Do("hold Vertical=-1 1", "wait 1", "press Submit");
            Assert.Equal(0.5f, again.Get<Slider>("SliderMaster").value, 3);
            Assert.Equal(0.8f, again.Get<Slider>("SliderBgm").value, 3);
        }
    }

    [Fact]
    public void T4_QuitEndsTheProgram()
    {
        using var play = new Play();
        // Up from Start wraps to Quit, and Submit there requests the application to quit.
        play.Do("hold Vertical=1 1", "wait 1", "press Submit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void X1_F11TogglesFullScreenAndTheInspectorWindowSize()
    {
        using var play = new Play();
        // The private width and height set the window size. F11 goes full screen and hides the
        // cursor, and a second F11 returns to 1280 by 720 with the cursor shown.
        Play.Set(SystemCtrl.Instance, "width", (ushort)1280);
        Play.Set(SystemCtrl.Instance, "height", (ushort)720);
        play.Do("press F11");
        Assert.True(Screen.fullScreen);
        Assert.False(Cursor.visible);
        play.Do("press F11");
        Assert.Equal((false, 1280, 720, true), (Screen.fullScreen, Screen.width, Screen.height, Cursor.visible));
    }
}
