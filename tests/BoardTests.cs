/*
 * Checks the board that a level builds and the paths found across it. The first test loads level
 * 1, then reads the printed occupancy matrix and what each square holds. The second builds a bare
 * grid whose lower corner is fractional and registers one square on it. The third runs
 * shortest-path queries on level 3. Each test gets a fresh world from GameTest, and PlayLevel
 * waits out the intro, so every lookup sees the level after it is set up.
 */
using System.Linq;
using GridFramework.CustomGrids;
using GridFramework.Renderers.Rectangular;
using Rollshot.Example;
using UnityEngine;
using Xunit;

namespace Rollshot.Tests
{
    public class BoardTests : GameTest
    {
        [Fact]
        public void LevelMapRegistersSquaresHolesObstaclesEnemiesPlayerAndRewards()
        {
            PlayLevel(1);

            // The top line prints first. The last line is z = -0.5, where the player at x = -1.5
            // and the Peon at x = 2.5 give the two X marks. The first line's X is the obstacle at
            // (0.5, 1.5). The Potion's square (2.5, 0.5) stays _, so the board spans x -1.5 to 2.5
            // and z -0.5 to 1.5.
            Assert.Equal("Occupied fields are X, free fields are _:\n\n_ _ X _ _ \n_ X _ _ _ \nX _ _ _ X \n", Engine.screenText);
            var rows = ForbiddenTiles.GetSquareBlocs();
            // The matrix has five cells in each line, but one row registers only four squares.
            Assert.Equal(new[] { 5, 4, 5 }, rows.Values.Select(row => row.Count));
            Assert.Equal("Square0,0", rows[0][0].name);
            Assert.Equal("Obstacle", ForbiddenTiles.getObjectFromSquare(new Vector3(0.5f, 0, 1.5f)).tag);
            Assert.False(ForbiddenTiles.getVisibility(new Vector3(0.5f, 0, 1.5f)));
            Assert.Equal("Peon", ForbiddenTiles.getObjectFromSquare(new Vector3(2.5f, 0, -0.5f)).name);
            Assert.Equal("Player", ForbiddenTiles.getObjectFromSquare(new Vector3(-1.5f, 0, -0.5f)).name);
            Assert.Equal(Action.Potion, ForbiddenTiles.getRewardTypeFromSquare(new Vector3(2.5f, 0, 0.5f)));
            Assert.Equal("Potion", ForbiddenTiles.getRewardObjectFromSquare(new Vector3(2.5f, 0, 0.5f)).name);
            // Before the lower corner a square reads as blocked and empty.
            Assert.False(ForbiddenTiles.getWalkability(new Vector3(-2.5f, 0, -0.5f)));
            Assert.Null(ForbiddenTiles.getObjectFromSquare(new Vector3(-1.5f, 0, -1.5f)));
        }

        [Fact]
        public void ABoardWhoseLowerBoundIsFractionalStartsAtItsFirstWholeCell()
        {
            var board = new GameObject("Grid", typeof(RectGrid), typeof(Parallelepiped));
            Parallelepiped box = board.GetComponent<Parallelepiped>();
            box.From = new Vector3(-2.7f, 0, -2.7f);
            box.To = new Vector3(2, 1, 2);
            ForbiddenTiles.Initialize(board.GetComponent<RectGrid>(), box);

            // Whole cells from -2 to 2 on both axes: the top right one is the last square.
            ForbiddenTiles.RegisterSquare(new Vector3(1.5f, 0, 1.5f), true);
            // Every cell not registered prints as X. Only the square registered with true prints
            // as _, and it is last in the first line: lines run from high z to low, and cells run
            // from low x to high.
            Assert.Equal("Occupied fields are X, free fields are _:\n\nX X X _ \nX X X X \nX X X X \nX X X X \n", ForbiddenTiles.MatrixToString());
        }

        [Fact]
        public void ShortestPathGoesAroundObstaclesAndStopsAtTheUnreachable()
        {
            PlayLevel(3);
            var colonel = new Vector3(-2.5f, 0, -1.5f);

            // Row 4 is blocked by an obstacle and a Peon: the path leaves it and comes back.
            Path around = ForbiddenTiles.FindShortestPath(colonel, new Vector3(2.5f, 0, -1.5f), false, true);
            Assert.True(around.isPosReachable);
            Assert.Equal(new Vector2(2.5f, -1.5f), around.pathWayPoints.Last());
            Vector2 previous = new Vector2(colonel.x, colonel.z);
            foreach (Vector2 point in around.pathWayPoints)
            {
                // Each waypoint is one unit from the one before it, to three decimals, so every
                // step goes along x or along z and never diagonally.
                Assert.Equal(1f, Mathf.Abs(point.x - previous.x) + Mathf.Abs(point.y - previous.y), 3);
                Assert.True(point.Equals(around.pathWayPoints.Last()) || ForbiddenTiles.getWalkability(new Vector3(point.x, 0, point.y)));
                previous = point;
            }
            // With only the two ends given, the path has one point fewer than the same route with
            // the flags false, true, whose last point is the target.
            Assert.Equal(around.pathWayPoints.Count - 1, ForbiddenTiles.FindShortestPath(colonel, new Vector3(2.5f, 0, -1.5f)).pathWayPoints.Count);

            // The top left corner is closed in by two obstacles.
            Path closed = ForbiddenTiles.FindShortestPath(colonel, new Vector3(-2.5f, 0, 2.5f));
            Assert.False(closed.isPosReachable);
            Assert.Empty(closed.pathWayPoints);

            // A hole kept as the end square is reached, and not taken for the player.
            Path toHole = ForbiddenTiles.FindShortestPath(colonel, new Vector3(-0.5f, 0, 1.5f), false, true);
            Assert.True(toHole.isPosReachable);
            Assert.False(toHole.isEnemyOnTheFirstPos);

            Path same = ForbiddenTiles.FindShortestPath(colonel, colonel, true, true);
            Assert.True(same.isPosReachable);
            Assert.Empty(same.pathWayPoints);

            // Next to the player, with him considered, the route ends on him.
            Path toPlayer = ForbiddenTiles.FindShortestPath(new Vector3(-1.5f, 0, 0.5f), PlayerSquare, true, true);
            Assert.True(toPlayer.isEnemyOnTheFirstPos);
            Assert.Equal(new[] { new Vector2(-2.5f, 0.5f) }, toPlayer.pathWayPoints);
        }
    }
}
