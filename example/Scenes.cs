// The example host's scene builders: they stand in for the scene assets, creating the objects with
// the game's components and setting their serialized fields as the editor would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code. Objects are made inactive, their components' serialized fields are
/// filled by reflection, and everything is activated at the end so that every Awake sees finished
/// data.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// DeclaredOnly limits each lookup to one class, so Set climbs the base classes itself and can
    /// also reach private fields declared in a base class.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    /// <summary>
    /// made holds the objects built since the last Show or Prefab, in creation order; hidden marks
    /// the ones Show must leave inactive.
    /// </summary>
    static List<GameObject> made = new List<GameObject>(), hidden = new List<GameObject>();

    /// <summary>
    /// Must run before the first LoadScene, since the engine finds a scene's builder by name only
    /// when the load happens.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Mellazo_TitleScene", Title);
        Engine.RegisterScene("Mellazo_StageSelectScene", StageSelect);
        // One scene per StageInfo entry; they take the two stage layouts in turn.
        var stages = Resources.Load<StageInfoScriptableObject>("StageInfo").Info;
        for (int i = 0; i < stages.Length; i++)
        {
            // Copied on each iteration because a lambda capturing the loop variable i would see
            // its last value. Numbers start at 1: odd ones get the Stage1 layout and even ones
            // Stage2, so the third entry builds Stage1 with stageNo 3.
            int stageNo = i + 1;
            Engine.RegisterScene(stages[i].sceneName, () => { if (stageNo % 2 == 1) Stage1(stageNo); else Stage2(stageNo); });
        }
    }

    #region building blocks

    /// <summary>A new object, kept inactive until the scene is built so that Awake sees its fields.</summary>
    static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null, string tag = null, int layer = 0, bool rect = false)
    {
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Kept inactive so AddComponent does not wake scripts before Set has filled their fields;
        // Show wakes them later.
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        go.layer = layer;
        // Show activates objects in this list's order, and a child is still inactive when its
        // parent wakes, so scripts wake in creation order.
        made.Add(go);
        return go;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    /// <summary>Sets fields or properties by name, as the inspector does, from name/value pairs.</summary>
    static object Set(object target, params object[] fields)
    {
        // fields alternates names and values, so it needs an even length; for example, ("speed",
        // 2f, "moveFlg", false) sets two members.
        for (int i = 0; i < fields.Length; i += 2)
        {
            string name = (string)fields[i];
            // Searches the runtime type, then each base class in turn. At each level a field wins
            // over a property, and running out of classes throws with the member's name.
            for (var t = target.GetType(); ; t = t.BaseType)
            {
                if (t == null) throw new ArgumentException("no field " + name);
                // The value must be assignable to the member's type, or SetValue throws.
                if (t.GetField(name, All) is FieldInfo f) { f.SetValue(target, fields[i + 1]); break; }
                if (t.GetProperty(name, All) is PropertyInfo p) { p.SetValue(target, fields[i + 1]); break; }
            }
        }
        return target;
    }

    /// <summary>Sets a serialized struct field of the target from name/value pairs.</summary>
    static void SetStruct(object target, string field, params object[] fields)
    {
        var f = target.GetType().GetField(field, All);
        // The struct is created boxed, filled through that box by Set, and then assigned back
        // whole, because fields set on an unboxed copy would be lost.
        f.SetValue(target, Set(Activator.CreateInstance(f.FieldType), fields));
    }

    /// <summary>An array of a script's own serialized struct, one element a list of name/value pairs.</summary>
    static Array Structs(Type owner, string type, params object[][] items)
    {
        // The struct type is found by name among the owner's nested types; a wrong name gives null
        // and the array creation then throws.
        var t = owner.GetNestedType(type, BindingFlags.Public | BindingFlags.NonPublic);
        var array = Array.CreateInstance(t, items.Length);
        // Each item holds the name/value pairs for one fresh element.
        for (int i = 0; i < items.Length; i++) array.SetValue(Set(Activator.CreateInstance(t), items[i]), i);
        return array;
    }

    /// <summary>Turns a built object into a prefab asset, kept out of the scene.</summary>
    static GameObject Prefab(GameObject root)
    {
        // MakeAsset marks the root and its descendants as assets and drops them from the engine's
        // object list.
        Engine.MakeAsset(root);
        // The tree's objects leave made so that Show will not touch them. Activating them wakes
        // nothing, since an asset is never active in the hierarchy; copies made by Instantiate are
        // woken there instead.
        foreach (var go in made.Where(g => g == root || g.transform.root == root.transform).ToList())
        {
            made.Remove(go);
            go.SetActive(true);
        }
        return root;
    }

    /// <summary>Activates everything built, in order, but the objects that start hidden.</summary>
    static void Show()
    {
        // Hidden objects keep their scripts unawoken until game code activates them.
        foreach (var go in made) if (!hidden.Contains(go)) go.SetActive(true);
        made.Clear();
        hidden.Clear();
    }

    /// <summary>
    /// A bare asset carrying only a name, used for sprites, materials and textures that the reports
    /// print by name.
    /// </summary>
    static T Named<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static SpriteRenderer Sprite(GameObject go, string sprite) => Add<SpriteRenderer>(go, "sprite", Named<Sprite>(sprite));

    /// <summary>
    /// offsetY shifts the box vertically. The enemy stands at y 2.4 with a 2.4-high box offset by
    /// -1.2, so the box fills y 0 to 2.4 and rests on ground whose top is 0.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false, float offsetY = 0) =>
        Add<BoxCollider2D>(go, "size", new Vector2(w, h), "isTrigger", trigger, "offset", new Vector2(0, offsetY));

    static GameObject Block(string name, float x1, float x2, float top, float height = 1, string tag = null)
    {
        // x1 and x2 are the left and right edges and top is the upper edge. Ground from -8 to 32
        // with top 0 gets centre (12, -0.5) and a 40 by 1 box.
        var go = Obj(name, (x1 + x2) / 2, top - height / 2, tag: tag);
        Box(go, x2 - x1, height);
        Sprite(go, name);
        return go;
    }

    static Transform UiCanvas(string name)
    {
        // Centred on the screen in pixels: (960, 540) at the default 1920 by 1080.
        var go = Obj(name, Screen.width / 2, Screen.height / 2, rect: true);
        Add<Canvas>(go, "renderMode", RenderMode.ScreenSpaceOverlay);
        Add<GraphicRaycaster>(go);
        return go.transform;
    }

    static Button UiButton(string name, string label, Transform parent, float y)
    {
        var go = Obj(name, 0, y, parent, rect: true);
        Add<Image>(go);
        Add<Text>(go, "text", label);
        return Add<Button>(go);
    }

    static Slider UiSlider(string name, string label, Transform parent, float y)
    {
        var go = Obj(name, 0, y, parent, rect: true);
        Add<Text>(go, "text", label);
        return Add<Slider>(go);
    }

    /// <summary>
    /// A fresh instance on each call, so every script that takes one gets its own.
    /// </summary>
    static SceneNameScriptableObject SceneName() => ScriptableObject.CreateInstance<SceneNameScriptableObject>();

    /// <summary>What every scene has: the fade manager (kept across loads), the system control, the camera; gives the camera.</summary>
    static GameObject Common(bool scrollAuto)
    {
        var fade = Add<FadeManager>(Obj("FadeManager"), "isDontDestroy", true, "transitionMat", Named<Material>("Transition"));
        // One fade animation and one transition, both named Fade, are the only entries.
        Set(fade,
            "fadeAnims", Structs(typeof(FadeManager), "FadeAnimImgStatus", new object[] { "name", "Fade", "anim", new RuntimeAnimatorController("Fade", 1, "FadeSpeed") }),
            "transition", Structs(typeof(FadeManager), "TransitionStatus", new object[] { "name", "Fade", "sprite", Named<Sprite>("Fade"), "reverse", false }));
        Add<SystemCtrl>(Obj("SystemCtrl"));
        var camera = Obj("Main Camera", tag: "MainCamera");
        Add<Camera>(camera);
        var background = Obj("BackGround");
        var material = Named<Material>("Scroll");
        material.mainTexture = Named<Texture>("BackGround");
        // The material's main texture is what lets Look report the background's scroll offset.
        // scrollAuto is true for the title and stage select, and false in stages.
        Add<SpriteRenderer>(background, "sprite", Named<Sprite>("BackGround"), "sharedMaterial", material);
        Add<UVScrollAction>(background, "auto", scrollAuto, "speed", 0.05f);
        return camera;
    }

    #endregion

    static void Title()
    {
        Common(true);
        var events = Add<EventSystem>(Obj("EventSystem"));
        var canvas = UiCanvas("TitleCanvas");
        var logo = Obj("Logo", 0, 300, canvas, rect: true);
        Add<Image>(logo, "sprite", Named<Sprite>("Logo"));
        Add<TItleLogoAction>(logo, "startScale", 1f, "endScale", 1.2f);
        var start = UiButton("BtnStart", "Start", canvas, 0);
        var setting = UiButton("BtnSetting", "Setting", canvas, -100);
        var quit = UiButton("BtnQuit", "Quit", canvas, -200);

        var settings = UiCanvas("SettingCanvas");
        var master = UiSlider("SliderMaster", "Master", settings, 200);
        var bgm = UiSlider("SliderBgm", "BGM", settings, 100);
        var se = UiSlider("SliderSe", "SE", settings, 0);
        var save = UiButton("BtnSave", "Save", settings, -100);

        // The title's buttons and sliders reach its manager through two serialized structs, each
        // built whole by SetStruct.
        var title = Add<Mellazo_TitleManager>(Obj("TitleManager"), "sceneName", SceneName(), "eventSystem", events, "settingCanvas", settings.gameObject);
        SetStruct(title, "titleUIs", "btnStart", start, "btnSetting", setting, "btnQuit", quit);
        SetStruct(title, "settingUIs", "sliderMaster", master, "sliderBgm", bgm, "sliderSe", se, "btnSave", save);
        // Listeners are added here as the editor's stored calls would be. Each slider ignores its
        // value and passes its index: 0 for master, 1 for BGM, 2 for SE.
        start.onClick.AddListener(title.StartGame);
        setting.onClick.AddListener(title.OpenSettings);
        quit.onClick.AddListener(title.QuitGame);
        save.onClick.AddListener(title.SaveSettings);
        master.onValueChanged.AddListener(_ => title.VolumeSliderValueChanged(0));
        bgm.onValueChanged.AddListener(_ => title.VolumeSliderValueChanged(1));
        se.onValueChanged.AddListener(_ => title.VolumeSliderValueChanged(2));
        // Show comes last, so Awake sees every field and listener already in place.
        Show();
    }

    static void StageSelect()
    {
        Common(true);
        var canvas = UiCanvas("StageSelectCanvas");
        var background = Add<Image>(Obj("StageImage", 0, 0, canvas, rect: true));
        var stages = Obj("Stages", 0, 0, canvas, rect: true);

        // The card is built outside the canvas and turned into a prefab before the manager that
        // takes it as stagePrefab is made.
        var card = Obj("StageCard", rect: true);
        var cardName = Add<Text>(Obj("StageName", 0, -150, card.transform, rect: true));
        var cardLock = Add<Image>(Obj("Lock", 0, 0, card.transform, rect: true), "sprite", Named<Sprite>("Lock"));
        var cardImage = Add<Image>(Obj("Image", 0, 0, card.transform, rect: true));
        var cardBack = Add<Image>(Obj("TextBack", 0, -150, card.transform, rect: true));
        Add<SelStageAction>(card, "txtStageName", cardName, "imgLock", cardLock, "imgStage", cardImage, "imgTextBack", cardBack);
        Prefab(card);

        // rtStages is the same Stages object, cast to RectTransform because it was made with rect.
        Add<StageSelectManager>(Obj("StageSelectManager"),
            "stageInfo", Resources.Load<StageInfoScriptableObject>("StageInfo"),
            "moveCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), "moveSpeed", 4f,
            "stagePrefab", card, "objStages", stages, "imgBackGround", background, "rtStages", (RectTransform)stages.transform);
        // After Show the scripts have woken, and the loop below places whatever children Stages
        // then has, card i at x = 800 i: the third card lands at 1600.
        Show();
        // The row's layout: cards side by side, 800 px apart.
        for (int i = 0; i < stages.transform.childCount; i++) stages.transform.GetChild(i).localPosition = new Vector3(800 * i, 0, 0);
    }

    /// <summary>What every stage has: player, following camera, BGM, pause menu.</summary>
    static GameObject StageCommon(float x, float y)
    {
        // Stages reuse Common with the background's automatic scrolling turned off.
        var camera = Common(false);
        var events = Add<EventSystem>(Obj("EventSystem"));
        Add<Rennetro_BGM>(Obj("BGM"));

        var info = Resources.Load<PlayerScriptable>("PlayerInfo");
        // The player is on layer 8 and tagged Player, the tag the slip floor checks; the enemy
        // uses layer 9.
        var player = Obj("Player", x, y, tag: "Player", layer: 8);
        Add<Rigidbody2D>(player);
        // The capsule takes its offset, size and direction from the first colInfo entry of the
        // loaded PlayerInfo.
        Add<CapsuleCollider2D>(player, "offset", info.colInfo[0].offset, "size", info.colInfo[0].size, "direction", info.colInfo[0].dir);
        Sprite(player, "Player");
        Add<Animator>(player, "runtimeAnimatorController", new RuntimeAnimatorController("Player")
            .On("jumpStart", 0.1f, "OnJump").On("jumpStart", 0.7f, "FinishJump").On("toChange", 0.3f, "FinishAnimation"));
        // ToeEmpty sits 0.4 to the side of and 0.7 below the player's centre, in the player's
        // local space; ModeText sits 1.2 above.
        var toe = Obj("ToeEmpty", 0.4f, -0.7f, player.transform);
        var mode = Add<Text>(Obj("ModeText", 0, 1.2f, player.transform));
        Add<Brimenix_PlayerAction>(player, "playerInfo", info, "obj_ToeEmpty", toe, "txt_Mode", mode);

        // The camera object made by Common gets the following script, which is why Common returns
        // it.
        Add<Brimenix_CameraAction>(camera, "obj_Player", player, "cameraPosZ", -10f, "mouseSensitivity", 10f, "controllerSensitivity", 10f);

        var canvas = UiCanvas("MenuCanvas");
        var back = UiButton("BtnBackGame", "Back to game", canvas, 50);
        var title = UiButton("BtnBackTitle", "Back to title", canvas, -50);
        var menu = Add<Mellazo_MenuManager>(Obj("MenuManager"), "sceneName", SceneName(), "menuCanvas", canvas.gameObject,
            "btnBackGame", back, "btnBackTitle", title, "eventSystem", events);
        back.onClick.AddListener(menu.Menu);
        title.onClick.AddListener(menu.BackTitle);
        // The menu canvas is marked hidden, so the stage starts with the menu closed.
        hidden.Add(canvas.gameObject);
        return player;
    }

    static void Goal(float x, float top, int stageNo)
    {
        // The goal trigger is 3 high and centred 1.5 above top, so its bottom is on the floor:
        // with top 0 it spans y 0 to 3.
        var goal = Obj("Goal", x, top + 1.5f);
        Box(goal, 1, 3, true);
        Sprite(goal, "Goal");
        Add<Rennetro_GoalPointAction>(goal, "stageInfo", Resources.Load<StageInfoScriptableObject>("StageInfo"), "stageNo", stageNo);
    }

    /// <summary>Slip floors, an enemy patrolling between cliffs, a deadly drop, the goal behind the start.</summary>
    static void Stage1(int stageNo)
    {
        // The player starts at x 0, and the goal at x -6 lies behind it.
        StageCommon(0, 0.8f);
        Block("Ground", -8, 32, 0);
        // LowGround's top is 5 below Ground's and starts at Ground's right edge, x 32.
        Block("LowGround", 32, 42, -5);
        // A 0.2-thick floor from x 4 to 8 with its top at 2, tagged Slip.
        var slip = Block("SlipFloor", 4, 8, 2, 0.2f, "Slip");
        Add<Brimenix_SlipFloorAction>(slip);
        Goal(-6, 0, stageNo);

        // Two 3-high trigger cliffs at x 14 and 26 stand on either side of the enemy's start at
        // 20.
        foreach (var x in new[] { 14f, 26f }) Box(Obj("Cliff", x, 1.5f, tag: "Cliff"), 0.5f, 3, true);
        var enemy = Obj("Enemy", 20, 2.4f, tag: "Enemy", layer: 9);
        Add<Rigidbody2D>(enemy);
        Box(enemy, 1.2f, 2.4f, false, -1.2f);
        Sprite(enemy, "Enemy");
        Add<Animator>(enemy, "runtimeAnimatorController", new RuntimeAnimatorController("Enemy").On("Attack", 0.5f, "FinishAttack"));
        // Both zones are children placed ahead of the enemy and lowered by 1.2 to match its box.
        // The 7-wide search zone, centred 2.5 ahead, reaches from 1 behind the enemy to 6 ahead of
        // it.
        var search = Obj("SearchZone", 2.5f, -1.2f, enemy.transform);
        Box(search, 7, 2.4f, true);
        Add<SearchZoneAction>(search);
        var attack = Obj("AttackZone", 1, -1.2f, enemy.transform);
        Box(attack, 1.2f, 2.4f, true);
        Add<AttackZoneAction>(attack);
        // Field names are given exactly as the script declares them.
        Add<EnemyAction>(enemy, "enemySpeed", 2f, "acceleration", 2f, "enemyFrontFlg", true, "IntervalTime", 1f,
            "DiscoverIntervalTime", 0.5f, "Raydistance", 4f, "searchZoneObj", search, "attackZoneObj", attack);
        Show();
    }

    static Rennetro_DropDown Rock(string name, float x, float y)
    {
        var rock = Obj(name, x, y);
        // A gravity scale of 0 keeps the rock from falling on its own.
        Add<Rigidbody2D>(rock, "gravityScale", 0f);
        Box(rock, 1.5f, 1.5f);
        Sprite(rock, "Rock");
        return Add<Rennetro_DropDown>(rock, "upSpeed", 3f, "downSpeed", 8f, "coolTime", 1f, "downInterval", 0.5f, "downiIntelvalMax", 2f);
    }

    /// <summary>A switch that starts a lift and drops a rock into a pit, a falling rock, a rolling log, the goal past the pit.</summary>
    static void Stage2(int stageNo)
    {
        StageCommon(0, 0.8f);
        // The two grounds leave a pit from x 33 to 36; PitRock at x 34.5 hangs over its middle.
        Block("Ground", -8, 33, 0);
        Block("Ground", 36, 44, 0);
        Block("Ledge", 8, 15, 5);

        var floor = Obj("MoveFloor", 7, 0.25f);
        Box(floor, 2, 0.5f);
        Sprite(floor, "MoveFloor");
        // The lift runs between y 0.25 and 4.75 and starts with moveFlg off. At the top its
        // 0.5-high box reaches y 5, level with the Ledge top.
        var lift = Add<Rennetro_MoveFloor>(floor, "startTransform", Obj("FloorStart", 7, 0.25f).transform,
            "endTransform", Obj("FloorEnd", 7, 4.75f).transform, "moveSpeed", 2f, "moveFlg", false);

        Rock("Rock", 19, 6);
        var pitRock = Rock("PitRock", 34.5f, 6);

        var button = Obj("Switch", 3, 0.25f);
        Box(button, 1, 0.5f);
        Sprite(button, "Switch");
        Add<Potato_Switch>(button, "button", button);
        // The switch holds the lift and PitRock as its gimmicks; its start and end marks are 0.45
        // apart, from y 0.25 down to -0.2.
        Add<Rennetro_GimmickBtn>(button, "gimmicks", new Rennetro_GimmickBase[] { lift, pitRock },
            "startpos", Obj("SwitchUp", 3, 0.25f).transform, "endpos", Obj("SwitchDown", 3, -0.2f).transform);

        var log = Obj("Log");
        var logBody = Add<Rigidbody2D>(log);
        Box(log, 1, 1);
        Sprite(log, "Log");
        Add<Potato_Log>(log, "logObj", log, "vel", new Vector2(-5, 0), "rigLog", logBody);
        // The log becomes a prefab and is handed to the trigger at x 24, together with a spawn
        // point at (30, 1).
        Prefab(log);
        var trigger = Obj("LogTrigger", 24, 1.5f);
        // Box returns the trigger's collider, which is passed on as lTCol.
        Add<Potato_LogTrigger>(trigger, "lTrigger", trigger, "lTCol", Box(trigger, 1, 3, true), "logGimmick", log, "logSpawnPoint", new Vector2(30, 1));

        // The goal stands on the second ground, which runs from x 36 to 44.
        Goal(40, 0, stageNo);
        Show();
    }
}
