using UnityEngine;
public class UVScrollAction : MonoBehaviour
{
    private Material target;
    [SerializeField]
    private float speed=1;
    [SerializeField]
    private bool auto;
    private Vector2 offset;
    private void Awake()
    {
        // Reading material gives this renderer its own material copy, which OnDestroy then
        // destroys.
        target = GetComponent<SpriteRenderer>().material;
        target.mainTextureOffset =Vector2.zero;
        offset = target.mainTextureOffset;
        // Repeat makes offsets outside 0..1 tile the texture instead of clamping it.
        target.mainTexture.wrapMode= TextureWrapMode.Repeat;
    }
    private void OnDestroy()
    {
        if(target!=null)
        {
            Destroy(target);
        }
    }
    private void Update()
    {
        if(!auto)
        {
            // The offset follows the main camera: camera x 10 with speed 0.5 gives offset 5.
            offset.x = Camera.main.transform.position.x*speed;
        }
        else
        {
            // Auto mode adds speed units of offset per second.
            offset.x +=Time.deltaTime*speed;
        }
        target.mainTextureOffset = offset;
    }
}
