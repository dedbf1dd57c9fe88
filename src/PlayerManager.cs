/*
 * Controls the player piece on a rectangular grid. NextMove checks a one-tile step, sets a goal
 * and raises _doMove; Update then calls Move each frame until the piece snaps onto the goal, and a
 * UnityEvent runs OnPlayerMoved to re-register the occupied square. Attack scans the tiles along
 * the facing row through the static ForbiddenTiles tables and shoots the first blocking obstacle
 * or enemy, or else fires off past the grid edge. Both moves and attacks add to the level's action
 * counter. Every move also tells each Enemy-tagged object which way the player went.
 */
using UnityEngine;
using GridFramework.CustomGrids;
using GridFramework.Extensions.Align;
using UnityEngine.Events;

namespace Rollshot
{
    public class PlayerManager : MonoBehaviour
    {
        /// <summary>
        /// Last settled world position. UpdatePositionSquare frees this square when a new one is
        /// registered, and Move returns the player here if the goal becomes unwalkable.
        /// </summary>
        private Vector3 _previousPlayerPosition;
        /// <summary>
        /// Only East or West is ever assigned, so vertical moves keep the last horizontal facing;
        /// that facing picks the shot direction and the run animation.
        /// </summary>
        private FacingDirection _playerDirection;
        [Header("Player Attributes")]
        [Space(10)]
        [SerializeField]
        private WeaponBehavior _weaponScript;
        private bool _doMove = false;
        private Vector3 _goal;
        private float _moveSpeed;
        /// <summary>
        /// Height restored after every snap to the grid, because the alignment may change the Y
        /// coordinate.
        /// </summary>
        private float _startingYposition;
        /// <summary>
        /// Reset at the start of each Attack; it tells the scan whether the fallback shot past the
        /// edge is still needed.
        /// </summary>
        bool _isShotFired = false;

        private Animator _playerAnimator;
        private UnityEvent _playerEvent;

        private RectGrid _grid;
        LevelManager _levelManager;

        [SerializeField]
        private GameObject _bloodEffectPrefab;

        [Range(0f, 3f)]
        private float _minAttackWait = .35f;                    // Minimum time to wait before player can shot if projectile type weapon
        [SerializeField, Tooltip("Step time to move from one tile to another")]
        private float _stepTime = .3f;                          // Time to move on an X axis of 1 tile
        [SerializeField]
        private float _attackAnimSpeed = .7f,                  // Time to wait from one attack to an other
            _attackLength = 1f;                                 // Length of the attack animatiion
        private bool _isAlive = true;                           // Player state
        private int _attackDmg = 1;

        public bool doMove { get { return _doMove; } set { _doMove = value; } }       // Play movement animation in Update
        public float minAttackWait { get { return _minAttackWait; } }
        public float attackAnimSpeed { get { return _attackAnimSpeed; } }
        public float attackLength { get { return _attackLength; } }
        public bool isAlive { get { return _isAlive; } }


        // Use this for initialization

        void Awake()
        {
            _startingYposition = transform.position.y;
            _playerAnimator = gameObject.GetComponent<Animator>();
            // The grid comes from a static on ForbiddenTiles during Awake, so it must already be
            // set when this object awakes.
            _grid = ForbiddenTiles._grid;
        }

        void Start()
        {
            _levelManager = GameObject.FindGameObjectWithTag("LevelContainer").GetComponent<LevelManager>();
            Transform childTransform = transform;
            // childTransform is the same Transform as transform, so the alignment moves the player
            // itself; the next line then restores the original height.
            Align.Rectangular.AlignTransform(_grid, childTransform);
            transform.position = new Vector3(childTransform.position.x, _startingYposition, childTransform.position.z);
            _previousPlayerPosition = transform.position;
            // Initial facing comes from the placed rotation: a positive forward X means East, and
            // anything else, including zero, means West.
            if (transform.forward.x > 0)
                _playerDirection = FacingDirection.East;
            else
                _playerDirection = FacingDirection.West;

            if (_playerEvent == null)
            {
                _playerEvent = new UnityEvent();
            }

            _playerEvent.AddListener(OnPlayerMoved);

            // Registers the starting square as occupied; _previousPlayerPosition equals the
            // current position here, so no square is freed.
            UpdatePositionSquare();
        }

