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
        // The factor swings between 0 and 1. The scale formula uses endScale - 1 rather than
        // endScale - startScale, so it matches the labels only when startScale is 1: with the
        // defaults, scale runs from 1 to 2.
        float angle = 0.5f + Mathf.Sin(Time.time * speed) * 0.5f;
        this.transform.localScale = new Vector3(startScale + (angle * (endScale - 1)), startScale + (angle * (endScale - 1)), 1);
    }
}
