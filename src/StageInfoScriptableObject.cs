/*
 * Asset holding the ordered stage list; an entry's index serves as the stage id for the select
 * screen, which builds one card per entry, and for save progress.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/CreateStageInfo", fileName = "StageInfo")]
public class StageInfoScriptableObject : ScriptableObject
{
    [SerializeField]
    private Information[] info;

    public Information[] Info
    {
        get
        {
            return info;
        }
    }

    [System.Serializable]
    public struct Information
    {
        [Header("ステージ名")]
        public string name;
        [Header("ステージ画像")]
        public Sprite sprite;
        [Header("ステージシーン名")]
        public string sceneName;
    }
}
