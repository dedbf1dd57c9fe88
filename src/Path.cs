using System.Collections.Generic;
using UnityEngine;

namespace Rollshot
{
    /// <summary>
    /// Result of ForbiddenTiles.FindShortestPath: the waypoints in walking order.
    /// </summary>
    public class Path
    {
        public List<Vector2> pathWayPoints = new List<Vector2>();
        public bool isPosReachable = true;
        public bool isEnemyOnTheFirstPos;
    }
}
