/*
 * Runs one enemy's turns on the board. Each player move or shot counts down a counter, and when it
 * runs out the enemy acts. If it sees the player along its row on the side it faces, it shoots;
 * otherwise it takes one step of the kind its movement behavior allows, and a step onto the
 * player's square is a knife attack. The enemy marks its square false in ForbiddenTiles while
 * standing on it and true when it leaves or dies. Start must run before any reaction call, because
 * those calls use the grid and player it caches.
 */
using UnityEngine;
using GridFramework.CustomGrids;

namespace Rollshot
{
    /// <summary>
    /// An enemy that counts the player's actions and, every few of them, shoots the player along
    /// its row, or steps toward him and stabs him when it reaches him.
    /// </summary>
    public class EnemyBehavior : MonoBehaviour
    {
        [SerializeField]
        private EnemyType _enemyType;
        [SerializeField]
        private MovementBehavior _movementBehavior;
        [SerializeField, Tooltip("Player actions to wait between two turns of this enemy")]
        private int _waitTurns = 3;
        [SerializeField]
        private int _health = 1;
        [SerializeField, Tooltip("Object above the enemy where its timer icon is shown")]
        private GameObject _uiInfoTarget;
        [SerializeField]
        private WeaponBehavior _weaponScript;

        /// <summary>
        /// Counts down one per player action and is refilled from _waitTurns; with _waitTurns 3 the
        /// enemy acts on the 3rd, 6th, 9th action and so on.
        /// </summary>
        private int _waitTurnsRemaining;
        /// <summary>
        /// Only East or West; it sets the side FindTarget looks at and the direction of the shot.
        /// </summary>
        private FacingDirection _enemyDirection;
        private RectGrid _grid;
        private LevelManager _levelManager;
        private PlayerManager _playerManager;

        public EnemyType enemyType { get { return _enemyType; } }
        public GameObject UiInfoTarget { get { return _uiInfoTarget; } }
        public int waitTurnsRemaining { get { return _waitTurnsRemaining; } }

        private void Start()
        {
            // The grid is read from the ForbiddenTiles static, so ForbiddenTiles must have set it
            // before this Start.
            _grid = ForbiddenTiles._grid;
            _levelManager = GameObject.FindGameObjectWithTag("LevelContainer").GetComponent<LevelManager>();
            _playerManager = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerManager>();
            _waitTurnsRemaining = _waitTurns;
            // As for the player, any facing with x <= 0 counts as West.
            _enemyDirection = transform.forward.x > 0 ? FacingDirection.East : FacingDirection.West;
            ForbiddenTiles.RegisterSquare(transform.position, false);
            ForbiddenTiles.RegisterObject(transform.position, gameObject);
        }

        /// <summary>
        /// Enemies react as the move starts, so the player counts as standing on his goal square.
        /// </summary>
        public void ReactToPlayerMovement(int i, int j)
        {
            // i and j are the player's step on x and z in grid units, added to his current square.
            CountPlayerAction(_grid.WorldToGrid(_playerManager.transform.position) + new Vector3(i, 0, j));
        }

        public void ReactToPlayerShoot()
        {
            CountPlayerAction(_grid.WorldToGrid(_playerManager.transform.position));
        }

        public void GetHit(int p_damage)
        {
            // Any result of 0 or below kills, so health 1 hit for 2 ends at -1 and dies the same
            // way.
            _health -= p_damage;
            if (_health > 0)
                return;

            // The square is freed in ForbiddenTiles and the level count lowered before Destroy, so
            // later moves and path searches this frame no longer see the enemy.
            ForbiddenTiles.RegisterSquare(transform.position, true);
            ForbiddenTiles.RegisterObject(transform.position, null);
            _levelManager.enemyCount--;
            _levelManager._UIManager.HandleEnemyDeath(_enemyType);
            Destroy(gameObject);
        }

        private void CountPlayerAction(Vector3 p_playerGridPos)
        {
            // The counter is refilled before PlayTurn, so the enemy waits the full count again
            // even when its turn does nothing.
            _waitTurnsRemaining--;
            if (_waitTurnsRemaining <= 0)
            {
                _waitTurnsRemaining = _waitTurns;
                PlayTurn(p_playerGridPos);
            }
        }

