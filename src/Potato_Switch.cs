using UnityEngine;

/// <summary>
/// Holds a button reference but does nothing yet.
/// </summary>
public class Potato_Switch : MonoBehaviour
{
    #region INSPECT_PROPERTY

    // ボタン
    [SerializeField] GameObject button;

    #endregion


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
