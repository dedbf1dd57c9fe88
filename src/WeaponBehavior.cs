/*
 * Fires one shot. It plays a named sound through the scene's AudioManager and spawns a muzzle
 * flare, parented to the object's first child, that is destroyed after two seconds. It then spawns
 * a projectile turned to the facing direction and hands it the target, speed and optional object,
 * and finally drops a shell casing. Awake caches the first child, so it must run before
 * WeaponShoot.
 */
using UnityEngine;

namespace Rollshot
{
    public class WeaponBehavior : MonoBehaviour
    {
        public float _projectileSpeed = 7.0f;
        public Transform _flareInitPos;
        public Transform _projectileInitPos;
        public GameObject _flareParticle;
        public GameObject _projectileParticle;
        public GameObject _projectileShell;
        public string _soundName;
        private GameObject _weaponObject;

        void Awake()
        {
            // This only logs an error and execution carries on.
            if (_flareInitPos == null || _projectileInitPos == null || _flareParticle == null || _projectileParticle == null || _projectileShell == null || _soundName == null)
                Debug.LogError("You forgot to assign one attributes in the weapon behavior object !");
            // Flares are parented to this first child, so they move with it.
            _weaponObject = transform.gameObject.transform.GetChild(0).gameObject;
        }

        /// <summary>
        /// The target position, speed and optional object reach the projectile unchanged.
        /// </summary>
        public void WeaponShoot(FacingDirection p_PlayerDirection, Vector3 p_targetPos, GameObject p_objectOnSquare = null)
        {
            FindObjectOfType<AudioManager>().Play(_soundName);
            if (p_PlayerDirection == FacingDirection.East)
            {
                GameObject flare = Instantiate(_flareParticle, _flareInitPos.transform.position, Quaternion.identity, _weaponObject.transform);
                Destroy(flare, 2.0f);
                // East yaws the projectile by -90 degrees; the West branch uses +90 and also turns
                // the flare 180.
                GameObject projectile = Instantiate(_projectileParticle, _projectileInitPos.transform.position, Quaternion.identity * Quaternion.Euler(0, -90, 0));
                projectile.GetComponent<ProjectileBehavior>().reachTarget(p_PlayerDirection, p_targetPos, _projectileSpeed, p_objectOnSquare);
            }
            else if (p_PlayerDirection == FacingDirection.West)
            {
                GameObject flare = Instantiate(_flareParticle, _flareInitPos.transform.position, Quaternion.identity * Quaternion.Euler(0, 180, 0), _weaponObject.transform);
                Destroy(flare, 2.0f);
                GameObject projectile = Instantiate(_projectileParticle, _projectileInitPos.transform.position, Quaternion.identity * Quaternion.Euler(0, 90, 0));
                projectile.GetComponent<ProjectileBehavior>().reachTarget(p_PlayerDirection, p_targetPos, _projectileSpeed, p_objectOnSquare);
            }
            // The shell spawns at this object's own position for either direction and is not
            // destroyed here.
            Instantiate(_projectileShell, transform.position, Quaternion.identity * Quaternion.Euler(0, 180, 0));
        }
    }
}
