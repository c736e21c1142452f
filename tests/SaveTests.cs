/*
 * Checks save data across three hosts sharing one directory. With no file the defaults hold,
 * values written by the save methods are read back by the next host, and after DataInit the third
 * host reads the defaults again.
 */
using System.IO;
using Xunit;

public class SaveTests
{
    [Fact]
    public void X4_DefaultsFirstThenSavedProgressAndVolumesReadBackAtTheNextStart()
    {
        string dir;
        using (var play = new Play())
        {
            dir = play.Dir;
            var save = SaveManager.Instance;
            Assert.False(File.Exists(Path.Combine(dir, "SaveData.json")));
            Assert.Equal(0, save.saveData.process);
            Assert.Equal(1f, save.saveData.bgmVolume);
            save.ProcessDataSave(1);
            save.VolumeDataSave(0.5f, 0.25f, 0.75f);
        }
        // Passing dir makes this host start from the file that the first host wrote.
        using (var play = new Play(dir))
        {
            var data = SaveManager.Instance.saveData;
            Assert.Equal((1, 0.5f, 0.25f, 0.75f), (data.process, data.mastorVolume, data.bgmVolume, data.seVolume));
            SaveManager.Instance.DataInit();
        }
        using (var play = new Play(dir))
            Assert.Equal((0, 1f), (SaveManager.Instance.saveData.process, SaveManager.Instance.saveData.seVolume));
    }
}
