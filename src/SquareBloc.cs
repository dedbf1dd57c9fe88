/*
 * Registers a scene block's walkability, visibility, cost, reward and optional obstacle in
 * ForbiddenTiles at its own position, and spawns a short-lived impact effect on the side a player
 * strikes.
 */
using UnityEngine;

namespace Rollshot {
    public class SquareBloc : MonoBehaviour {
        [SerializeField]
        [Tooltip("Reward obtained when walking on this square")]
        private Action _actionOnTile;

        [SerializeField]
        [Tooltip("Object linked to the reward obtained when walking on this square")]
        private GameObject _rewardOnTileObject;

        [SerializeField]
        [Tooltip("Object linked to the square (ex: obstacle)")]
        private GameObject _objectOnTile;

        [SerializeField]
        private Transform _impactPosOnLeft;

        [SerializeField]
        private Transform _impactPosOnRight;

        [SerializeField]
        private bool _isWalkable = true;

        [SerializeField]
        [Tooltip("Is this bloc prevents further detection ?")]
        private bool _isSeeThrough = true;

        [SerializeField]
        [Tooltip("Cost to go through (walk on) this bloc")]
        private int cost = 1;

        /// <summary>
        /// Runs in Start because Unity calls Awake on scene objects before any Start, so ModelGrid
        /// has built the array by now. The obstacle goes on the same square as the bloc.
        /// </summary>
        private void Start() {
            ForbiddenTiles.RegisterSquare(gameObject, _isWalkable, _actionOnTile, _rewardOnTileObject, _isSeeThrough, cost);

            if (_objectOnTile != null) {
                ForbiddenTiles.RegisterObject(transform.position, _objectOnTile);
            }
        }

        /// <summary>
        /// Facing East uses the left point turned -90° about Y, facing West the right point turned
        /// 90°; other directions spawn nothing. The effect is parented to this bloc and destroyed
        /// after 2 seconds.
        /// </summary>
        public void HandleImpact(FacingDirection p_PlayerDirection, GameObject p_ImpactPrefab) {
            if (_impactPosOnLeft == null || _impactPosOnRight == null) {
                Debug.LogError("You forgot to assign impact pos on the square bloc obstacle!!");
                return;
            }

            if (p_PlayerDirection == FacingDirection.East) {
                GameObject crack = Instantiate(p_ImpactPrefab, _impactPosOnLeft.transform.position, Quaternion.identity * Quaternion.Euler(0, -90, 0), transform);
                Destroy(crack, 2.0f);
            }
            else if (p_PlayerDirection == FacingDirection.West) {
                GameObject crack = Instantiate(p_ImpactPrefab, _impactPosOnRight.transform.position, Quaternion.identity * Quaternion.Euler(0, 90, 0), transform);
                Destroy(crack, 2.0f);
            }
        }
    }
}