        void Update()
        {
            if (_doMove)
            {
                Move();
            }
        }


        /////// PLAYER ACTIONS ///////


        public void Attack()
        {
            _isShotFired = false;
            _playerAnimator.SetTrigger("Attack");

            // Grid coordinates of the player. The scan walks X along this row and converts each
            // candidate back to world space for the ForbiddenTiles lookups.
            Vector3 gridPosition = _grid.WorldToGrid(transform.position);
            Vector2 gridXBoundaries = ForbiddenTiles.getGridXBoundaries();

            _levelManager.playerActionsCounter++;

            switch (_playerDirection)
            {
                case FacingDirection.East:
                    // On the last column there is nothing to scan, so the shot goes 10 world units
                    // past the player. Example: with X boundaries (0, 7) and grid x 7, 8 > 7 takes
                    // this branch.
                    if (gridPosition.x + 1 > gridXBoundaries.y)
                    {
                        _weaponScript.WeaponShoot(_playerDirection, new Vector3(transform.position.x + 10f, 1f, 1f));
                        _isShotFired = true;
                    }
                    else
                    {
                        for (float i = gridPosition.x + 1; i <= gridXBoundaries.y; i++)
                        {
                            Vector3 posToScan = new Vector3(i, gridPosition.y, gridPosition.z);
                            Vector3 worldPosToScan = _grid.GridToWorld(posToScan);

                            // An invisible square ends the scan whatever it holds. Only an
                            // Obstacle-tagged occupant gets a targeted shot; otherwise
                            // _isShotFired stays false and the fallback shot fires.
                            if (!ForbiddenTiles.getVisibility(worldPosToScan))
                            {
                                GameObject objOnSquare = ForbiddenTiles.getObjectFromSquare(worldPosToScan);

                                if (objOnSquare != null && objOnSquare.CompareTag("Obstacle"))
                                {
                                    _weaponScript.WeaponShoot(_playerDirection, objOnSquare.transform.position, objOnSquare);
                                    _isShotFired = true;
                                }

                                break;
                            }
                            else if (!ForbiddenTiles.getWalkability(worldPosToScan))
                            {
                                // A visible but non-walkable square is occupied. An Enemy there is
                                // shot and takes _attackDmg, which ends the scan, while any other
                                // occupant is skipped and scanning goes on.
                                GameObject objOnSquare = ForbiddenTiles.getObjectFromSquare(worldPosToScan);
                                if (objOnSquare != null && objOnSquare.CompareTag("Enemy"))
                                {
                                    _weaponScript.WeaponShoot(_playerDirection, objOnSquare.transform.position, objOnSquare);
                                    EnemyBehavior objOnSquareScript = objOnSquare.GetComponent<EnemyBehavior>();
                                    objOnSquareScript.GetHit(_attackDmg);
                                    _isShotFired = true;
                                    break;
                                }
                            }
                        }
                        // Nothing in the row was targeted, so the shot flies off beyond the edge.
                        if (!_isShotFired)
                            _weaponScript.WeaponShoot(_playerDirection, new Vector3(transform.position.x + 10f, 1f, 1f));
                    }
                    break;
                case FacingDirection.West:
                    // Mirror of the East case, scanning toward lower X down to the left boundary
                    // and shooting 10 units to the left.
                    if (gridPosition.x - 1 < gridXBoundaries.x)
                    {
                        _weaponScript.WeaponShoot(_playerDirection, new Vector3(transform.position.x - 10f, 1f, 1f));
                        _isShotFired = true;
                    }
                    else
                    {
                        for (float i = gridPosition.x - 1; i >= gridXBoundaries.x; i--)
                        {
                            Vector3 posToScan = new Vector3(i, gridPosition.y, gridPosition.z);
                            Vector3 worldPosToScan = _grid.GridToWorld(posToScan);

                            if (!ForbiddenTiles.getVisibility(worldPosToScan))
                            {
                                GameObject objOnSquare = ForbiddenTiles.getObjectFromSquare(worldPosToScan);

                                if (objOnSquare != null && objOnSquare.CompareTag("Obstacle"))
                                {
                                    _weaponScript.WeaponShoot(_playerDirection, objOnSquare.transform.position, objOnSquare);
                                    _isShotFired = true;
                                }

                                break;
                            }
                            else if (!ForbiddenTiles.getWalkability(worldPosToScan))
                            {
                                GameObject objOnSquare = ForbiddenTiles.getObjectFromSquare(worldPosToScan);
                                if (objOnSquare != null && objOnSquare.CompareTag("Enemy"))
                                {
                                    _weaponScript.WeaponShoot(_playerDirection, objOnSquare.transform.position, objOnSquare);
                                    EnemyBehavior objOnSquareScript = objOnSquare.GetComponent<EnemyBehavior>();
                                    objOnSquareScript.GetHit(_attackDmg);
                                    _isShotFired = true;
                                    break;
                                }
                            }
                        }
                        if (!_isShotFired)
                            _weaponScript.WeaponShoot(_playerDirection, new Vector3(transform.position.x - 10f, 1f, 1f));
                    }
                    break;
                default:
                    Debug.LogWarning("PlayerBehavior#L220 - Switch Entered Default FacingDirection");
                    break;
            }
        }

