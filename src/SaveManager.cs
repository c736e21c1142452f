/*
 * Keeps one SaveData record of progress and three volume levels and persists it as a single Base64
 * line of its JSON, stored under Application.dataPath. A SaveManager object is created before the
 * first scene loads, and its Awake reads any existing file, so saveData holds the stored values
 * from the start. Each save method updates fields in memory and then rewrites the whole file from
 * the full record.
 */
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The field initializers (progress 0, all volumes 1) are the values a new or reset record holds.
/// </summary>
[System.Serializable]
public class SaveData
{
    public int process = 0;
    public float mastorVolume = 1;
    public float bgmVolume = 1;
    public float seVolume = 1;

}

public class SaveManager : SingletonMonoBehaviour<SaveManager>
{
    /// <summary>
    /// セーブファイル名
    /// </summary>
    string filename = "SaveData.json";
    /// <summary>
    /// ファイルパス
    /// </summary>
    string filePath;
    /// <summary>
    /// ファイルエンコード
    /// </summary>
    Encoding encoding;
    /// <summary>
    /// セーブデータ
    /// </summary>
    [HideInInspector]
    public SaveData saveData;

    // Awakeメソッドを使わずに初期化
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Initialize()
    {
        // Runs before the first scene loads, so Instance can find this object from scripts in any
        // scene.
        new GameObject("SaveManager", typeof(SaveManager));
    }

    private void Awake()
    {
        if (this != Instance)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        // Fixed file name inside the game's data folder; each save and load uses this one path.
        filePath = Application.dataPath + "/" + filename;
        encoding = Encoding.GetEncoding("UTF-8");
        //セーブデータを初期化
        saveData = new SaveData();

        //セーブデータが保存されていれば読み込む
        DataLoad();
    }
    
    /// <summary>
    /// スコア以外のセーブデータを初期化した後に保存
    /// </summary>
    public void DataInit()
    {
        //SaveData初期化
        saveData = new SaveData();
        string jsonstr = JsonUtility.ToJson(saveData);
        // The JSON is encoded as UTF-8 and then as Base64, so the file holds one line of Base64
        // text.
        jsonstr = System.Convert.ToBase64String(encoding.GetBytes(jsonstr));

        // FileMode.Create truncates an existing file, so each save replaces the whole record
        // rather than appending to it.
        using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter streamWriter = new StreamWriter(fileStream))
            {
                //書き込まれるファイル内での改行コードは"\r\n"になるみたいです
                streamWriter.WriteLine(jsonstr);
                streamWriter.Flush();
                streamWriter.Close();
            }
            fileStream.Close();
        }
    }

    /// <summary>
    /// プログレスデータの保存処理
    /// </summary>
    public void ProcessDataSave(int _process)
    {
        //パラメータセット
        saveData.process = _process;

        string jsonstr = JsonUtility.ToJson(saveData);
        // Writes every field, so volumes set earlier are saved again along with the new progress
        // value.
        jsonstr = System.Convert.ToBase64String(encoding.GetBytes(jsonstr));
        
        using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter streamWriter = new StreamWriter(fileStream))
            {
                streamWriter.WriteLine(jsonstr);
                streamWriter.Flush();
                streamWriter.Close();
            }
            fileStream.Close();
        }
    }

    /// <summary>
    /// ボリューム情報の保存
    /// </summary>
    public void VolumeDataSave(float masterVol,float bgmVol,float seVol)
    {
        saveData.mastorVolume = masterVol;
        saveData.bgmVolume = bgmVol;
        saveData.seVolume = seVol;

        string jsonstr = JsonUtility.ToJson(saveData);
        jsonstr = System.Convert.ToBase64String(encoding.GetBytes(jsonstr));

        using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter streamWriter = new StreamWriter(fileStream))
            {
                streamWriter.WriteLine(jsonstr);
                streamWriter.Flush();
                streamWriter.Close();
            }
            fileStream.Close();
        }

    }

    /// <summary>
    /// スコア以外のデータをロード
    /// </summary>
    public SaveData DataLoad()
    {
        // With no file, saveData keeps the values it already holds.
        if (!File.Exists(filePath))
        {
           return saveData;
        }
        else
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    string datastr = streamReader.ReadToEnd();
                    // Convert.FromBase64String skips whitespace, so the line break added by
                    // WriteLine does not break decoding; text that is not valid Base64 throws a
                    // FormatException.
                    saveData = JsonUtility.FromJson<SaveData>(encoding.GetString(System.Convert.FromBase64String(datastr)));
                    return saveData;
                }
            }
        }
    }
}
