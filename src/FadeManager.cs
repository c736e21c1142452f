/*
 * Draws a full-screen overlay that covers the screen and later uncovers it, in one of three
 * styles: a plain colour Image whose alpha ramps, an Animator controller chosen by name, or a
 * named sprite drawn through a material whose _Alpha and _Reverse values are driven. Each Out or
 * ChangeScene call builds the overlay object and starts a coroutine, and each In call runs a
 * coroutine that ends by deleting it. The guards treat an existing overlay (fadeObject) as "screen
 * covered" and fadeNow as "fade running". An Out must therefore finish before its In, and each
 * public fade call with either flag in the wrong state is refused with a logged error. The
 * ChangeScene methods chain fade-out, scene load and fade-in inside one coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
    //アニメーション用画像情報構造体
    [System.Serializable]
    struct FadeAnimImgStatus
    {
        /// <summary>
        /// Lookup key compared by exact string equality in AnimFadeOut and AnimFadeChangeScene; the
        /// first entry with a matching name is used.
        /// </summary>
        public string name;
        /// <summary>
        /// Put on the overlay's Animator; the coroutines play its state "Fade" on layer 0 and set
        /// its float "FadeSpeed".
        /// </summary>
        public RuntimeAnimatorController anim;
    }
    //トランジション画像情報構造体
    [System.Serializable]
    struct TransitionStatus
    {
        /// <summary>
        /// Lookup key for TransitionFadeOut and TransitionChangeScene; the first matching entry is
        /// used.
        /// </summary>
        public string name;
        public Sprite sprite;
        /// <summary>
        /// Copied into reverseflg when the overlay is built; when true, the fade-in sets the
        /// material's _Reverse to 1.
        /// </summary>
        public bool reverse;
    }

    /// <summary>
    /// When false, this manager dies with its scene; a scene-change fade keeps it through the load
    /// and then hands it to the new scene, so the fade-in still removes the overlay.
    /// </summary>
    [SerializeField, Header("DontDestroyObjectフラグ")]
    bool isDontDestroy = false;

    [SerializeField, Header("アニメーション")]
    FadeAnimImgStatus[] fadeAnims = default;
    /// <summary>
    /// Filled from the inspector array once in Awake; lookups read only this list.
    /// </summary>
    List<FadeAnimImgStatus> fadeAnimImgs = new List<FadeAnimImgStatus>();

    [SerializeField, Header("トランジション")]
    TransitionStatus[] transition = default;
    List<TransitionStatus> transitions = new List<TransitionStatus>();

    [SerializeField]
    Material transitionMat = default;

    /// <summary>
    /// True from the start of a fade until its coroutine ends. A scene change sets it again after
    /// the load, because the fade-out step clears it.
    /// </summary>
    bool fadeNow = false;

    /// <summary>
    /// The guards read this as "screen covered". DeleteFadeObject destroys the object without
    /// clearing the field, so the later null checks rely on Unity's equality treating destroyed
    /// objects as null.
    /// </summary>
    GameObject fadeObject = null;
    Canvas fadecanvas = null;
    Image fadeImage = null;
    Animator fadeAnim = null;

    /// <summary>
    /// Holds the entry's reverse setting between fade-out and fade-in; DeleteFadeObject resets it
    /// to false.
    /// </summary>
    bool reverseflg = false;

    private void Awake()
    {
        // A second copy destroys itself so that the one found by Instance stays the only manager;
        // the return stops the copy from filling its own lists.
        if (this != Instance)
        {
            Destroy(this.gameObject);
            return;
        }
        if (isDontDestroy)
        {
            DontDestroyOnLoad(this.gameObject);
        }
        foreach(var f in fadeAnims)
        {
            fadeAnimImgs.Add(f);
        }
        foreach(var t in transition)
        {
            transitions.Add(t);
        }
    }
    /// <summary>
    /// フェードを行っているかを返す
    /// </summary>
    public bool FadeNow { get { return fadeNow; } }

    /// <summary>
    /// フェード用キャンバスを作成
    /// </summary>
    void CreateFadeObject(Color rgb)
    {
        //管理用のオブジェクトを作成
        fadeObject = new GameObject("FadeObj");
        //シーンをまたいでも消さないようにする
        DontDestroyOnLoad(fadeObject);
        //フェード用のキャンバスを追加する
        fadecanvas = fadeObject.AddComponent<Canvas>();
        //レイキャストを受け取るようにする
        fadeObject.AddComponent<GraphicRaycaster>();
        //一番手前にするようにそうをしていする
        fadecanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // Screen-space overlay with sorting order 999, so it draws above overlay canvases with
        // lower orders.
        fadecanvas.sortingOrder = 999;
        fadeImage = fadeObject.AddComponent<Image>();
        fadeImage.transform.SetParent(fadecanvas.transform, false);
        // Starts fully transparent in the requested colour; the fade coroutines change only alpha
        // and keep r, g and b.
        fadeImage.color = new Color(rgb.r, rgb.g, rgb.b, 0);
    }

    /// <summary>
    /// アニメーションフェード用キャンパスを作成
    /// </summary>
    void CreateAnimFadeObject(FadeAnimImgStatus img)
    {
        //管理用のオブジェクトを作成
        fadeObject = new GameObject("FadeObj");
        DontDestroyOnLoad(fadeObject);
        fadecanvas = fadeObject.AddComponent<Canvas>();
        fadeObject.AddComponent<GraphicRaycaster>();
        fadecanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        fadecanvas.sortingOrder = 999;
        // This overlay has no Image, so what appears on screen depends entirely on what the
        // assigned controller animates.
        fadeAnim = fadeObject.AddComponent<Animator>();
        fadeObject.AddComponent<SpriteRenderer>();
        fadeAnim.runtimeAnimatorController = img.anim;
    }

    void CreateTransitionFadeObject(TransitionStatus transition, Color rgb)
    {
        //管理用のオブジェクトを作成
        fadeObject = new GameObject("FadeObj");
        DontDestroyOnLoad(fadeObject);
        fadecanvas = fadeObject.AddComponent<Canvas>();
        fadeObject.AddComponent<GraphicRaycaster>();
        fadecanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        fadecanvas.sortingOrder = 999;
        fadeImage = fadeObject.AddComponent<Image>();
        fadeImage.transform.SetParent(fadecanvas.transform, false);
        fadeImage.sprite = transition.sprite;
        // Every transition overlay uses the one serialized transitionMat, so the colour, _Alpha
        // and _Reverse written here and in the coroutines go onto that shared material.
        fadeImage.material = transitionMat;
        fadeImage.material.SetColor("_Color", rgb);
        fadeImage.material.SetFloat("_Alpha", 0f);
        // _Reverse starts at 0 for the fade-out; the stored flag is applied only when fading in.
        reverseflg = transition.reverse;
        fadeImage.material.SetFloat("_Reverse", 0f);
    }

    /// <summary>
    /// フェード用キャンバスを破棄
    /// </summary>
    void DeleteFadeObject()
    {
        // Sceneの整合性をとる
        // Editor以外では不要ですが、
        // 確実に消したいので書きました。
        SceneManager.MoveGameObjectToScene(fadeObject, SceneManager.GetActiveScene());

        // Only the Image and Canvas references are cleared. reverseflg is reset so the next
        // transition reads its own entry's value.
        fadeImage = null;
        fadecanvas = null;

        reverseflg = false;

        // オブジェクトを削除
        Destroy(fadeObject);
    }

    /// <summary>
    /// Imageフェード
    /// </summary>
    /// <param name="rgb"></param>
    /// <param name="fadetime"></param>
    public void FadeOut(Color rgb, float fadetime = 1f)
    {
        // First guard: an existing overlay means the screen is already covered and must be faded
        // in first. Second guard: a fade still running also rejects the call.
        if (fadeObject != null)
        {
            Debug.LogError("フェードアウトが実行されましたが、既にフェイドアウトされている為受け付けませんでした");
            return;
        }

        if (fadeNow)
        {
            Debug.LogError("フェードアウトが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }

        // Set before the coroutine starts, so a second call in the same frame is rejected.
        fadeNow = true;

        //フェード用キャンバスを作成
        CreateFadeObject(rgb);
        //フェードアウトを開始する
        StartCoroutine(NolmalFadeOut(fadetime));

    }

    public void FadeIn(float fadetime = 1f)
    {

        // Fade-in needs an overlay left by an earlier fade-out; with none there is nothing to
        // remove.
        if (fadeObject == null)
        {
            Debug.LogError("フェードインが実行されましたが、フェイドアウトされていない為受け付けませんでした");
            return;
        }

        if (fadeNow)
        {
            Debug.LogError("フェードインが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }

        fadeNow = true;

        //フェードインを開始する
        StartCoroutine(NolmalFadeIn(fadetime));

    }
    /// <summary>
    /// アニメーション用
    /// </summary>
    /// <param name="animname"></param>
    /// <param name="animspeed"></param>
    public void AnimFadeOut(string animname, float animspeed = 1f)
    {
        if (fadeObject != null)
        {
            Debug.LogError("フェードアウトが実行されましたが、既にフェイドアウトされている為受け付けませんでした");
            return;
        }

        if (fadeNow)
        {
            Debug.LogError("フェードアウトが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }
        // fadeNow is set only when a name matches. With no match no overlay is built, so the check
        // below logs and returns with fadeNow still false.
        foreach (var i in fadeAnimImgs)
        {
            if(i.name == animname)
            {
                fadeNow = true;

                CreateAnimFadeObject(i);

                break;
            }
        }
        if(fadeObject == null)
        {
            Debug.LogError("フェード用オブジェクトが見つかりませんでした");
            return;
        }

        StartCoroutine(AnimFadeout(animspeed));
    }

    public void AnimFadeIn(float animspeed = 1f)
    {
        if(fadeObject == null)
        {
            Debug.LogError("フェードインが実行されましたが、フェイドアウトされていない為受け付けませんでした");
            return;
        }

        if (fadeNow)
        {
            Debug.LogError("フェードインが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }

        fadeNow = true;

        // AnimFadein reads fadeAnim, which was set when the animation overlay was built.
        StartCoroutine(AnimFadein(animspeed));
    }

    public void TransitionFadeOut(string name,Color rgb,float speed = 1)
    {
        if (fadeObject != null)
        {
            Debug.LogError("フェードアウトが実行されましたが、既にフェイドアウトされている為受け付けませんでした");
            return;
        }
        if (fadeNow)
        {
            Debug.LogError("フェードアウトが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }

        // Same lookup rule as the animation fades: the first entry whose name matches builds the
        // overlay, and no match leaves fadeNow false.
        foreach (var i in transitions)
        {
            if (i.name == name)
            {
                fadeNow = true;

                CreateTransitionFadeObject(i, rgb);

                break;
            }
        }
        if (fadeObject == null)
        {
            Debug.LogError("フェード用オブジェクトが見つかりませんでした");
            return;
        }

        StartCoroutine(TransitionFadeout(speed));
    }


    public void TransitionFadeIn(float speed = 1)
    {
        if (fadeObject == null)
        {
            Debug.LogError("フェードインが実行されましたが、フェイドアウトされていない為受け付けませんでした");
            return;
        }

        if (fadeNow)
        {
            Debug.LogError("フェードインが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }

        fadeNow = true;

        StartCoroutine(TransitionFadein(speed));
    }

    /// <summary>
    /// Imageフェードシーン切替え用
    /// </summary>
    /// <param name="fadetime"></param>
    /// <param name="rgb"></param>
    /// <param name="nextscene"></param>
    public void FadeChangeScene(float fadetime, Color rgb, string nextscene)
    {
        // Same two guards as FadeOut, checked in the opposite order; both must pass.
        if (fadeNow)
        {
            Debug.LogError("フェードシーン切替えが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }
        if (fadeObject != null)
        {
            Debug.LogError("フェードシーン切替えが実行されましたが、既にフェイドアウトされている為受け付けませんでした");
            return;

        }
        fadeNow = true;

        CreateFadeObject(rgb);

        StartCoroutine(NolmalFadeSceneChange(fadetime, nextscene));
    }

    public void AnimFadeChangeScene(string animname, float animspeed, string nextscene)
    {
        if (fadeNow)
        {
            Debug.LogError("フェードシーン切替えが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }
        if (fadeObject != null)
        {
            Debug.LogError("フェードシーン切替えが実行されましたが、既にフェイドアウトされている為受け付けませんでした");
            return;

        }
        // No match leaves fadeObject null, so the check below refuses the scene change before any
        // load happens.
        foreach (var i in fadeAnimImgs)
        {
            if (i.name == animname)
            {
                fadeNow = true;

                CreateAnimFadeObject(i);

                break;
            }
        }
        if (fadeObject == null)
        {
            Debug.LogError("フェード用オブジェクトが見つかりませんでした");
            return;
            
        }
        StartCoroutine(AnimFadeScenechange(animspeed, nextscene));
    }

    public void TransitionChangeScene(string name, Color rgb, float speed, string nestscene)
    {
        if (fadeObject != null)
        {
            Debug.LogError("フェードシーン切替えが実行されましたが、既にフェイドアウトされている為受け付けませんでした");
            return;
        }

        if (fadeNow)
        {
            Debug.LogError("フェードシーン切替えが実行されましたが、フェイド中の為受け付けませんでした");
            return;
        }

        // The scene is loaded only if an entry matches and its overlay was built.
        foreach(var i in transitions)
        {
            if(i.name == name)
            {
                fadeNow = true;

                CreateTransitionFadeObject(i, rgb);

                break;
            }
        }

        if (fadeObject == null)
        {
            Debug.LogError("フェード用オブジェクトが見つかりませんでした");
            return;

        }

        StartCoroutine(TransitionScenechange(speed, nestscene));
    }

    /// <summary>
    /// Imageフェードアウトを行う
    /// </summary>
    IEnumerator NolmalFadeOut(float fadetime)
    {
        // A zero duration covers at once: the overlay's alpha starts at 0, so adding 1 makes it
        // opaque in the same frame.
        if(fadetime == 0f)
        {
            fadeImage.color += new Color(0, 0, 0, 1f);
            fadeNow = false;
            yield break;
        }

        // Scaled Time.time is used, so the fade follows Time.timeScale.
        float startTime = Time.time;

        while (true)
        {
            float elapsedTime = Time.time - startTime;
            // t is elapsed time over duration; with fadetime 2 and 0.5 s gone, t is 0.25 and the
            // alpha is 0.25.
            float t = Mathf.Max(0, elapsedTime) / fadetime;

            fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, t);
            if (t >= 1f)
            {
                fadeNow = false;

                break;
            }


            yield return null;

        }

    }

    /// <summary>
    /// Imageフェードインを行う
    /// </summary>
    IEnumerator NolmalFadeIn(float fadetime)
    {
        if (fadetime == 0f)
        {
            // Subtracting 1 from the opaque alpha leaves 0, then the overlay is deleted at once.
            fadeImage.color -= new Color(0, 0, 0, 1f);
            DeleteFadeObject();
            fadeNow = false;
            yield return true;
            yield break;
        }
        float startTime = Time.time;

        while (true)
        {
            float elapsedTime = Time.time - startTime;
            float t = Mathf.Max(0, elapsedTime) / fadetime;
            // Alpha falls as 1 - t; with fadetime 2 it is 0.75 after 0.5 s.
            fadeImage.color = new Color(fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, 1f - t);
            if (t >= 1f)
            {

                DeleteFadeObject();

                fadeNow = false;
                break;
            }
            else
            {
                yield return null;
            }
        }
        // Yielding a plain value keeps the coroutine alive one more frame after the overlay has
        // been deleted.
        yield return true;
    }

    /// <summary>
    /// Imageフェードでシーン切替えを行う
    /// </summary>
    /// <param name="fadetime"></param>
    /// <param name="scene"></param>
    /// <returns></returns>
    IEnumerator NolmalFadeSceneChange(float fadetime, string scene)
    {
        //フェードアウト
        yield return StartCoroutine(NolmalFadeOut(fadetime));

        //シーン切替え
        DontDestroyOnLoad(gameObject);
        // The DontDestroyOnLoad call above keeps this manager, and so this running coroutine,
        // alive through the load; CreateFadeObject already kept the overlay.
        SceneManager.LoadScene(scene);
        // The fade-out cleared fadeNow, so it is raised again to keep other calls out during the
        // load and the fade-in.
        fadeNow = true;

        //フェードイン
        yield return StartCoroutine(NolmalFadeIn(fadetime));
        // GetActiveScene is read after the fade-in, when the loaded scene is the active one.
        if (!isDontDestroy) SceneManager.MoveGameObjectToScene(gameObject, SceneManager.GetActiveScene());
    }

    /// <summary>
    /// Animationフェードアウト処理を行う
    /// </summary>
    IEnumerator AnimFadeout(float animspeed)
    {
        fadeAnim.SetFloat("FadeSpeed", animspeed);
        // Plays from normalized time 0 (1 for a speed of 0, which covers at once); FadeSpeed is
        // assumed to drive the state speed in the controller.
        fadeAnim.Play(Animator.StringToHash("Fade"), 0, animspeed == 0 ? 1 : 0);
        while (true)
        {
            // Polled once per frame; normalizedTime reaching 1 means the Fade state has played
            // through once.
            if (fadeAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                fadeNow = false;
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Animationフェードイン処理を行う
    /// </summary>
    IEnumerator AnimFadein(float animspeed)
    {
        // A negative speed plays the clip backward from its end (time 1) toward 0; a speed of 0
        // starts at 0, so it ends at once, as the other fade kinds do.
        fadeAnim.SetFloat("FadeSpeed", animspeed * -1f);
        fadeAnim.Play(Animator.StringToHash("Fade"), 0, animspeed == 0 ? 0 : 1);
        while (true)
        {
            // Ends when backward playback reaches the clip start, then removes the overlay.
            if (fadeAnim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 0f)
            {
                DeleteFadeObject();
                fadeNow = false;
                break;
            }
            yield return null;
       }
    }

    /// <summary>
    /// Animationフェードでシーン切替えを行う
    /// </summary>
    IEnumerator AnimFadeScenechange(float animspeed,string scene)
    {
        yield return StartCoroutine(AnimFadeout(animspeed));

        //シーン切替え
        DontDestroyOnLoad(gameObject);
        SceneManager.LoadScene(scene);
        // AnimFadeout cleared fadeNow, so it is raised again until the fade-in finishes.
        fadeNow = true;
        
        yield return StartCoroutine(AnimFadein(animspeed));
        if (!isDontDestroy) SceneManager.MoveGameObjectToScene(gameObject, SceneManager.GetActiveScene());
    }

    IEnumerator TransitionFadeout(float speed)
    {
        // speed is used as a duration in seconds; 0 makes the cover opaque at once.
        if(speed == 0)
        {
            fadeImage.material.SetFloat("_Alpha", 1);
            fadeNow = false;
            yield break;
        }
        float startTime = Time.time;

        while (true)
        {
           
            float elapsedTime = Time.time - startTime;
            // With speed 0.5 and 0.25 s gone, t is 0.5 and _Alpha is 0.5.
            float t = Mathf.Max(0, elapsedTime) / speed;

            fadeImage.material.SetFloat("_Alpha", t);


            if (t >= 1f)
            {
                // _Alpha is set to exactly 1 at the end because t can pass 1 on the last frame.
                fadeImage.material.SetFloat("_Alpha", 1);
                fadeNow = false;

                break;
            }


            yield return null;

        }
    }

    IEnumerator TransitionFadein(float speed)
    {
        if(speed == 0)
        {
            // Like the timed path, the overlay is deleted so later Out calls are accepted.
            fadeImage.material.SetFloat("_Alpha", 0);
            DeleteFadeObject();
            fadeNow = false;
            yield break;
        }

        if (reverseflg)
        {
            // Only the fade-in runs with _Reverse 1 for entries marked reverse; what that changes
            // is up to the material's shader.
            fadeImage.material.SetFloat("_Reverse", 1);
        }

        float startTime = Time.time;

        while (true)
        {
            float elapsedTime = Time.time - startTime;
            float t = Mathf.Max(0, elapsedTime) / speed;
            fadeImage.material.SetFloat("_Alpha", 1f - t);
            if (t >= 1f)
            {
                // Set to exactly 0 before deletion, since 1 - t can fall below 0 on the last
                // frame.
                fadeImage.material.SetFloat("_Alpha", 0);
                DeleteFadeObject();

                fadeNow = false;

                break;
            }

            else
            {
                yield return null;
            }
        }
    }

    IEnumerator TransitionScenechange(float speed, string scene)
    {
        yield return StartCoroutine(TransitionFadeout(speed));

        //シーン切替え
        DontDestroyOnLoad(gameObject);
        SceneManager.LoadScene(scene);
        // TransitionFadeout cleared fadeNow, so it is raised again to block calls during the load
        // and fade-in.
        fadeNow = true;

        //フェードイン
        yield return StartCoroutine(TransitionFadein(speed));
        if (!isDontDestroy) SceneManager.MoveGameObjectToScene(gameObject, SceneManager.GetActiveScene());

    }
}
