/*
 * Drives the in-level HUD through the shared test host. Each test loads a level, feeds simulated
 * pinches, swipes, taps, presses and clicks, then checks the camera size, tutorial canvas, enemy
 * panes, drop-down panel, ground target, options and home panels against expected values. Objects
 * are found by scene or prefab name, so renaming one breaks these lookups. Values meant to outlive
 * a level are read back from PlayerPrefs, in one test after Restart and a fresh PlayLevel.
 */
using Rollshot.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Rollshot.Tests
{
    public class HudTests : GameTest
    {
        /// <summary>
        /// Looked up again on every access, through the object tagged CameraController and the
        /// first Camera in it or its children, so a reloaded scene never leaves a stale camera
        /// here.
        /// </summary>
        static Camera MainCamera => GameObject.FindGameObjectWithTag("CameraController").GetComponentInChildren<Camera>();

        [Fact]
        public void PinchZoomsTheCameraWithinItsBounds()
        {
            PlayLevel(3);
            Host.Pinch("in");
            // One pinch in from the level's start size is expected to give 4.4. Five more are
            // expected to stop at the lower bound 3, and eight pinches out at the upper bound 6.
            // The trailing 3 is the decimal precision of the comparison.
            Assert.Equal(4.4f, MainCamera.orthographicSize, 3);
            for (int pinch = 0; pinch < 5; pinch++) Host.Pinch("in");
            Assert.Equal(3f, MainCamera.orthographicSize, 3);
            for (int pinch = 0; pinch < 8; pinch++) Host.Pinch("out");
            Assert.Equal(6f, MainCamera.orthographicSize, 3);
            // Zooming is expected to leave the action counter at zero.
            Assert.Equal(0, Level.playerActionsCounter);
        }

        [Fact]
        public void TutorialAsksForAZoomThenASwipeDownAndIsRemembered()
        {
            PlayLevel(2);
            // Before the zoom step is done, a swipe and a tap are expected to be ignored, so
            // nothing is counted.
            Host.Swipe("down");
            Host.Tap();
            Assert.Equal(0, Level.playerActionsCounter);

            Host.Pinch("in");
            // After the pinch the ZoomIn hint is gone and the SwipeDown hint shows. The tap that
            // follows is still not counted.
            Assert.Null(Host.Find("ZoomIn", true));
            Assert.NotNull(Host.Find("SwipeDown", true));
            Host.Tap();
            Assert.Equal(0, Level.playerActionsCounter);

            Host.Swipe("down");
            // The swipe down ends the tutorial: the player rolls one square down, the CameraCanvas
            // is removed and IsTutorialDone is stored as 1.
            Assert.Equal(new Vector3(-1.5f, 0, -1.5f), PlayerSquare);
            Assert.Null(Host.Find("CameraCanvas", true));
            Assert.Equal(1, PlayerPrefs.GetInt("IsTutorialDone"));

            // After Restart, level 1 is expected to open with no tutorial canvas, which holds only
            // if the stored flag is read back.
            Restart();
            PlayLevel(1);
            Assert.Null(Host.Find("CameraCanvas", true));
        }

        [Fact]
        public void EnemyPanesCountEachTypeInTheirSlots()
        {
            PlayLevel(3);
            Assert.Equal("3", Get<Text>("LevelNumber").text);
            // Pane texts read "X n", with n the number of that enemy type in the level. Level 3 is
            // expected to hold two Peons and one Sniper.
            Assert.Equal("X 2", Host.Find("PeonPane(Clone)", true).GetComponentInChildren<Text>().text);
            Assert.Equal("X 1", Host.Find("SniperPane(Clone)", true).GetComponentInChildren<Text>().text);
            // Panes sit in slots by local position, so the Colonel pane is expected at x 300.
            // Level 3 has no Gasman, so no pane is created for it.
            Assert.Equal(new Vector3(300, 0, 0), Host.Find("ColonelPane(Clone)", true).transform.localPosition);
            Assert.Null(Host.Find("GasmanPane(Clone)", false));
        }

        [Fact]
        public void LastEnemyOfATypeClearsItsPane()
        {
            PlayLevel(1);
            // The tap kills the level's only enemy. Its pane text is emptied, its third child is
            // shown, and the image is dimmed to alpha 0.4 with the outline no longer following the
            // graphic's alpha.
            Host.Tap();
            GameObject pane = Host.Find("PeonPane(Clone)", true);
            Assert.Equal("", pane.GetComponentInChildren<Text>().text);
            Assert.True(pane.transform.GetChild(2).gameObject.activeSelf);
            Assert.Equal(new Color(1, 1, 1, 0.4f), pane.GetComponent<RawImage>().color);
            Assert.False(pane.GetComponent<Outline>().useGraphicAlpha);

            // Pressing a cleared pane is expected to tint its outline dark grey, not the white a
            // live pane gets in the Sniper test.
            Host.Press("PeonPane(Clone)");
            Assert.Equal(new Color(0.1f, 0.1f, 0.1f, 0.5f), pane.GetComponent<Outline>().effectColor);
        }

        [Fact]
        public void PressingAPaneZoomsACopyUntilReleased()
        {
            PlayLevel(3);
            GameObject pane = Host.Find("SniperPane(Clone)", true);
            // The press makes a second clone, with a doubled (Clone) suffix, under ScreenCanvas.
            // It is scaled 2.5 with raycasts off so it cannot take input, the open sound plays,
            // and the original's outline turns white at half alpha.
            Host.Press("SniperPane(Clone)");
            GameObject zoomed = Host.Find("SniperPane(Clone)(Clone)", true);
            Assert.Equal("ScreenCanvas", zoomed.transform.parent.name);
            Assert.Equal(new Vector3(2.5f, 2.5f, 1), zoomed.transform.localScale);
            Assert.False(zoomed.GetComponent<RawImage>().raycastTarget);
            Assert.Equal(new Color(1, 1, 1, 0.5f), pane.GetComponent<Outline>().effectColor);
            Assert.True(Source("enemyPaneZoomOpen").isPlaying);

            // Release destroys the zoomed copy and returns the outline to black at half alpha.
            Host.Release();
            Assert.Null(Host.Find("SniperPane(Clone)(Clone)", false));
            Assert.Equal(new Color(0, 0, 0, 0.5f), pane.GetComponent<Outline>().effectColor);
        }

        [Fact]
        public void DropDownPanelStaysClosedInTheNextLevel()
        {
            PlayLevel(1);
            // The first click closes the panel: the flag goes false, the button shows dropUp and
            // the animator's Close parameter is set to 1.
            Host.Click("DropDownBtn");
            Assert.False(God.isEnemyPanelOpen);
            Assert.Equal("dropUp", Get<Image>("DropDownBtn").sprite.name);
            Assert.Equal(1, Get<Animator>("EnemyIconsPanel").parameters["Close"]);

            // Loading level 2 keeps the panel closed, so only another click opens it again.
            PlayLevel(2);
            Assert.Equal("dropUp", Get<Image>("DropDownBtn").sprite.name);
            Assert.Equal(1, Get<Animator>("EnemyIconsPanel").parameters["Close"]);
            Host.Click("DropDownBtn");
            Assert.True(God.isEnemyPanelOpen);
            Assert.Equal("dropDown", Get<Image>("DropDownBtn").sprite.name);
        }

        [Fact]
        public void GroundTargetMarksTheSpawnUntilThePlayerLeaves()
        {
            PlayLevel(1);
            GameObject target = Host.Find("GroundTarget(Clone)", true);
            // The marker sits on the spawn square and is the first child of its parent. The short
            // wait after the swipe lets it be removed.
            Assert.Equal(PlayerSquare, target.transform.position);
            Assert.Same(target.transform, target.transform.parent.GetChild(0));
            Host.Swipe("up");
            Host.Wait(0.1f);
            Assert.Null(Host.Find("GroundTarget(Clone)", false));
        }

        [Fact]
        public void OptionsPanelPausesTheControlsAndSavesTheVolumes()
        {
            PlayLevel(1);
            Host.Click("OptionsBtn");
            Assert.Equal(1f, Get<Slider>("MusicSlider").value);
            // While options are open the reload button is disabled and a swipe up leaves the
            // player on its start square.
            Assert.False(Get<Button>("ReloadBtn").interactable);
            Host.Swipe("up");
            Assert.Equal(new Vector3(-1.5f, 0, -0.5f), PlayerSquare);

            Host.Set("MusicSlider", 0.3f);
            Host.Set("SFXSlider", 0.6f);
            Host.Click("BloodBtn");
            Assert.Equal("emptyCheck", Get<Image>("BloodBtn").sprite.name);
            // Closing applies and stores the values: music 0.3 on the soundtrack, SFX 0.6 in
            // PlayerPrefs and blood off as 0. The default of 1 makes a missing key fail the check.
            Host.Click("CloseOptions");
            Assert.Equal(0.3f, Source("mainSoundtrack").volume, 3);
            Assert.Equal(0.6f, PlayerPrefs.GetFloat("SFXVolume"), 3);
            Assert.Equal(0, PlayerPrefs.GetInt("IsBloodActivated", 1));
            Host.Swipe("up");
            Assert.Equal(new Vector3(-1.5f, 0, 0.5f), PlayerSquare);
            // Once the panel is closed a swipe moves again, and the footstep source plays at the
            // stored SFX volume.
            Assert.Equal(0.6f, Source("footstepUp").volume, 3);
            // Shot with the blood turned off.
            Host.Swipe("down");
            Host.Swipe("right");
            // The player is expected dead, and no Blood clone appears.
            Assert.False(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerManager>().isAlive);
            Assert.Null(Host.Find("Blood(Clone)", false));
        }

        [Fact]
        public void HomeShopAndBugReportPanels()
        {
            PlayLevel(1);
            Host.Click("HomeBtn");
            Assert.NotNull(Host.Find("AdsRemoverPane", true));
            Assert.True(Get<Button>("AdsRemoverBtn").interactable);
            // Home disables OptionsBtn while it is open, and closing it enables the button again.
            Assert.False(Get<Button>("OptionsBtn").interactable);
            Host.Click("CloseHome");
            Assert.Null(Host.Find("HomePanel", true));
            Assert.True(Get<Button>("OptionsBtn").interactable);

            Host.Click("OptionsBtn");
            // Output captures what the click writes. The OpenURL line is a percent-encoded mailto
            // link, checked here only by its start and one fragment of the body.
            string output = Output(() => Host.Click("BugReport"));
            Assert.Contains("OpenURL: mailto:support@gamestudio.example?subject=%5BBug%20Report%5D%20-%20RollShot&body=Hi%20Rollshot", output);
            Assert.Contains("%0D%0A%0A%20%5BEnter%20details", output);
            Host.Click("CloseOptions");

            // After a loss the shop closes but leaves the level locked.
            Host.Swipe("up");
            Host.Swipe("down");
            Host.Swipe("right");
            // The 2.1 s wait lets the loss screen come up before Shop is clicked. Closing the shop
            // must leave reload disabled and no enemy panel shown.
            Host.Wait(2.1f);
            Host.Click("Shop");
            Assert.NotNull(Host.Find("HomePanel", true));
            Host.Click("CloseShop");
            Assert.Null(Host.Find("HomePanel", true));
            Assert.False(Get<Button>("ReloadBtn").interactable);
            Assert.Null(Host.Find("EnemyIconsPanel", true));
        }
    }
}
