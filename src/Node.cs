using System.Collections.Generic;
using UnityEngine;

namespace Rollshot
{
    /// <summary>
    /// One board square of the ForbiddenTiles map, with what stands on it and the path-finding
    /// score of the current search.
    /// </summary>
    public class Node
    {
        public List<Node> neighbors;
        public bool isWalkable;
        public bool isSeeThrough;
        public int cost;
        public Vector2 coordinates;
        public Action actionOnTile;
        public GameObject blocGameObject;
        public GameObject rewardObjectOnTile;
        public GameObject gameObjectOnTile;
        public int heuristic;
        public Node predecessor;
    }
}
