/*
 * Spawns a ball prefab in front of the main camera each time the primary button is pressed, as
 * long as the static spawnBall flag allows it.
 */
using UnityEngine;

namespace ElriVex.Gotcha
{
    public class BallSpawner : MonoBehaviour
    {
        public static readonly float spawnDistance = 2.6f;
        /// <summary>
        /// Static, so any code can stop spawning for all spawners at once.
        /// </summary>
        public static bool spawnBall = true;
        public GameObject prefab;

        // Update is called once per frame
        protected void Update ()
        {
            if ( Input.GetMouseButtonDown ( 0 ) && spawnBall )
            {
                // mousePosition has a z of 0, so adding forward times 2.6 makes ScreenToWorldPoint
                // place the ball 2.6 units from the camera, under the pointer.
                var position = Camera.main.ScreenToWorldPoint ( Input.mousePosition + Vector3.forward * spawnDistance );
                Instantiate ( prefab, position, Camera.main.transform.rotation );
            }
        }
    }
}