        public void GetHit(bool p_isCacHit = false)
        {
            // Blood spawns one unit above the player and is turned 90 or -90 degrees about Y to
            // match the facing.
            Vector3 posForBlood = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
            if (GodManager._managerInstance.isBloodActivated)
            {
                if (_playerDirection == FacingDirection.East)
                {
                    Instantiate(_bloodEffectPrefab, posForBlood, Quaternion.identity * Quaternion.Euler(0f, 90f, 0f));
                }
                else if (_playerDirection == FacingDirection.West)
                    Instantiate(_bloodEffectPrefab, posForBlood, Quaternion.identity * Quaternion.Euler(0f, -90f, 0f));
            }
            if (p_isCacHit)
                FindObjectOfType<AudioManager>().Play("knifeKill");
            // Picks one of five death animations: the int overload of Random.Range excludes the
            // upper bound, giving 0 to 4.
            _playerAnimator.SetInteger("deathNb", UnityEngine.Random.Range(0, 5));
            _playerAnimator.SetTrigger("Die");
            _isAlive = false;
        }


        /// <summary>
        /// Move Animation for the player
        /// </summary>
        /// <param name="i,j">Integer : Orientation of the move (East/West)/(North/South) in a 2D grid.</param>
        public void NextMove(int i, int j)
        {
            // The step is worked out in grid space: (i, 0, j) is added to the player's cell. It is
            // refused if it fails the constraint check or lands on an unwalkable tile.
            Vector3 la_next = _grid.WorldToGrid(transform.position);
            la_next += new Vector3(i, 0, j);
            if (!ForbiddenTiles.ConstrainCheck(la_next)) return;
            _goal = _grid.GridToWorld(la_next);

            if (!ForbiddenTiles.getWalkability(_goal))
                return;

            // Determine distance to travel

            var la_dist_x = Mathf.Abs(transform.position.x - _goal.x);
            var la_dist_z = Mathf.Abs(transform.position.z - _goal.z);

            // Speed is set so that the longer axis distance takes _stepTime seconds; for example,
            // a 1-unit step with _stepTime .3 gives about 3.33 units per second.
            _moveSpeed = Mathf.Max(la_dist_x, la_dist_z) / _stepTime;

            // Saved before movement starts, so Move can fall back to it and UpdatePositionSquare
            // can free this square.
            _previousPlayerPosition = transform.position;
            _doMove = true;

            // Horizontal steps turn the player and update the facing; other values of i leave the
            // rotation unchanged.
            switch (i)
            {
                case -1:
                    transform.localRotation = Quaternion.Euler(0, -90, 0);
                    _playerDirection = FacingDirection.West;
                    _playerAnimator.SetTrigger("Roll");
                    FindObjectOfType<AudioManager>().Play("playerRollLeft");
                    break;
                case 1:
                    transform.localRotation = Quaternion.Euler(0, 90, 0);
                    _playerDirection = FacingDirection.East;
                    _playerAnimator.SetTrigger("Roll");
                    FindObjectOfType<AudioManager>().Play("playerRollRight");
                    break;
                default:
                    break;
            }

            // Vertical steps choose RunRight or RunLeft from the current facing, so the same j
            // gives opposite triggers for East and West.
            switch (j)
            {
                case -1:
                    if (_playerDirection == FacingDirection.East)
                        _playerAnimator.SetTrigger("RunRight");
                    else if (_playerDirection == FacingDirection.West)
                        _playerAnimator.SetTrigger("RunLeft");
                    FindObjectOfType<AudioManager>().Play("footstepDown");
                    break;
                case 1:
                    if (_playerDirection == FacingDirection.East)
                        _playerAnimator.SetTrigger("RunLeft");
                    else if (_playerDirection == FacingDirection.West)
                        _playerAnimator.SetTrigger("RunRight");
                    FindObjectOfType<AudioManager>().Play("footstepUp");
                    break;
                default:
                    break;
            }

            // Every Enemy-tagged object is told the offsets when the step starts, before the
            // player reaches the goal.
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

            foreach (GameObject enemy in enemies)
            {
                EnemyBehavior enemyObject = enemy.GetComponent<EnemyBehavior>();
                enemyObject.ReactToPlayerMovement(i, j);
            }

            _levelManager.playerActionsCounter++;
            // The spawn point marker goes once the player leaves it.
            _levelManager._UIManager.DestroyGroundTarget();
        }

