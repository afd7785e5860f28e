/*
 * Tests for the main menu, driving its scene scripts. The SceneTest base constructor resets the
 * engine, clears PlayerPrefs and puts the ad stubs back to a ready, finished state before each
 * test. Each test then starts the menu, clicks named methods on named objects, and advances frames
 * or simulated seconds. It asserts on PlayerPrefs values, the active scene, and UI text and
 * sprites. The stubs and engine are static, so tests must not overlap, which the assembly
 * attribute enforces.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the real scripts in the scenes that the example builds, from a clean start.</summary>
public abstract class SceneTest {
    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test. The stub fields
    /// are static, so a value set by an earlier test would carry over without these resets.
    /// </summary>
    protected SceneTest() {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Advertisement.ready = true;
        Advertisement.result = ShowResult.Finished;
        BannerView.showing = false;
        InterstitialAd.shownCount = 0;
    }

    protected static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// These helpers look an object up by name and assume it exists, so call them only while that
    /// object is in the scene.
    /// </summary>
    protected static T Script<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static string Shown(string name) => Script<Text>(name).text;
    protected static string Sprite(string name) => Script<Image>(name).sprite.name;

    /// <summary>Opens the menu and starts a mode, past the first launch's tutorial.</summary>
    protected static void Play(string mode = "Gameplay") {
        // Marks the first launch as done, so the mode button loads that mode instead of sending
        // the player to the tutorial.
        PlayerPrefs.SetInt("AlreadyPlayGame1", 1);
        Scenes.Start();
        Scenes.Click("MainMenuClassic", "OpenClassic", mode);
        // One frame after the click gives the scene it opened a chance to run before the caller
        // asserts anything.
        Engine.Frame();
    }
}

/// <summary>
/// Menu behaviour: the achievement badge, the banner, mode buttons, leaving a mode, the music and
/// sound toggles, the settings panel and the sound manager singleton.
/// </summary>
public class MenuTests : SceneTest {
    /// <summary>
    /// The badge shows unclaimed achievements summed over modes, count minus gotten: (3-1)+(1-0)=3,
    /// then (3-3)+(1-0)=1. At (3-3)+(1-1)=0 the icon is removed.
    /// </summary>
    [Fact]
    public void MainMenuOpensWithTheBadgeOfUnclaimedAchievements() {
        PlayerPrefs.SetString("userId", "u1");
        PlayerPrefs.SetInt("ClassicNumAchie", 3);
        PlayerPrefs.SetInt("ClassicGotten", 1);
        PlayerPrefs.SetInt("BombNumAchie", 1);
        Scenes.Start();
        Vector2 reference = Script<CanvasScaler>("Canvas").referenceResolution;
        Assert.Equal((720f, 1280f), (reference.x, reference.y));
        // AlreadyPlayGame1 is not set yet, so starting the menu wipes userId to empty.
        Assert.Equal(("MainMenu", "MainMenu", ""), (PlayerPrefs.GetString("GameMode"), PlayerPrefs.GetString("ScreenName"), PlayerPrefs.GetString("userId")));
        Assert.Equal("3", Shown("NumAchieText"));

        PlayerPrefs.SetInt("ClassicGotten", 3);
        Engine.Frame();
        Assert.Equal("1", Shown("NumAchieText"));
        PlayerPrefs.SetInt("BombGotten", 1);
        Engine.Frame();
        Assert.Null(GameObject.Find("NotifyIcon"));

        // Once played, the menu keeps userId; with nothing to claim the badge starts hidden.
        PlayerPrefs.SetInt("AlreadyPlayGame1", 1);
        PlayerPrefs.SetString("userId", "u1");
        // Only the engine is reset, not PlayerPrefs, so the values set above carry into the second
        // start.
        Engine.Reset();
        Scenes.Start();
        Assert.Equal("u1", PlayerPrefs.GetString("userId"));
        Assert.Null(GameObject.Find("NotifyIcon"));
    }

    /// <summary>
    /// The banner must still be hidden at 1.4 s and shown by 1.6 s. Opening a mode hides it again.
    /// </summary>
    [Fact]
    public void BannerShowsAfterOneAndAHalfSecondsAndGoesWithTheMenu() {
        Scenes.Start();
        Engine.Wait(1.4f);
        Assert.False(BannerView.showing);
        Engine.Wait(0.2f);
        Assert.True(BannerView.showing);
        Scenes.Click("MainMenuClassic", "OpenClassic", "Gameplay");
        Assert.False(BannerView.showing);
    }

    /// <summary>
    /// The Gameplay button maps to the Classic mode name. Every button leads to LoadingClassic
    /// first.
    /// </summary>
    [Theory]
    [InlineData("Gameplay", "Classic")]
    [InlineData("GameplaySurvival", "Survival")]
    [InlineData("GameplayTimeAttack", "TimeAttack")]
    [InlineData("Tutorial", "Tutorial")]
    public void EachModeButtonSetsItsModeAndLoadsTheLoadingScene(string button, string mode) {
        Scenes.Start();
        Scenes.Click("MainMenuClassic", "OpenClassic", button);
        Assert.Equal((mode, "LoadingClassic"), (PlayerPrefs.GetString("GameMode"), Scene));
    }

    [Fact]
    public void LeavingAModeCountsTheLeaveOnlyForMainMenu() {
        Play();
        Time.timeScale = 0;
        Scenes.Click("MainMenuClassic", "OpenClassic", "MainMenu");
        Engine.Frame();
        // The MainMenu button counts one classic_end and sets timeScale back from 0 to 1.
        Assert.Equal((1, 1f, "MainMenu"), (PlayerPrefs.GetInt("classic_end"), Time.timeScale, Scene));

        Scenes.Click("MainMenuClassic", "OpenClassic", "GameplaySurvival");
        Engine.Frame();
        // MainMenu1 goes back without counting: bomb_end stays 0, but GameMode still becomes
        // MainMenu.
        Scenes.Click("MainMenuClassic", "OpenClassic", "MainMenu1");
        Assert.Equal((0, "MainMenu"), (PlayerPrefs.GetInt("bomb_end"), PlayerPrefs.GetString("GameMode")));

        Engine.Frame();
        Scenes.Click("MainMenuClassic", "OpenClassic", "GameplayTimeAttack");
        Engine.Frame();
        Time.timeScale = 0;
        // An unrecognised button name leaves GameMode unchanged yet still sets timeScale back to
        // 1.
        Scenes.Click("MainMenuClassic", "OpenClassic", "Unknown");
        Assert.Equal(("TimeAttack", 1f), (PlayerPrefs.GetString("GameMode"), Time.timeScale));
    }

    /// <summary>
    /// Each click flips the stored flag between 1 and 0, stops or starts the matching AudioSource
    /// and swaps the button sprite.
    /// </summary>
    [Fact]
    public void MenuTogglesSwitchFlagPlayerAndSprite() {
        Scenes.Start();
        AudioSource music = SoundManager.instance.musicLoop, effect = SoundManager.instance.soundEff;
        Scenes.Click("MainMenuClassic", "ChangeMusicState");
        Assert.Equal((0, false, "musicOff"), (PlayerPrefs.GetInt("IsPlayBgMusic"), music.isPlaying, Sprite("Music-Btn")));
        Scenes.Click("MainMenuClassic", "ChangeMusicState");
        Assert.Equal((1, true, "musicOn"), (PlayerPrefs.GetInt("IsPlayBgMusic"), music.isPlaying, Sprite("Music-Btn")));

        Scenes.Click("MainMenuClassic", "ChangeSoundState");
        Assert.Equal((0, false, "soundOff"), (PlayerPrefs.GetInt("IsPlaySoundSfx"), effect.isPlaying, Sprite("Sound-Btn")));
        Scenes.Click("MainMenuClassic", "ChangeSoundState");
        Assert.Equal((1, true, "soundOn"), (PlayerPrefs.GetInt("IsPlaySoundSfx"), effect.isPlaying, Sprite("Sound-Btn")));
    }

    [Fact]
    public void SettingsPanelZoomsInAndOut() {
        Scenes.Start();
        Scenes.Click("MainMenuClassic", "OpenSetting");
        Engine.Wait(0.2f);
        Assert.Equal((1f, "Setting"), (GameObject.Find("SettingPanel").transform.localScale.x, PlayerPrefs.GetString("ScreenName")));
        // The method name is spelled CLoseSetting as it stands in the scene script. After 0.2 s
        // the panel has shrunk to scale 0 and ScreenName is back to MainMenu.
        Scenes.Click("MainMenuClassic", "CLoseSetting");
        Engine.Wait(0.2f);
        Assert.Equal((0f, "MainMenu"), (GameObject.Find("SettingPanel").transform.localScale.x, PlayerPrefs.GetString("ScreenName")));
    }

    [Fact]
    public void SoundManagerDefaultsToOnAndOneInstanceStaysAcrossScenes() {
        Scenes.Start();
        SoundManager first = SoundManager.instance;
        // On a clean start the sound manager writes defaults: music on, sound on, StopMusic 0.
        Assert.Equal((1, 1, 0), (PlayerPrefs.GetInt("IsPlayBgMusic"), PlayerPrefs.GetInt("IsPlaySoundSfx"), PlayerPrefs.GetInt("StopMusic")));
        Assert.True(first.musicLoop.isPlaying);
        Assert.Equal("musicOn", Sprite("BtnMusic"));

        Scenes.Click("MainMenuClassic", "OpenClassic", "Gameplay");
        Engine.Frame();
        Scenes.Click("MainMenuClassic", "OpenClassic", "MainMenu");
        Engine.Frame();
        Assert.Equal("MainMenu", Scene);
        // A round trip to Gameplay and back keeps the same SoundManager object.
        Assert.Same(first, SoundManager.instance);
        Object.Destroy(first.gameObject);
        Assert.Null(GameObject.Find("SoundManager"));
    }
}
