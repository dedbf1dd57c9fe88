/*
 * Checks the flow around a level: the timed intro, winning and its stars, saved progress, retry
 * after a loss, and the Menu and Next buttons. Time only moves through Host.Wait, so each expected
 * state is tied to the seconds waited so far. Saved progress is read from God.playerData, with the
 * stars per level decoded from a byte array into a DictInt keyed by level number.
 */
using Rollshot.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Rollshot.Tests
{
    public class LevelFlowTests : GameTest
    {
        static Button Button(string name) => Host.Find(name, false).GetComponent<Button>();

        [Fact]
        public void IntroRaisesTheRowsThenDropsTheEnemiesAndThePlayer()
        {
            // Loading scene 1 directly shows the intro. After 0.1 s the rows are still below the
            // board at y -1.2, no enemy or player exists, reload is disabled and there is no enemy
            // panel.
            SceneManager.LoadScene(1);
            Host.Wait(0.1f);
            Assert.Equal(-1.2f, Host.Find("Square0,2", false).transform.position.y, 3);
            Assert.Null(GameObject.FindGameObjectWithTag("Enemy"));
            Assert.Null(GameObject.FindGameObjectWithTag("Player"));
            Assert.False(Button("ReloadBtn").interactable);
            Assert.Null(Host.Find("EnemyIconsPanel", true));

            // By 1.3 s the rows are at y 0, enemies are in place and the ground target marks the
            // spawn. A swipe still leaves the player there.
            Host.Wait(1.2f);
            Assert.Equal(0f, Host.Find("Square0,2", false).transform.position.y, 3);
            Assert.NotNull(GameObject.FindGameObjectWithTag("Enemy"));
            Assert.Equal(new Vector3(-1.5f, 0, -0.5f), Host.Find("GroundTarget(Clone)", true).transform.position);
            Host.Swipe("up");
            Assert.Equal(new Vector3(-1.5f, 0, -0.5f), PlayerSquare);

            // By 2.8 s the intro is over: reload is enabled, the panel and soundtrack are on, and
            // a swipe moves the player one square up.
            Host.Wait(1.5f);
            Assert.True(Button("ReloadBtn").interactable);
            Assert.NotNull(Host.Find("EnemyIconsPanel", true));
            Assert.True(Source("mainSoundtrack").isPlaying);
            Host.Swipe("up");
            Assert.Equal(new Vector3(-1.5f, 0, 0.5f), PlayerSquare);
        }

        [Fact]
        public void WinningGivesStarsUnlocksTheNextLevelAndSavesIt()
        {
            // Level 1 is opened from the menu's level buttons, and the 4 s wait covers its intro
            // before the winning tap.
            Host.Click("Levels");
            Host.Click("1");
            Host.Wait(4f);
            Host.Tap();
            Assert.Null(Host.Find("CameraCanvas", true));
            // 2.1 s after the win the soundtrack has stopped and the win panel shows middle and
            // right stars full.
            Host.Wait(2.1f);
            Assert.False(Source("mainSoundtrack").isPlaying);
            Assert.NotNull(Host.Find("WinPanel", true));
            Assert.Equal("fullStar", Get<RawImage>("MiddleStar").texture.name);
            Assert.Equal("fullStar", Get<RawImage>("RightStar").texture.name);
            Assert.True(Source("victorySound").isPlaying);

            Restart();
            // After Restart the last played index is 2, level 2 is unlocked and level 3 stays
            // locked. Level 1's third star is full and level 2 shows an empty first star.
            Assert.Equal(2, God.playerData._lastPlayedLevelIndex);
            Host.Click("Levels");
            Assert.True(Get<Button>("2").interactable);
            Assert.False(Get<Button>("3").interactable);
            Assert.Equal("fullStar", Host.Find("1", false).transform.GetChild(2).GetComponent<RawImage>().texture.name);
            Assert.Equal("emptyStar", Host.Find("2", false).transform.GetChild(0).GetComponent<RawImage>().texture.name);
        }

        [Fact]
        public void StarsFollowTheActionCountAndNeverGoDown()
        {
            PlayLevel(1);
            // Five actions, the Peon's turn (the third) off its row.
            foreach (string direction in new[] { "up", "up", "down", "down" }) Host.Swipe(direction);
            Host.Tap();
            Host.Wait(2.1f);
            // Five actions give two stars, and the same count is stored under key 1 of the saved
            // star dictionary.
            Assert.Equal(2, Level.levelsStarsWin);
            Assert.Equal("fullStar", Get<RawImage>("MiddleStar").texture.name);
            Assert.Equal("emptyStar", Get<RawImage>("RightStar").texture.name);
            var stars = BinarySerialisation.ByteArrayToObject<DictInt>(God.playerData._LevelsStarsBytesArray);
            Assert.Equal(2, stars[1]);

            // Retry and an immediate tap make a one-action win, worth three stars.
            Host.Click("Retry");
            Host.Wait(0.5f);
            Host.Tap();
            Assert.Equal(3, Level.levelsStarsWin);
            Host.Wait(2.1f);
            Host.Click("Retry");
            Host.Wait(0.5f);
            // Eleven actions, each of the Peon's turns off its row.
            foreach (string direction in new[] { "up", "up", "down", "up", "down", "up", "down", "up", "down", "down" }) Host.Swipe(direction);
            Host.Tap();
            // Eleven actions drop this win to one star, but the saved entry stays 3, so the stored
            // best never goes down.
            Assert.Equal(1, Level.levelsStarsWin);
            Assert.Equal(3, BinarySerialisation.ByteArrayToObject<DictInt>(God.playerData._LevelsStarsBytesArray)[1]);
        }

        [Fact]
        public void LossRetryResumesTheSoundtrackWithoutTheIntro()
        {
            PlayLevel(1);
            Host.Swipe("up");
            Host.Swipe("down");
            Host.Swipe("right");
            Host.Wait(2.1f);
            AudioSource soundtrack = Source("mainSoundtrack");
            Assert.False(soundtrack.isPlaying);
            float stoppedAt = soundtrack.time;
            // After the loss the soundtrack is paused at a point past 4 s.
            Assert.True(stoppedAt > 4f);

            Host.Click("Retry");
            // Retry respawns the player and enemy with the board already raised, and within 0.2 s
            // playback resumes from a later time, not from the start.
            Assert.NotNull(GameObject.FindGameObjectWithTag("Player"));
            Assert.NotNull(GameObject.FindGameObjectWithTag("Enemy"));
            Assert.Equal(0f, Host.Find("Square0,2", false).transform.position.y, 3);
            Host.Wait(0.2f);
            Assert.True(soundtrack.isPlaying);
            Assert.True(soundtrack.time > stoppedAt);
            Host.Tap();
            // A tap right after retry kills the enemy, so controls are live with no intro.
            Assert.Equal(0, Level.enemyCount);
        }

        [Fact]
        public void LossMenuStopsTheSoundtrackAndOpensTheLevelsPane()
        {
            PlayLevel(1);
            Host.Swipe("up");
            Host.Swipe("down");
            Host.Swipe("right");
            Host.Wait(2.1f);
            Host.Click("Menu");
            // Menu loads scene 0 with the level selection pane open in place of Play, and switches
            // soundtracks.
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.NotNull(Host.Find("LevelSelectionPane", true));
            Assert.Null(Host.Find("Play", true));
            Assert.False(Source("mainSoundtrack").isPlaying);
            Assert.True(Source("menuSoundtrack").isPlaying);
        }

        [Fact]
        public void NextLoadsTheNextLevelOrTheMenuAfterTheLast()
        {
            PlayLevel(1);
            Host.Tap();
            Host.Wait(2.1f);
            Host.Click("Next");
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal("2", Get<Text>("LevelNumber").text);

            PlayLevel(3);
            // Level 3 is treated as the last, so GoToNextScene returns to menu scene 0 with Play
            // shown.
            Level.GoToNextScene();
            Host.Wait(0.1f);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.NotNull(Host.Find("Play", true));
        }
    }
}