        private void Move()
        {
            // Checked every frame: if the goal turns unwalkable mid-move, the player jumps back to
            // the previous position and stops without firing the moved event.
            if (!ForbiddenTiles.getWalkability(_goal))
            {
                transform.position = _previousPlayerPosition;
                _doMove = false;
                return;
            }

            // Move the player on the X and Z axis towards our goal
            float la_step = _moveSpeed * Time.deltaTime;
            Vector3 la_pos = transform.position;
            // X and Z advance independently by the same per-frame step, and Y is left untouched.
            la_pos.x = Mathf.MoveTowards(transform.position.x, _goal.x, la_step);
            la_pos.z = Mathf.MoveTowards(transform.position.z, _goal.z, la_step);
            transform.position = la_pos;

            // Check position for manual perfect re-calibration
            var la_check_x = Mathf.Abs(transform.position.x - _goal.x);
            var la_check_z = Mathf.Abs(transform.position.z - _goal.z);
            // Within .05 on both axes counts as arrived. The position is then aligned to the grid,
            // the starting height is restored, and the moved event is invoked.
            if (la_check_x < .05f && la_check_z < .05f)
            {
                _doMove = false;
                Transform childTransform = transform;
                Align.Rectangular.AlignTransform(_grid, childTransform);
                transform.position = new Vector3(childTransform.position.x, _startingYposition, childTransform.position.z);

                _playerEvent.Invoke();
            }
        }

        void OnPlayerMoved()
        {
            UpdatePositionSquare();
            Vector3 playerPosition = transform.position;
            Action actionTile = ForbiddenTiles.getRewardTypeFromSquare(playerPosition);
        }

        void UpdatePositionSquare(Vector3 posToRegister = default(Vector3))
        {
            // A zero vector means no argument was given, so the current position is used.
            if (posToRegister == default(Vector3))
                posToRegister = transform.position;

            // After leaving a square, that square is made walkable again and its occupant cleared,
            // with Y forced to 0 for the lookup.
            if (_previousPlayerPosition != posToRegister)
            {
                Vector3 newPos = new Vector3(_previousPlayerPosition.x, 0, _previousPlayerPosition.z);
                ForbiddenTiles.RegisterSquare(newPos, true);
                ForbiddenTiles.RegisterObject(newPos, null);
            }

            Vector3 gridPos = new Vector3(posToRegister.x, 0, posToRegister.z);

            // The current square is then marked unwalkable and linked to this GameObject.
            ForbiddenTiles.RegisterSquare(gridPos, false);
            ForbiddenTiles.RegisterObject(gridPos, gameObject);
        }
    }
}
