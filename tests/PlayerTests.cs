/*
 * Checks the player's moves: rolling one square per swipe, refusals at the board edge or a hole,
 * and tap shots that kill an enemy, hit an obstacle or leave the board. ForbiddenTiles tracks
 * which squares are walkable, and Engine.screenText prints the occupancy grid.
 */
using Rollshot.Example;
using UnityEngine;
using Xunit;

namespace Rollshot.Tests
{
    public class PlayerTests : GameTest
    {
        [Fact]
        public void SwipeRollsOneSquareTurnsAndMovesTheRegistration()
        {
            PlayLevel(1);
            var start = new Vector3(-1.5f, 0, -0.5f);

            Host.Swipe("right");
            Assert.Equal(new Vector3(-0.5f, 0, -0.5f), PlayerSquare);
            // The square left becomes walkable again and the new one is taken. The player's
            // forward turns toward the move.
            Assert.True(ForbiddenTiles.getWalkability(start));
            Assert.False(ForbiddenTiles.getWalkability(PlayerSquare));
            Assert.True(GameObject.FindGameObjectWithTag("Player").transform.forward.x > 0);

            Host.Swipe("left");
            Assert.Equal(start, PlayerSquare);
            Assert.True(GameObject.FindGameObjectWithTag("Player").transform.forward.x < 0);
            Host.Swipe("up");
            Assert.Equal(new Vector3(-1.5f, 0, 0.5f), PlayerSquare);
            // The grid prints occupied squares as X, one row per line, and the three accepted
            // swipes are counted.
            Assert.Equal("Occupied fields are X, free fields are _:\n\n_ _ X _ _ \nX X _ _ _ \n_ _ _ _ X \n", Engine.screenText);
            Assert.Equal(3, Level.playerActionsCounter);
        }

        [Fact]
        public void SwipeTowardTheEdgeOrAHoleIsRefused()
        {
            PlayLevel(1);
            // Down and left from the start are refused. Up is accepted and then right is refused,
            // so only one action counts.
            Host.Swipe("down");
            Host.Swipe("left");
            Assert.Equal(new Vector3(-1.5f, 0, -0.5f), PlayerSquare);
            Host.Swipe("up");
            Host.Swipe("right");
            Assert.Equal(new Vector3(-1.5f, 0, 0.5f), PlayerSquare);
            Assert.Equal(1, Level.playerActionsCounter);
        }

        [Fact]
        public void TapShootsTheEnemyInTheRow()
        {
            PlayLevel(1);
            Host.Tap();
            Assert.Null(GameObject.FindGameObjectWithTag("Enemy"));
            Assert.Equal(0, Level.enemyCount);
            // The dead enemy's square is freed.
            Assert.True(ForbiddenTiles.getWalkability(new Vector3(2.5f, 0, -0.5f)));
            Assert.True(Source("playerShot").isPlaying);
        }

        [Fact]
        public void ShotStopsOnAnObstacleWithAnImpactUnderItsBloc()
        {
            PlayLevel(1);
            Host.Swipe("up");
            Host.Swipe("up");
            Host.Tap();
            GameObject impact = Host.Find("Impact(Clone)", true);
            // The impact is parented to the obstacle's square and the enemy survives. The impact
            // is gone within 2 s.
            Assert.Equal("Square2,0", impact.transform.parent.name);
            Assert.Equal(new Vector3(0f, 0.5f, 1.5f), impact.transform.position);
            Assert.True(Source("bulletImpactTree").isPlaying);
            Assert.NotNull(GameObject.FindGameObjectWithTag("Enemy"));
            Host.Wait(2f);
            Assert.Null(Host.Find("Impact(Clone)", false));
        }

        [Fact]
        public void ShotWithNothingInTheRowFliesOffTheBoard()
        {
            // The stored flag skips level 2's tutorial. A touch that begins and ends at the same
            // point is a tap, and SetTouches with no arguments clears the input.
            PlayerPrefs.SetInt("IsTutorialDone", 1);
            PlayLevel(2);
            Engine.SetTouches(new Touch { position = new Vector2(500, 500), phase = TouchPhase.Began });
            Engine.Step(Host.FrameTime);
            Engine.SetTouches(new Touch { position = new Vector2(500, 500), phase = TouchPhase.Ended });
            Engine.Step(Host.FrameTime);
            Engine.SetTouches();
            Host.Wait(0.1f);
            // The projectile passes the grid's upper x bound, the shot counts as one action and
            // both enemies survive.
            Assert.True(Host.Find("Projectile(Clone)", true).transform.position.x > ForbiddenTiles.getGridXBoundaries().y);
            Assert.Equal(1, Level.playerActionsCounter);
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("Enemy").Length);
        }
    }
}
