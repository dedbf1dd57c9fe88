/*
 * Keeps a static grid of Node objects covering the rendered area of a RectGrid, records what each
 * square holds, and searches paths over it. Initialize must run before any other member: it sizes
 * the array from the renderer's From/To bounds, links each node to its orthogonal neighbours, and
 * fixes the origin that GetSquare subtracts to turn a world position into array indices. Blocs
 * write into squares through RegisterSquare and RegisterObject, the get methods read them back,
 * and FindShortestPath walks the neighbour links. All state is static, so every caller shares one
 * grid.
 */
using System.Collections.Generic;
using UnityEngine;
using GridFramework.Extensions.Nearest;
using GridFramework.CustomGrids;
using GridFramework.Renderers.Rectangular;

namespace Rollshot {

    public static class ForbiddenTiles {
        /// <summary>
        /// Indexed [x, z] relative to _originSquare; the first dimension is the x size from
        /// SetMatrixSize and the second the z size.
        /// </summary>
        public static Node[,] _nodesArray;

        public static RectGrid _grid;

        public static Parallelepiped _renderer;

        public static int[] _originSquare;

        /// <summary>
        /// BuildMatrix reads _renderer, so the assignments must come first, and GetSquare needs the
        /// origin from SetOriginSquare. Calling again replaces the array and drops every
        /// registration.
        /// </summary>
        public static void Initialize(RectGrid grid, Parallelepiped renderer) {
            _grid = grid;
            _renderer = renderer;

            BuildMatrix();
            SetOriginSquare();
        }

        /// <summary>
        /// Groups registered blocs by row, the row with the highest z index taking key 0 and blocs
        /// within a row in ascending x order. Rows with no bloc don't use up a key, so keys have no
        /// gaps. Example: rows z = 4, 3, 2 where only 4 and 2 hold blocs give keys 0 (z = 4) and 1
        /// (z = 2).
        /// </summary>
        public static SortedDictionary<int, List<GameObject>> GetSquareBlocs() {
            SortedDictionary<int, List<GameObject>> depthSort = new SortedDictionary<int, List<GameObject>>();

            int horizontalLength = _nodesArray.GetLength(1);
            int verticalLength = _nodesArray.GetLength(0);

            int depth = 0;
            bool isAtLeastOneObjectInDepth = false;

            for (int depthIndex = horizontalLength - 1; depthIndex >= 0; depthIndex--) {
                for (int horizontalIndex = 0; horizontalIndex < verticalLength; horizontalIndex++) {
                    GameObject bloc = _nodesArray[horizontalIndex, depthIndex].blocGameObject;
                    if (bloc != null) {
                        //Is the depth row already registered in our dictionary?
                        List<GameObject> currentDepthList = new List<GameObject>();
                        if (!depthSort.TryGetValue(depth, out currentDepthList)) {
                            //Add new depth row to dictionary
                            depthSort.Add(depth, new List<GameObject>());
                        }

                        depthSort[depth].Add(bloc);
                        isAtLeastOneObjectInDepth = true;
                    }
                }

                if (isAtLeastOneObjectInDepth) {
                    depth++;
                    isAtLeastOneObjectInDepth = false;
                }
            }

            return depthSort;
        }

        /// <summary>
        /// Fills the square under the bloc's position. coordinates hold the bloc's world x and z,
        /// which FindShortestPath truncates to int for its distance estimate and returns as
        /// waypoints. There is no bounds check, so a square outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void RegisterSquare(GameObject p_blocGameObject, bool p_isWalkable, Action p_actionOnTile, GameObject p_rewardObjectOnTile = null, bool p_isSeeThrough = false, int p_cost = 1) {
            int[] nodeSquare = GetSquare(p_blocGameObject.transform.position);

            _nodesArray[nodeSquare[0], nodeSquare[1]].isWalkable = p_isWalkable;
            _nodesArray[nodeSquare[0], nodeSquare[1]].cost = p_cost;
            _nodesArray[nodeSquare[0], nodeSquare[1]].coordinates = new Vector2(p_blocGameObject.transform.position.x, p_blocGameObject.transform.position.z);
            _nodesArray[nodeSquare[0], nodeSquare[1]].actionOnTile = p_actionOnTile;
            _nodesArray[nodeSquare[0], nodeSquare[1]].blocGameObject = p_blocGameObject;
            // With Action.None the stored reward object is left as it was.
            if (p_actionOnTile != Action.None) {
                _nodesArray[nodeSquare[0], nodeSquare[1]].rewardObjectOnTile = p_rewardObjectOnTile;
            }
            _nodesArray[nodeSquare[0], nodeSquare[1]].isSeeThrough = p_isSeeThrough;
        }

