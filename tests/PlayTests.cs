/*
 * Tests for the play scene, reached through Play() past the tutorial in all but the first test.
 * They cover the pause menu, the in-game sound toggles, the shop and its timed pause, and rewarded
 * videos. They also cover the revive panel's gem, video and decline paths, the game over screen
 * and the score pop-up. The board is read through slots named X plus an index, and the three
 * moving pieces through their tint, which opening a panel dims and closing one restores. Several
 * tests reset only the engine between two runs, so PlayerPrefs counters carry from the first run
 * to the second.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class PlayTests : SceneTest {
    /// <summary>
    /// dimmed is the half grey, half transparent tint the pieces get while a panel is open; plain
    /// is opaque white, restored on close.
    /// </summary>
    static readonly Color dimmed = new Color(0.5f, 0.5f, 0.5f, 0.5f), plain = new Color(1, 1, 1, 1);

    /// <summary>
    /// Reads the material colour of the first SpriteRenderer under the object tagged MovingItem1,
    /// MovingItem2 or MovingItem3.
    /// </summary>
    static Color Piece(int k) => GameObject.FindGameObjectWithTag("MovingItem" + k).GetComponentsInChildren<SpriteRenderer>()[0].material.color;
    /// <summary>
    /// The slot index is row times ten plus column: X68 is row 6, column 8, and X70 to X99 are rows
    /// 7 to 9.
    /// </summary>
    static string Slot(int i) => GameObject.Find("X" + i).tag;

    /// <summary>
    /// On first launch the chosen mode is kept in GameMode1 and the tutorial runs in its place.
    /// After that, picking Gameplay goes straight to Classic.
    /// </summary>
    [Fact]
    public void FirstLaunchKeepsTheChosenModeAndPlaysTheTutorial() {
        Scenes.Start();
        Scenes.Click("MainMenuClassic", "OpenClassic", "GameplaySurvival");
        Engine.Wait(0.1f);
        Assert.Equal(("Survival", "Tutorial", "Play"), (PlayerPrefs.GetString("GameMode1"), PlayerPrefs.GetString("GameMode"), Scene));

        Scenes.Click("MainMenuClassic", "OpenClassic", "MainMenu");
        Engine.Frame();
        Scenes.Click("MainMenuClassic", "OpenClassic", "Gameplay");
        Engine.Wait(0.1f);
        Assert.Equal(("Classic", "Play"), (PlayerPrefs.GetString("GameMode"), Scene));
    }

    [Fact]
    public void PauseMenuZoomsInWhileTimeIsFrozen() {
        Play();
        // Set before opening, so the music sprite shows that the menu reads the flag when it
        // opens.
        PlayerPrefs.SetInt("IsPlayBgMusic", 0);
        Scenes.Click("ControlGP", "OpenIGM");
        Engine.Wait(0.2f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(Vector3.one, GameObject.Find("IGM(Clone)").transform.localScale);
        // Only the spawned clone animates to full size; the prefab keeps its zero scale.
        Assert.Equal(Vector3.zero, Scenes.prefabs["IGM"].transform.localScale);
        Assert.Equal(("musicOff", "soundOn", "IGM"), (Sprite("BtnMusic"), Sprite("BtnSound"), PlayerPrefs.GetString("ScreenName")));
        Assert.All(new[] { 1, 2, 3 }, k => Assert.Equal(dimmed, Piece(k)));
    }

    /// <summary>
    /// The toggles work when called through either ControlGP or SoundManager, and both flip the
    /// same flags. Turning sound back on plays the feedback clip.
    /// </summary>
    [Fact]
    public void InGameTogglesSwitchFlagPlayerAndSprite() {
        Play();
        Scenes.Click("ControlGP", "OpenIGM");
        AudioSource music = SoundManager.instance.musicLoop, effect = SoundManager.instance.soundEff;
        Scenes.Click("ControlGP", "ControlBgMusic");
        Assert.Equal((0, false, "musicOff"), (PlayerPrefs.GetInt("IsPlayBgMusic"), music.isPlaying, Sprite("BtnMusic")));
        Scenes.Click("SoundManager", "ControlBgMusic");
        Assert.Equal((1, true, "musicOn"), (PlayerPrefs.GetInt("IsPlayBgMusic"), music.isPlaying, Sprite("BtnMusic")));

        Scenes.Click("SoundManager", "ControlSoundSfx");
        Assert.Equal((0, "soundOff"), (PlayerPrefs.GetInt("IsPlaySoundSfx"), Sprite("BtnSound")));
        Scenes.Click("ControlGP", "ControlSoundSfx");
        Assert.Equal((1, "soundOn", "feedback", true), (PlayerPrefs.GetInt("IsPlaySoundSfx"), Sprite("BtnSound"), effect.clip.name, effect.isPlaying));
    }

    [Fact]
    public void ShopPausesAndClosesBackToPlayOrToTheRevive() {
        PlayerPrefs.SetInt("TotalGems", 7);
        Play();
        Scenes.Click("ControlGP", "OpenShop");
        // Opening the shop shows the stored gem count, sets ScreenName and dims the pieces at
        // once.
        Assert.Equal(("7", "Shop", dimmed), (Shown("GemShop"), PlayerPrefs.GetString("ScreenName"), Piece(1)));
        Engine.Wait(0.2f);
        // The shop pauses time only after its opening animation: time still runs at 0.2 s and is
        // frozen by 0.3 s.
        Assert.Equal(1f, Time.timeScale);
        Engine.Wait(0.1f);
        Assert.Equal((0f, 1f), (Time.timeScale, GameObject.Find("Shop(Clone)").transform.localScale.x));

        // The count is changed while the shop is open to check that closing it reads TotalGems
        // again, showing 9 rather than 7.
        PlayerPrefs.SetInt("TotalGems", 9);
        Scenes.Click("Shop(Clone)", "CloseShop");
        Assert.Equal((1f, plain, plain, plain, "9"), (Time.timeScale, Piece(1), Piece(2), Piece(3), Shown("TotalGems")));
        Engine.Wait(0.15f);
        Assert.Equal("ActionPhase", PlayerPrefs.GetString("ScreenName"));
        Assert.Null(GameObject.Find("Shop(Clone)"));

        Scenes.Click("ControlGP", "OpenShop");
        Engine.Wait(0.3f);
        // CloseShop1 returns to Revival where CloseShop returns to ActionPhase, each about 0.15 s
        // later, when the shop object is gone.
        Scenes.Click("Shop(Clone)", "CloseShop1");
        Engine.Wait(0.15f);
        Assert.Equal("Revival", PlayerPrefs.GetString("ScreenName"));
        Assert.Null(GameObject.Find("Shop(Clone)"));

        // Closed before the pause comes: the pause is dropped and the close tween ends.
        Scenes.Click("ControlGP", "OpenShop");
        Engine.Wait(0.15f);
        Scenes.Click("Shop(Clone)", "CloseShop");
        Engine.Wait(0.3f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("Shop(Clone)"));
    }

    /// <summary>
    /// A finished video adds 5 gems, updates the shop label and sets SaveToPost. A skipped one
    /// leaves the total at 5.
    /// </summary>
    [Fact]
    public void FinishedRewardedVideoAddsFiveGemsAndASkippedOneNone() {
        Play();
        Scenes.Click("ControlGP", "OpenShop");
        Scenes.Click("Shop(Clone)", "ShowRewardedAd");
        Assert.Equal((5, "5", 1), (PlayerPrefs.GetInt("TotalGems"), Shown("GemShop"), PlayerPrefs.GetInt("SaveToPost")));
        Advertisement.result = ShowResult.Skipped;
        Scenes.Click("Shop(Clone)", "ShowRewardedAd");
        Assert.Equal(5, PlayerPrefs.GetInt("TotalGems"));
    }

    [Fact]
    public void RevivePanelHidesTheVideoButtonWithoutAnAdOrOnceViewed() {
        Play();
        // Each panel is destroyed before the next spawn, so Find sees only the newest panel's
        // button.
        GameObject panel = Scenes.Spawn("Revive");
        Assert.NotNull(GameObject.Find("ViewAdsBtn"));
        Object.Destroy(panel);
        Advertisement.ready = false;
        panel = Scenes.Spawn("Revive");
        Assert.Null(GameObject.Find("ViewAdsBtn"));
        Object.Destroy(panel);
        Advertisement.ready = true;
        PlayerPrefs.SetInt("ViewedAds", 1);
        Scenes.Spawn("Revive");
        Assert.Null(GameObject.Find("ViewAdsBtn"));
    }

    [Fact]
    public void GemReviveAtExactCostClearsTheBottomRows() {
        PlayerPrefs.SetInt("TotalGems", 10);
        Play();
        // With riviveTimes at 2 the revive takes all 10 gems, so holding exactly the price is
        // enough.
        LoadDataClassic.riviveTimes = 2;
        Scenes.Spawn("Revive");
        Scenes.Click("Revive(Clone)", "RiviveMethod");
        Assert.Equal((0, "0", "ActionPhase"), (PlayerPrefs.GetInt("TotalGems"), Shown("TotalGems"), PlayerPrefs.GetString("ScreenName")));
        // Rows 7 to 9 (slots 70 to 99) are emptied while row 6 is left alone, X68 staying full.
        Assert.All(Enumerable.Range(70, 30), i => Assert.Equal("EmptySlot", Slot(i)));
        Assert.Equal(("FullSlot", "EmptySlot"), (Slot(68), Slot(69)));
        // Rows 7 to 9 held 6, 5 and 6 blocks; column 7 held one, at X77.
        Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 6, 5, 6 }, LoadDataClassic.checkX);
        Assert.Equal(1, LoadDataClassic.checkY[7]);
        // Cleared slots first show the effect1 sprite and go back to element_default within a
        // second, when the panel is also gone.
        Assert.Equal("effect1", Sprite("X70"));
        Engine.Wait(1f);
        Assert.Equal("element_default", Sprite("X70"));
        Assert.Null(GameObject.Find("Revive(Clone)"));
    }

    [Fact]
    public void GemReviveInSurvivalDefusesBombsAndInTimeAttackRestoresTheClock() {
        PlayerPrefs.SetInt("TotalGems", 10);
        Play("GameplaySurvival");
        Scenes.Spawn("Revive");
        Scenes.Click("Revive(Clone)", "RiviveMethod");
        // In Survival the revive also removes every Bomb-tagged object and blanks the survival
        // counters. X11 stays full with block2 while X77 is cleared.
        Assert.Equal(("FullSlot", "block2", "EmptySlot"), (Slot(11), Sprite("X11"), Slot(77)));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bomb"));
        Assert.All(GameObject.FindGameObjectsWithTag("TextSurvival"), t => Assert.Equal("", t.GetComponent<Text>().text));

        Engine.Reset();
        Play("GameplayTimeAttack");
        // In TimeAttack the countdown, set low here, is put back to 30 by the revive.
        Script<Text>("TextCountDown").text = "4";
        Scenes.Spawn("Revive");
        Scenes.Click("Revive(Clone)", "RiviveMethod");
        Assert.Equal(("30", 0), (Shown("TextCountDown"), PlayerPrefs.GetInt("TotalGems")));
    }

    [Fact]
    public void GemReviveShortOfGemsOpensTheShop() {
        PlayerPrefs.SetInt("TotalGems", 4);
        Play();
        Scenes.Spawn("Revive");
        Scenes.Click("Revive(Clone)", "RiviveMethod");
        // With 4 gems the revive opens the shop as ShopRevival and leaves both the gems and the
        // board untouched.
        Assert.Equal(("ShopRevival", 4, "FullSlot"), (PlayerPrefs.GetString("ScreenName"), PlayerPrefs.GetInt("TotalGems"), Slot(70)));
        Assert.NotNull(GameObject.Find("Shop(Clone)"));
    }

    [Fact]
    public void VideoReviveClearsTheRowsForFreeOnlyWhenTheAdIsFinished() {
        PlayerPrefs.SetInt("TotalGems", 3);
        Play();
        Scenes.Spawn("Revive");
        // With the countdown at 0 the video button does nothing: PressAds stays 0 and the board is
        // kept.
        Script<Text>("Countdown").text = "0";
        Scenes.Click("Revive(Clone)", "ContinueWithAds");
        Assert.Equal((0, "FullSlot"), (PlayerPrefs.GetInt("PressAds"), Slot(70)));

        Script<Text>("Countdown").text = "3";
        Advertisement.result = ShowResult.Skipped;
        // A skipped video sets PressAds to 1 but clears nothing and leaves the panel open.
        Scenes.Click("Revive(Clone)", "ContinueWithAds");
        Assert.Equal((1, "FullSlot"), (PlayerPrefs.GetInt("PressAds"), Slot(70)));
        Assert.NotNull(GameObject.Find("Revive(Clone)"));

        // The game is paused behind the panel; a finished video lets time run again.
        Time.timeScale = 0;
        Advertisement.result = ShowResult.Finished;
        Scenes.Click("Revive(Clone)", "ContinueWithAds");
        // A finished video clears the rows without spending gems, marks ViewedAds and sets
        // PressAds back to 0.
        Assert.Equal(("EmptySlot", 3, 1, 0, "ActionPhase"), (Slot(70), PlayerPrefs.GetInt("TotalGems"), PlayerPrefs.GetInt("ViewedAds"), PlayerPrefs.GetInt("PressAds"), PlayerPrefs.GetString("ScreenName")));
        Engine.Wait(1f);
        Assert.Equal("element_default", Sprite("X70"));
        Assert.Null(GameObject.Find("Revive(Clone)"));
    }

    /// <summary>
    /// A score equal to the best (57 against 57) is not kept, and IsPostFB and updateClassic stay
    /// 0. 58 becomes the new best and sets both. classic_end goes from 1 to 2 because PlayerPrefs
    /// outlive Engine.Reset.
    /// </summary>
    [Fact]
    public void DecliningTheReviveKeepsOnlyABeatenBestAndEndsTheRun() {
        PlayerPrefs.SetInt("HighScoreClassic", 57);
        Play();
        LoadDataClassic.ClassicScore = 57;
        Scenes.Spawn("Revive");
        Scenes.Click("Revive(Clone)", "SkipCountDown");
        Assert.Equal(("GameOver", 0, 0, 1), (Scene, PlayerPrefs.GetInt("IsPostFB"), PlayerPrefs.GetInt("updateClassic"), PlayerPrefs.GetInt("classic_end")));

        Engine.Reset();
        Play();
        LoadDataClassic.ClassicScore = 58;
        Scenes.Spawn("Revive");
        Scenes.Click("Revive(Clone)", "SkipCountDown");
        Assert.Equal((58, 1, 1, 2), (PlayerPrefs.GetInt("HighScoreClassic"), PlayerPrefs.GetInt("IsPostFB"), PlayerPrefs.GetInt("updateClassic"), PlayerPrefs.GetInt("classic_end")));
    }

    [Fact]
    public void GameOverShowsTheBestAndCountsUpTheScore() {
        PlayerPrefs.SetInt("HighScoreClassic", 80);
        Play();
        LoadDataClassic.ClassicScore = 57;
        Scenes.Spawn("Revive");
        Scenes.Click("Revive(Clone)", "SkipCountDown");
        // Game over shows the stored best of 80 and one interstitial. NextAchie has one child but
        // no Image of its own.
        Assert.Equal(("80", 1, 1), (Shown("HighScore"), InterstitialAd.shownCount, GameObject.Find("NextAchie").transform.childCount));
        Assert.Null(Script<Image>("NextAchie"));
        Engine.Wait(0.05f);
        // The score counts up from 0: 30 after 0.05 s and the full 57 by 0.15 s.
        Assert.Equal("30", Shown("CurrentScore"));
        Engine.Wait(0.1f);
        Assert.Equal("57", Shown("CurrentScore"));

        PlayerPrefs.SetInt("IsPostFB", 1);
        // Setting IsPostFB makes the next frame switch ScreenName to AchieInGO. Closing then
        // shrinks AchieAll to zero scale.
        Engine.Frame();
        Assert.Equal("AchieInGO", PlayerPrefs.GetString("ScreenName"));
        Scenes.Click("GameoverSrc", "closeAllAchie");
        Engine.Wait(0.2f);
        Assert.Equal(Vector3.zero, GameObject.Find("AchieAll").transform.localScale);
    }

    [Fact]
    public void ScorePopUpRisesAndIsGoneAfterASecond() {
        Play();
        Scenes.Spawn("ScoreBlock");
        Engine.Wait(0.5f);
        // Half a second in, the pop-up has risen to y = 2, checked to two decimals. By one second
        // it is destroyed.
        Assert.Equal(2f, GameObject.Find("ScoreText").transform.position.y, 2);
        Engine.Wait(0.5f);
        Assert.Null(GameObject.Find("ScoreText"));
    }
}
