/*
 * Drives levels through the host with swipes, taps and waits, then checks what enemies do in
 * reply. It covers the timer icon's count and colour, a shot along the player's row that loses the
 * level, enemies that step toward the player and stab him, and the enemy pane count after a kill.
 * Each test starts from GameTest's fresh world and reads the player and level through its helpers.
 */
using Rollshot.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Rollshot.Tests
{
    public class EnemyTests : GameTest
    {
        static Text TimerText => Host.Find("TimerIcon(Clone)", true).GetComponentInChildren<Text>();

        static PlayerManager Player => GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerManager>();

        [Fact]
        public void TimerIconCountsThePlayerActionsAndTurnsOrangeAtOne()
        {
            PlayLevel(1);
            Assert.Equal("3", TimerText.text);
            // The icon stands 1.5 above the Peon's square (2.5, -0.5) that BoardTests finds on
            // level 1.
            Assert.Equal(new Vector3(2.5f, 1.5f, -0.5f), Host.Find("TimerIcon(Clone)", true).transform.position);
            Host.Swipe("up");
            Host.Swipe("down");
            Assert.Equal("1", TimerText.text);
            Assert.Equal(new Color(1, 0.4f, 0, 1), TimerText.color);
            Assert.Equal(new Color(1, 0.4f, 0, 1), Host.Find("TimerIcon(Clone)", true).GetComponent<RawImage>().color);
            // After two actions, the count returns to 3 and to white on this third one. In the
            // next test, the same first two moves followed by right get the player shot, while up
            // here leaves him alive.
            Host.Swipe("up");
            Assert.Equal("3", TimerText.text);
            Assert.Equal(Color.white, TimerText.color);
            Assert.True(Player.isAlive);
        }

        [Fact]
        public void EnemyFacingThePlayerOnItsRowShootsHimAndTheLevelIsLost()
        {
            PlayLevel(1);
            Host.Swipe("up");
            Host.Swipe("down");
            Host.Swipe("right");
            Assert.False(Player.isAlive);
            Assert.True(Source("enemyShot").isPlaying);
            // The blood appears one unit above the player's starting square from BoardTests,
            // (-1.5, -0.5).
            Assert.Equal(new Vector3(-1.5f, 1, -0.5f), Host.Find("Blood(Clone)", true).transform.position);
            Assert.Equal(1, GameObject.FindGameObjectWithTag("Player").GetComponent<Animator>().parameters["Die"]);
            // The loss panel and the defeat sound are checked only after two seconds have passed.
            Host.Wait(2f);
            Assert.NotNull(Host.Find("LoosePanel", true));
            Assert.True(Source("defeatSound").isPlaying);
        }

        [Fact]
        public void FollowingEnemiesStepTowardThePlayerAndStabHim()
        {
            // The flag is stored in this test's own data folder, so it does not reach other tests.
            PlayerPrefs.SetInt("IsTutorialDone", 1);
            PlayLevel(2);
            Transform infantry = Host.Find("Infantry", true).transform, gasman = Host.Find("Gasman", true).transform;

            Host.Swipe("right");
            Host.Swipe("left");
            Assert.Equal(new Vector3(-1.5f, 0, 0.5f), infantry.position);
            // The board follows the move: the infantry's new square is blocked, and the square
            // above it, (-1.5, 1.5), is free.
            Assert.False(ForbiddenTiles.getWalkability(infantry.position));
            Assert.True(ForbiddenTiles.getWalkability(new Vector3(-1.5f, 0, 1.5f)));

            Host.Swipe("right");
            Assert.Equal(new Vector3(0.5f, 0, -1.5f), gasman.position);
            Assert.True(gasman.forward.x < 0);

            Host.Swipe("left");
            Assert.Equal(new Vector3(-1.5f, 0, 0.5f), infantry.position);
            Assert.False(Player.isAlive);
            Assert.True(Source("knifeKill").isPlaying);
        }

        [Fact]
        public void KilledEnemyLowersItsPaneCount()
        {
            PlayLevel(3);
            Assert.Equal("X 2", Host.Find("PeonPane(Clone)", true).GetComponentInChildren<Text>().text);
            Host.Tap();
            Assert.Equal("X 1", Host.Find("PeonPane(Clone)", true).GetComponentInChildren<Text>().text);
            Assert.Equal(3, Level.enemyCount);
            // The stub's tag search skips inactive objects, so this counts only the enemies still
            // active after the kill.
            Assert.Equal(3, GameObject.FindGameObjectsWithTag("Enemy").Length);
            Host.Wait(0.1f);
            int timers = 0;
            // Only direct children of the canvas are counted, by name. After a tenth of a second,
            // three timer icons remain.
            foreach (Transform child in Host.Find("ScreenCanvas", true).transform)
                if (child.name == "TimerIcon(Clone)") timers++;
            Assert.Equal(3, timers);
        }
    }
}
