/*
 * A one-shot button. The first touch by a Human-form player calls On on every linked gimmick and
 * then slides the button from startpos to endpos over changeSpeed seconds. After the slide, on
 * stays true, so all later collisions are ignored. changeFlg blocks a new press while the slide is
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rennetro_GimmickBtn : MonoBehaviour
{
    [SerializeField, Header("どのギミックをonにするか")] 
    private Rennetro_GimmickBase[] gimmicks;
    [SerializeField, Header("出っ張ってる時の場所")] 
    private Transform startpos;
    [SerializeField,Header("引っ込んでる時の場所")]
    private Transform endpos;
    [SerializeField, Header("何秒間でスイッチが押されるか")]
    private float changeSpeed=0.2f;
    // Start is called before the first frame update
    private void Start()
    {
        transform.position = startpos.position;
    }
    private bool changeFlg;
    private bool on;
    private void OnCollisionEnter2D(Collision2D collision)
    {

        // Once pressed, the button stays pressed for the rest of the scene.
        if (on)
            return;

        if (collision.gameObject.tag == "Player"&&!changeFlg)
        {
            Brimenix_PlayerAction player = collision.gameObject.GetComponent<Brimenix_PlayerAction>();
            if (player)
            {
                // A Slime touching the button does not press it.
                if (!player.IsSlime)
                {
                    foreach (var i in gimmicks)
                    {
                        i.On();
                    }
                    StartCoroutine(SwitchOn());
                }
            }
            else
            {
                Debug.LogWarning("Brimenix_PlayerActionスクリプトがありません");
            }
        }
    }

    IEnumerator SwitchOn()
    {
        changeFlg = true;
        // t runs from 1 to 0, moving the button from startpos to endpos. For example, with
        // changeSpeed 0.2 and time 0.05, t is 0.25, giving 25% start and 75% end.
        for (float time=changeSpeed; time>=0.0f; time-=Time.deltaTime)
        {

            float t=time/changeSpeed;
            transform.position = startpos.position * t + (1.0f - t) * endpos.position;
            yield return new WaitForSeconds(Time.deltaTime);
        }
        // The loop can stop short of t = 0, so the final position is set exactly here.
        transform.position = endpos.position;
        changeFlg=false;
        on = true;
    }
}
