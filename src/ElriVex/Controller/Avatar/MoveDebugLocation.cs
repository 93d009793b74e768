/*
 * Debug marker that stays active only in the test environment and each frame moves to the current
 * location, keeping its own height.
 */
using GoShared;
using UnityEngine;

namespace ElriVex.Controller.Avatar
{
    public class MoveDebugLocation : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.SetActive(Options.IsTestEnv);
        }

        private void Update()
        {
            transform.position = GameContext.i.locationManager.currentLocation.convertCoordinateToVector(transform.position.y);
        }
    }
}
