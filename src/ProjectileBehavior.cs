/*
 * Moves a fired projectile in a straight line along X toward the target given to reachTarget. When
 * it is close enough, it destroys itself, first asking an Obstacle's parent SquareBloc to handle
 * the impact. Nothing moves until reachTarget has been called.
 */
using UnityEngine;


namespace Rollshot
{
    public class ProjectileBehavior : MonoBehaviour
    {
        public GameObject _impactPrefab;
        public float _minDistBeforeImpact = .2f;

        private float _projectileSpeed;


        private bool _hasTarget;
        private Vector3 _targetPos;
        private float _initialDist;

        private FacingDirection _playerDirection;

        private GameObject _objectOnSquare;

        private void Awake()
        {
            if (_impactPrefab == null)
                Debug.LogError("One attribute of the projectile script is missing!");
        }


        void Update()
        {
            if (_hasTarget)
            {
                // The step scales with the starting distance, so a shot takes about the same time
                // at any range: with speed 2 and a 10-unit start, it covers 20 units per second
                // and lands in roughly half a second.
                float _distCovered = _projectileSpeed * Time.deltaTime * _initialDist;
                transform.position = Vector3.MoveTowards(transform.position, _targetPos, _distCovered);

                float currentDist = Vector3.Distance(transform.position, _targetPos);
                // Impact is triggered once within _minDistBeforeImpact; an Obstacle occupant is
                // expected to have a parent holding a SquareBloc.
                if (currentDist <= _minDistBeforeImpact)
                {
                    if (_objectOnSquare != null && _objectOnSquare.CompareTag("Obstacle"))
                    {
                        FindObjectOfType<AudioManager>().PlayWithDelay("bulletImpactTree", 0.1f);
                        _objectOnSquare.transform.parent.GetComponent<SquareBloc>().HandleImpact(_playerDirection, _impactPrefab);
                    }
                    Destroy(gameObject);
                }
            }
        }

        public void reachTarget(FacingDirection p_PlayerDirection, Vector3 p_targetPos, float p_projectileSpeed, GameObject p_ObjectOnSquare = null)
        {
            _projectileSpeed = p_projectileSpeed;
            _playerDirection = p_PlayerDirection;
            _objectOnSquare = p_ObjectOnSquare;
            // Only X comes from the target, while Y and Z stay at the projectile's own values,
            // which keeps the flight level along the row.
            _targetPos = new Vector3(p_targetPos.x, transform.position.y, transform.position.z);
            _initialDist = Vector3.Distance(transform.position, _targetPos);
            _hasTarget = true;
        }
    }
}