        /// <summary>
        /// Changes walkability only; cost, action and objects keep their values.
        /// </summary>
        public static void RegisterSquare(Vector3 positionToRegister, bool p_isWalkable) {
            int[] nodeSquare = GetSquare(positionToRegister);

            _nodesArray[nodeSquare[0], nodeSquare[1]].isWalkable = p_isWalkable;
        }

        public static void RegisterObject(Vector3 vec, GameObject gameObjectToRegister) {
            int[] nodeSquare = GetSquare(vec);
            _nodesArray[nodeSquare[0], nodeSquare[1]].gameObjectOnTile = gameObjectToRegister;
        }

        /// <summary>
        /// After this, getRewardTypeFromSquare reports Action.None for the square.
        /// </summary>
        public static void RemoveRewardOnSquare(Vector3 posToRemoveReward) {
            int[] nodeSquare = GetSquare(posToRemoveReward);

            _nodesArray[nodeSquare[0], nodeSquare[1]].actionOnTile = Action.None;
            _nodesArray[nodeSquare[0], nodeSquare[1]].rewardObjectOnTile = null;
        }

        /// <summary>
        /// A position whose index is negative on either axis counts as not walkable; the guard
        /// covers negative indices only.
        /// </summary>
        public static bool getWalkability(Vector3 vec) {
            int[] nodeSquare = GetSquare(vec);

            if (nodeSquare[0] < 0 || nodeSquare[1] < 0) {
                return false;
            }

            return _nodesArray[nodeSquare[0], nodeSquare[1]].isWalkable;
        }

        /// <summary>
        /// Same negative-index guard; such positions are reported as not see-through.
        /// </summary>
        public static bool getVisibility(Vector3 vec) {
            int[] nodeSquare = GetSquare(vec);

            if (nodeSquare[0] < 0 || nodeSquare[1] < 0) {
                return false;
            }

            return _nodesArray[nodeSquare[0], nodeSquare[1]].isSeeThrough;
        }

        /// <summary>
        /// Raw renderer bounds, not the rounded extent SetMatrixSize uses for the array.
        /// </summary>
        public static Vector2 getGridXBoundaries() {
            Vector2 boundaries = new Vector2(_renderer.From.x, _renderer.To.x);
            return boundaries;
        }

        public static Vector2 getGridZBoundaries() {
            Vector2 boundaries = new Vector2(_renderer.From.z, _renderer.To.z);
            return boundaries;
        }

        public static GameObject getObjectFromSquare(Vector3 vec) {
            int[] nodeSquare = GetSquare(vec);

            if (nodeSquare[0] < 0 || nodeSquare[1] < 0) {
                return null;
            }

            return _nodesArray[nodeSquare[0], nodeSquare[1]].gameObjectOnTile;
        }

        public static Action getRewardTypeFromSquare(Vector3 vec) {
            int[] nodeSquare = GetSquare(vec);

            if (nodeSquare[0] < 0 || nodeSquare[1] < 0) {
                return Action.None;
            }

            return _nodesArray[nodeSquare[0], nodeSquare[1]].actionOnTile;
        }

        public static GameObject getRewardObjectFromSquare(Vector3 posToUseReward) {
            int[] nodeSquare = GetSquare(posToUseReward);

            if (nodeSquare[0] < 0 || nodeSquare[1] < 0) {
                return null;
            }

            return _nodesArray[nodeSquare[0], nodeSquare[1]].rewardObjectOnTile;
        }