        private void PlayTurn(Vector3 p_playerGridPos)
        {
            Vector3 enemyGridPos = _grid.WorldToGrid(transform.position);

            // Shooting wins over moving; Obstacle and None both fall through to a step.
            if (FindTarget(enemyGridPos, p_playerGridPos) == TargetType.Human)
            {
                _weaponScript.WeaponShoot(_enemyDirection, _playerManager.transform.position, _playerManager.gameObject);
                // The hit is dealt at once, in the same call as the shot.
                _playerManager.GetHit();
                return;
            }

            Vector3 nextGridPos = enemyGridPos + FindStep(enemyGridPos, p_playerGridPos);
            // A zero step leaves the enemy where it is, for example FollowHorizontal with the
            // player in the same column.
            if (nextGridPos == enemyGridPos)
                return;
            // Stepping onto the player's square is a knife attack instead.
            if (IsSameSquare(nextGridPos, p_playerGridPos))
            {
                _playerManager.GetHit(true);
                return;
            }
            Vector3 nextPos = _grid.GridToWorld(nextGridPos);
            // An off-board or unwalkable target wastes the turn, as the counter has already been
            // refilled.
            if (!ForbiddenTiles.ConstrainCheck(nextGridPos) || !ForbiddenTiles.getWalkability(nextPos))
                return;

            // Facing changes only on a sideways step; a step on z keeps the old facing.
            if (nextGridPos.x != enemyGridPos.x)
            {
                _enemyDirection = nextGridPos.x > enemyGridPos.x ? FacingDirection.East : FacingDirection.West;
                transform.localRotation = Quaternion.Euler(0, _enemyDirection == FacingDirection.East ? 90 : -90, 0);
            }
            // Old square freed, enemy moved with its own height kept, new square claimed, in that
            // order, so both squares are never claimed at once.
            ForbiddenTiles.RegisterSquare(transform.position, true);
            ForbiddenTiles.RegisterObject(transform.position, null);
            transform.position = new Vector3(nextPos.x, transform.position.y, nextPos.z);
            ForbiddenTiles.RegisterSquare(transform.position, false);
            ForbiddenTiles.RegisterObject(transform.position, gameObject);
        }

        /// <summary>
        /// Human when the player is on this row, on the side the enemy faces, with no square
        /// between them closed to sight; Obstacle when one is.
        /// </summary>
        private TargetType FindTarget(Vector3 p_enemyGridPos, Vector3 p_playerGridPos)
        {
            int direction = _enemyDirection == FacingDirection.East ? 1 : -1;
            // Rows are compared by the floor of z. The player must be strictly ahead on the faced
            // side: facing East (1) at x 2.5 with the player at x 0.5 gives -2, so no target.
            if (!IsSameSquare(new Vector3(0, 0, p_enemyGridPos.z), new Vector3(0, 0, p_playerGridPos.z)) || (p_playerGridPos.x - p_enemyGridPos.x) * direction <= 0)
                return TargetType.None;

            // Enemy at 2.5 facing East, player at 5.5: squares 3.5 and 4.5 are checked, then x 5.5
            // gives 0, which is not above 0.5, and the loop stops before the player's own square.
            for (float x = p_enemyGridPos.x + direction; (p_playerGridPos.x - x) * direction > 0.5f; x += direction)
            {
                if (!ForbiddenTiles.getVisibility(_grid.GridToWorld(new Vector3(x, p_enemyGridPos.y, p_enemyGridPos.z))))
                    return TargetType.Obstacle;
            }
            return TargetType.Human;
        }

        /// <summary>
        /// One square toward the player, in grid units, as the movement behavior allows.
        /// </summary>
        private Vector3 FindStep(Vector3 p_enemyGridPos, Vector3 p_playerGridPos)
        {
            Vector3 toPlayer = p_playerGridPos - p_enemyGridPos;
            switch (_movementBehavior)
            {
                case MovementBehavior.FollowHorizontal:
                    // Less than half a square apart on x counts as the same column and gives no
                    // step; otherwise Sign gives a unit step of +1 or -1.
                    return Mathf.Abs(toPlayer.x) > 0.5f ? new Vector3(Mathf.Sign(toPlayer.x), 0, 0) : Vector3.zero;
                case MovementBehavior.FollowVertical:
                    return Mathf.Abs(toPlayer.z) > 0.5f ? new Vector3(0, 0, Mathf.Sign(toPlayer.z)) : Vector3.zero;
                case MovementBehavior.Follow2Axis:
                    // Uses world positions; only the first waypoint is taken, as the next square,
                    // and turned into a grid offset from the enemy.
                    Path path = ForbiddenTiles.FindShortestPath(transform.position, _grid.GridToWorld(p_playerGridPos), true, true);
                    if (path.pathWayPoints.Count == 0)
                        return Vector3.zero;
                    Vector2 wayPoint = path.pathWayPoints[0];
                    // The waypoint's y holds the world z, so it is placed back at the enemy's
                    // height before conversion.
                    Vector3 wayPointGridPos = _grid.WorldToGrid(new Vector3(wayPoint.x, transform.position.y, wayPoint.y));
                    return new Vector3(wayPointGridPos.x - p_enemyGridPos.x, 0, wayPointGridPos.z - p_enemyGridPos.z);
                default:
                    // Any other movement behavior never moves the enemy.
                    return Vector3.zero;
            }
        }

        private bool IsSameSquare(Vector3 p_first, Vector3 p_second)
        {
            // Only the floors of x and z count and y is ignored, so 2.1 and 2.9 lie on the same
            // square, 2.
            return Mathf.FloorToInt(p_first.x) == Mathf.FloorToInt(p_second.x) && Mathf.FloorToInt(p_first.z) == Mathf.FloorToInt(p_second.z);
        }
    }
}
