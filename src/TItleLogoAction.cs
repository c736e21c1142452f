using UnityEngine;

public class TItleLogoAction : MonoBehaviour
{
    #region INSPECT_PROPERTY

    [SerializeField] private float speed = 3.0f;
    [SerializeField] private float startScale = 1;
    [SerializeField] private float endScale = 2;

    #endregion

    private void Update()
    {
        // The factor swings between 0 and 1, so the scale runs from startScale to endScale.
        float rate = 0.5f + Mathf.Sin(Time.time * speed) * 0.5f;
        this.transform.localScale = new Vector3(startScale + (rate * (endScale - startScale)), startScale + (rate * (endScale - startScale)), 1);
    }
}
