/*
 * Builds each scene the game loads out of bare objects. Start points Engine.BuildScene at Build
 * and loads the main menu. Every later load, including one a script asks for through SceneManager,
 * clears prefabs and runs the builder for that scene name. The builders create objects with the
 * names and tags the game scripts look up, attach the game scripts and fill their fields with
 * placeholder sprites and clips, and move some templates out of the scene into prefabs. Click and
 * Spawn are the host's input: Click reaches an object in the scene or among prefabs and calls a
 * named method on it, and Spawn clones a prefab under the canvas.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part, which the scenes would play: builds each loaded scene's objects by the names and
/// tags the scripts look up, attaches the real scripts and sets their fields as the scene sets them.
/// Sprites and clips are blank placeholders.
/// </summary>
public static class Scenes {
    /// <summary>The loaded scene's prefabs, which are in no scene until they are instantiated.</summary>
    public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// These are created once per run, so every scene's scripts get the same four sprite objects
    /// rather than new ones on each load.
    /// </summary>
    static readonly Sprite musicOn = Art("musicOn"), musicOff = Art("musicOff"), soundOn = Art("soundOn"), soundOff = Art("soundOff");

    /// <summary>Opens the main menu on a 1080 x 1920 screen.</summary>
    public static void Start() {
        Screen.SetResolution(1080, 1920, true);
        // This must be set before Load, because Engine.Load asks BuildScene for the scene's
        // objects and wakes them only after it returns; without it a loaded scene is empty.
        Engine.BuildScene = Build;
        Engine.Load("MainMenu");
    }

    /// <summary>A tap on a button: calls the public method of the script on that object, then a frame runs.</summary>
    public static void Click(string obj, string method, string arg = null) {
        // Find searches only active objects in the scene, so anything else falls through to
        // prefabs, and a name found in neither throws KeyNotFoundException.
        GameObject target = GameObject.Find(obj) ?? prefabs[obj];
        // This takes the first script, on the object or its active children, whose type has a
        // public method of that name. First throws when no script has one.
        MonoBehaviour script = target.GetComponentsInChildren<MonoBehaviour>().First(s => s.GetType().GetMethod(method) != null);
        // DoNotWrapExceptions lets an exception from the game method surface as itself rather than
        // as TargetInvocationException. An argument is passed as one string, so the method must
        // take a single string, or nothing when arg is null.
        script.GetType().GetMethod(method).Invoke(script, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new object[] { arg }, null);
        Engine.Frame();
    }

    /// <summary>Puts a prefab on the canvas, as the board play does with the revive panel and the score pop-up.</summary>
    public static GameObject Spawn(string prefab) => Object.Instantiate(prefabs[prefab], GameObject.Find("Canvas").transform);

    static void Build(string scene) {
        // A load replaces the table, so after it Click and Spawn reach only the new scene's
        // prefabs.
        prefabs.Clear();
        switch (scene) {
            case "MainMenu": MainMenu(); break;
            case "LoadingClassic":
                // The loading scene only forwards. GameMode "MainMenu" goes back to the menu, and
                // any other value, including an unset key read as "", goes to Play. The request is
                // carried out at the end of the next frame that runs.
                SceneManager.LoadScene(PlayerPrefs.GetString("GameMode") == "MainMenu" ? "MainMenu" : "Play");
                break;
            case "Play": Play(); break;
            case "GameOver": GameOver(); break;
        }
    }

    static void MainMenu() {
        Transform canvas = Canvas();
        Add<Image>("Music-Btn", canvas);
        Add<Image>("Sound-Btn", canvas);
        Add<Image>("BtnMusic", canvas);
        Add<Image>("BtnSound", canvas);
        GameObject settings = Add<SettingControl>("SettingPanel", canvas).gameObject;
        settings.transform.localScale = Vector3.zero;
        GameObject notify = Add<Image>("NotifyIcon", canvas).gameObject;
        Add<Text>("NumAchieText", notify.transform);

        var sound = Add<SoundManager>("SoundManager", null);
        sound.soundEff = Add<AudioSource>("SoundEff", sound.transform);
        sound.musicLoop = Add<AudioSource>("MusicLoop", sound.transform);
        sound.musicOn = musicOn; sound.musicOff = musicOff; sound.soundOn = soundOn; sound.soundOff = soundOff;
        Add<AdmobAds>("AdmobAds", null);

        var menu = Add<MainMenuClassic>("MainMenuClassic", null);
        menu.SettingTransform = settings.transform;
        menu.NotifyIcon = notify;
        menu.musicOn = musicOn; menu.musicOff = musicOff; menu.soundOn = soundOn; menu.soundOff = soundOff;
    }

    static void Play() {
        bool survival = PlayerPrefs.GetString("GameMode") == "Survival";
        Transform canvas = Canvas();
        for (int k = 1; k <= 3; k++) Add<SpriteRenderer>("Block", Add("MovingItem" + k, null, "MovingItem" + k).transform);
        // A board at its end: every other slot and the diagonal full, the diagonal bombs in Survival.
        for (int i = 0; i < 100; i++) {
            // The condition i % 11 == 0 picks the diagonal 0, 11, …, 99. Other even indices are
            // full and odd ones empty. For example, 22 (row 2, column 2) is a Bomb in Survival, 24
            // is FullSlot and 25 is EmptySlot.
            string tag = i % 11 == 0 ? (survival ? "Bomb" : "FullSlot") : i % 2 == 0 ? "FullSlot" : "EmptySlot";
            // Two digits, row first and column second, are the layout that Program's Print reads
            // back as X plus row plus column.
            Image slot = Add<Image>("X" + i.ToString("00"), canvas, tag);
            slot.sprite = Art("block");
            if (survival && tag == "Bomb") Add<Text>("Timer", slot.transform, "TextSurvival").text = "9";
        }
        // An unset TotalGems key shows as 0.
        Add<Text>("TotalGems", canvas).text = "" + PlayerPrefs.GetInt("TotalGems");
        Add<Text>("TextCountDown", canvas).text = "30";
        var data = Add<LoadDataClassic>("LoadDataClassic", null);
        data.elementDefault = Art("element_default");
        data.listSprite = new[] { Art("block0"), Art("block1"), Art("block2") };

        var pause = Add("IGM", null);
        // The pause panel has no script. It leaves the scene through Prefab at ControlGP.IGMpanel
        // below, and its zero scale is what a clone starts with.
        pause.transform.localScale = Vector3.zero;
        Add<Image>("BtnMusic", pause.transform);
        Add<Image>("BtnSound", pause.transform);

        var shop = Add<ShopControl>("Shop", null);
        shop.ShopTransform = shop.transform;
        shop.transform.localScale = Vector3.zero;
        shop.gameObject.AddComponent<testAds>();
        Add<Text>("GemShop", shop.transform);

        var revive = Add<ReviveControl>("Revive", null);
        revive.RiviveTransform = revive.transform;
        revive.effect_sprite1 = Art("effect1");
        revive.effect_sprite2 = Art("effect2");
        // Once the shop is a prefab it is out of the root list: it never wakes and Find misses it.
        // ControlGP.Shoppanel below holds that same object, and Click reaches it through
        // prefabs["Shop"].
        revive.Shoppanel = Prefab(shop.gameObject);
        Add<Image>("ViewAdsBtn", revive.transform);
        Add<Text>("Countdown", revive.transform).text = "5";

        var score = Add<ScoreBlock>("ScoreBlock", null);
        score.TextTransform = Add<Text>("ScoreText", score.transform).transform;

        var control = Add<ControlGP>("ControlGP", null);
        control.musicOn = musicOn; control.musicOff = musicOff; control.soundOn = soundOn; control.soundOff = soundOff;
        control.IGMpanel = Prefab(pause);
        control.Shoppanel = shop.gameObject;
        control.parentTransform = canvas;
        control.sfxFeedback = new AudioClip { name = "feedback" };
        // Revive and ScoreBlock leave the scene here, so only Spawn brings them in. Instantiate
        // repoints fields such as RiviveTransform and TextTransform, which refer into the
        // template, at the clone.
        Prefab(revive.gameObject);
        Prefab(score.gameObject);
        Home();
    }

    static void GameOver() {
        Transform canvas = Canvas();
        Add<Text>("HighScore", canvas);
        Add<Text>("CurrentScore", canvas);
        var panel = Add("PanelNextAchie", canvas);
        var hint = Add<Image>("NextAchie", panel.transform);
        var text = Add<Text>("TextNextAchie", hint.transform);
        Add<Image>("NextAchieIcon", hint.transform);
        var over = Add<GameoverSrc>("GameoverSrc", null);
        over.showScore = new AudioClip { name = "showScore" };
        over.parentTransform = canvas;
        over.AchieAll = Add("AchieAll", canvas);
        over.PanelNextAchie = panel;
        over.TextNextAchie = text.gameObject;
        Home();
    }

    /// <summary>The way back to the menu: a button whose OnClick calls MainMenuClassic.OpenClassic on a prefab.</summary>
    static void Home() => Prefab(Add<MainMenuClassic>("MainMenuClassic", null).gameObject);

    /// <summary>
    /// Each scene builds its own Canvas root, and Spawn finds it by that name.
    /// </summary>
    static Transform Canvas() => Add<CanvasScaler>("Canvas", null).transform;

    /// <summary>
    /// Prefabs are keyed by the template's name, so a later template with the same name replaces
    /// the earlier one.
    /// </summary>
    static GameObject Prefab(GameObject template) => prefabs[template.name] = Engine.Prefab(template);

    static GameObject Add(string name, Transform parent, string tag = "Untagged") {
        // The constructor already lists the object as a root. SetParent(null) takes it off and
        // adds it back, so a null parent leaves a root object.
        var g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent);
        return g;
    }

    /// <summary>
    /// AddComponent wakes nothing during a build, because Engine.Load runs BuildScene with loading
    /// set. The scripts wake together once Build returns, after every field set here is in place.
    /// </summary>
    static T Add<T>(string name, Transform parent, string tag = "Untagged") where T : Component, new() =>
        Add(name, parent, tag).AddComponent<T>();

    /// <summary>
    /// Each call makes a new Sprite, so two calls with one name give objects that == tells apart.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };
}