        /// <summary>
        /// Checks x (index 0) and z (index 2), stepping by 2 to skip y; bounds are inclusive.
        /// Example: From.x = 0, To.x = 5 accepts x = 5 and rejects 5.1.
        /// </summary>
        public static bool ConstrainCheck(Vector3 target) {
            for (int index = 0; index <= 2; index += 2) {
                bool lower = (target[index] < _renderer.From[index]);
                bool upper = (target[index] > _renderer.To[index]);

                if (lower || upper) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Start and end are projected to y = 0 before lookup. Node fields heuristic and
        /// predecessor serve as scratch state. Waypoints exclude the start square and include the
        /// end only with p_keepEndPoint; if the open list runs dry, isPosReachable is set to false
        /// and the waypoint list is empty.
        /// </summary>
        public static Path FindShortestPath(Vector3 p_startGridPoint, Vector3 p_endGridPoint, bool p_shouldConsiderPlayer = false, bool p_keepEndPoint = false) {
            bool shouldConsiderPlayerFirstTime = true;

            List<Node> open = new List<Node>();
            List<Node> closed = new List<Node>();
            List<Node> path = new List<Node>();
            List<Vector2> pathPoints = new List<Vector2>();

            Path resultPath = new Path();

            int[] pointA = GetSquare(new Vector3(p_startGridPoint.x, 0, p_startGridPoint.z));
            int[] pointB = GetSquare(new Vector3(p_endGridPoint.x, 0, p_endGridPoint.z));

            Node nodePointB = _nodesArray[pointB[0], pointB[1]];
            Node nodePointA = _nodesArray[pointA[0], pointA[1]];
            open.Add(nodePointA);

            while (!closed.Contains(nodePointB)) {
                if (open.Count == 0) {
                    resultPath.isPosReachable = false;
                    break;
                }

                // open is re-sorted after each expansion, so index 0 has the lowest score.
                Node q = open[0]; closed.Add(q); open.Remove(q);

                for (int index = 0; index < q.neighbors.Count; index++) {
                    Node r = q.neighbors[index];
                    // A Player-tagged neighbour is admitted only while the start node is being
                    // expanded, and only when p_shouldConsiderPlayer is set.
                    bool isNeighborPlayerTile = (p_shouldConsiderPlayer && shouldConsiderPlayerFirstTime && r.gameObjectOnTile != null && r.gameObjectOnTile.CompareTag("Player"));

                    // The end square is accepted even when not walkable, so an occupied tile can
                    // be a target.
                    if (r != null && (r.isWalkable || r == nodePointB || isNeighborPlayerTile) && closed.Contains(r) == false) {
                        int[] rCoord = { (int)r.coordinates.x, (int)r.coordinates.y };
                        int[] pointBCoord = { (int)nodePointB.coordinates.x, (int)nodePointB.coordinates.y };
                        // Score is the neighbour's own cost plus Manhattan distance to the end;
                        // distance already travelled is not added. Example: cost 1 at (2, 3) with
                        // the end at (5, 1) gives 1 + 3 + 2 = 6.
                        int newHeur = r.cost + FindHeuristic(rCoord, pointBCoord);

                        // An already open node is re-parented only on a strictly lower score.
                        if ((open.Contains(r) == false || newHeur < r.heuristic)) {
                            r.heuristic = newHeur;
                            r.predecessor = q;

                            if (open.Contains(r) == false) {
                                open.Add(r);
                            }
                        }
                    }
                }

                shouldConsiderPlayerFirstTime = false;

                //Order list by heuristic
                open.Sort(delegate (Node x, Node y) {
                    return x.heuristic.CompareTo(y.heuristic);
                });

                //Found shortest path
                if (closed.Contains(nodePointB)) {
                    // Follows predecessor links back to the start, whose predecessor stays null
                    // because it is closed before any neighbour could set it.
                    Node currentNode = nodePointB;

                    if (p_keepEndPoint) {
                        path.Add(currentNode);
                    }

                    while (currentNode.predecessor != null) {
                        path.Add(currentNode.predecessor);
                        currentNode = currentNode.predecessor;
                    }
                }
            }

            //Add points to path desired
            path.Remove(nodePointA);
            if (!p_keepEndPoint) {
                path.Remove(nodePointB);
            }
            // Example: A → X → Y → B is collected as [Y, X, A], or [B, Y, X, A] with
            // p_keepEndPoint; removing A and reversing gives [X, Y] or [X, Y, B].
            path.Reverse();

            //Path to world points
            foreach (Node node in path) {
                pathPoints.Add(node.coordinates);

                // Set when any waypoint square, not only the first, is unwalkable and holds a
                // Player-tagged object.
                if (!node.isWalkable && node.gameObjectOnTile != null && node.gameObjectOnTile.CompareTag("Player")) {
                    resultPath.isEnemyOnTheFirstPos = true;
                }
            }

            //Clear heuristics
            foreach (Node node in _nodesArray) {
                // These fields live on shared nodes, so every node is reset after each search;
                // otherwise the next search's reconstruction could follow stale predecessor links.
                node.heuristic = 0;
                node.predecessor = null;
            }

            resultPath.pathWayPoints = pathPoints;
            return resultPath;
        }

        /// <summary>
        /// Same order as GetSquareBlocs: highest z row first, x ascending left to right.
        /// </summary>
        public static string MatrixToString() {
            string matrix = "Occupied fields are X, free fields are _:\n\n";

            int horizontalLength = _nodesArray.GetLength(1);
            int verticalLength = _nodesArray.GetLength(0);

            for (int depthIndex = horizontalLength - 1; depthIndex >= 0; depthIndex--) {
                for (int horizontalIndex = 0; horizontalIndex < verticalLength; horizontalIndex++) {
                    bool walkableNode = _nodesArray[horizontalIndex, depthIndex].isWalkable;
                    string nodeInformation = (walkableNode ? "_" : "X") + " ";

                    matrix += nodeInformation;
                }

                matrix += "\n";
            }

            return matrix;
        }
    
        /// <summary>
        /// Two passes because every node must exist before neighbours are linked. Each node gets up
        /// to four neighbours in the order +z, +x, -z, -x; edge squares get three and corners two.
        /// </summary>
        private static void BuildMatrix() {
            int[] matrixSize = SetMatrixSize();

            _nodesArray = new Node[matrixSize[0], matrixSize[2]];
            for (int horizontalIndex = 0; horizontalIndex < matrixSize[0]; horizontalIndex++) {
                for (int depthIndex = 0; depthIndex < matrixSize[2]; depthIndex++) {
                    _nodesArray[horizontalIndex, depthIndex] = new Node();
                    _nodesArray[horizontalIndex, depthIndex].neighbors = new List<Node>();
                }
            }

            for (int horizontalIndex = 0; horizontalIndex < matrixSize[0]; horizontalIndex++) {
                for (int depthIndex = 0; depthIndex < matrixSize[2]; depthIndex++) {
                    if ((depthIndex + 1) < matrixSize[2]) {
                        _nodesArray[horizontalIndex, depthIndex].neighbors.Add(_nodesArray[horizontalIndex, depthIndex + 1]);
                    }
                    if ((horizontalIndex + 1) < matrixSize[0]) {
                        _nodesArray[horizontalIndex, depthIndex].neighbors.Add(_nodesArray[horizontalIndex + 1, depthIndex]);
                    }
                    if ((depthIndex - 1) >= 0) {
                        _nodesArray[horizontalIndex, depthIndex].neighbors.Add(_nodesArray[horizontalIndex, depthIndex - 1]);
                    }
                    if ((horizontalIndex - 1) >= 0) {
                        _nodesArray[horizontalIndex, depthIndex].neighbors.Add(_nodesArray[horizontalIndex - 1, depthIndex]);
                    }
                }
            }
        }
    
        /// <summary>
        /// Per axis, rounds From up and To down and takes the difference. Example: From.x = -0.5,
        /// To.x = 5.5 gives 5 - 0 = 5 columns. The y entry is filled but BuildMatrix ignores it.
        /// </summary>
        private static int[] SetMatrixSize() {
            int[] matrixSize = new int[3];

            for (int index = 0; index < 3; index++) {
                int start = Mathf.CeilToInt(_renderer.From[index]);
                int end = Mathf.FloorToInt(_renderer.To[index]);

                matrixSize[index] = end - start;
            }

            return matrixSize;
        }

        /// <summary>
        /// Grid index of the lower corner, rounded inward as SetMatrixSize does. GetSquare subtracts
        /// it so that corner maps to [0, 0].
        /// </summary>
        private static void SetOriginSquare() {
            Vector3 gridLowerBoundCoordinates = _renderer.From;
            _originSquare = new int[2] { Mathf.CeilToInt(gridLowerBoundCoordinates.x), Mathf.CeilToInt(gridLowerBoundCoordinates.z) };
        }

        /// <summary>
        /// Floors the cell NearestCell returns in grid coordinates and shifts it by _originSquare.
        /// Example: origin [0, 0] and nearest cell (3, 0, 2) give [3, 2]. Positions off the grid
        /// give negative or past-the-end indices.
        /// </summary>
        private static int[] GetSquare(Vector3 vec) {
            Vector3 nearest = Rectangular.NearestCell(_grid, vec, RectGrid.CoordinateSystem.Grid);

            int[] node = new int[2] { Mathf.FloorToInt(nearest.x) - _originSquare[0], Mathf.FloorToInt(nearest.z) - _originSquare[1] };
            return node;
        }

        /// <summary>
        /// Manhattan distance between two [x, z] pairs.
        /// </summary>
        public static int FindHeuristic(int[] currentPos, int[] endPos) {
            int x = currentPos[0] - endPos[0];
            int y = currentPos[1] - endPos[1];

            return Mathf.Abs(x) + Mathf.Abs(y);
        }
    }
}
