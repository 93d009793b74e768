/*
 * Keeps this object under the main camera every frame, at height zero.
 */
using UnityEngine;

namespace ElriVex.Controller
{
    public class CloudsController : MonoBehaviour
    {
        public void Update()
        {
            Vector3 cameraPosition = Camera.main.transform.position;
            transform.position = new Vector3(cameraPosition.x, 0, cameraPosition.z);
        }
    }
}
