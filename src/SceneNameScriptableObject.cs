/*
 * An asset made from the Create menu stores three scene names, which can be edited in the
 * inspector and are read through read-only properties. The initializer strings apply only until an
 * asset sets other values.
 */
using UnityEngine;

/// <summary>
/// シーン名の定義を行っているScriptableObject
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObjects/CreateSceneName", fileName = "SceneName")]
public class SceneNameScriptableObject : ScriptableObject
{

    /// <summary>メインシーン</summary>
    [SerializeField]
    private string mainScene = "Main";

    /// <summary>タイトルシーン</summary>
    [SerializeField]
    private string titleScene = "Mellazo_TitleScene";

    /// <summary>ステージ選択シーン</summary>
    [SerializeField]
    private string stageSelectScene = "Mellazo_StageSelectScene";

    #region プロパティ

    /// <summary>タイトルシーン</summary>
    public string TitleScene
    {
        get
        {
            return titleScene;
        }
    }

    /// <summary>メインシーン</summary>
    public string MainScene
    {
        get
        {
            return mainScene;
        }
    }

    /// <summary>ステージ選択シーン</summary>
    public string StageSelectScene
    {
        get
        {
            return stageSelectScene;
        }
    }

    #endregion // プロパティ
}
