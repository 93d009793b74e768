/*
 * Provides device location from a platform fine-location service when the factory returns one, and
 * otherwise from Unity's Input.location. Init picks the source and starts it. Focus, pause and
 * quit callbacks then stop and restart only the chosen source. Callers check HasFineLocation to
 * learn which source is in use, and read positions through GetFineLocation.
 */
using Service.Location;
using UnityEngine;

namespace ElriVex.Main
{
    public class LocationServiceBehaviour : MonoBehaviour
    {
        public void Init()
        {
            // When this returns null, the rest of the class uses Unity's location service.
            _fineService = FineLocationServiceFactory.GetService();
            Util.Log.DebugMobile("_fineService = " + _fineService);
            if (_fineService != null)
            {
                _fineService.Start();
            }
            else
            {
                // Requests 10 m desired accuracy and updates after 0.1 m of movement.
                Input.location.Start(10, 0.1f);
            }
            
        }

        public bool HasFineLocation()
        {
            return _fineService != null;
        }

        /// <summary>
        /// The Unity fallback copies the fields from lastData. Its status is always "STARTED",
        /// whatever the actual state of Input.location.
        /// </summary>
        public LocationUpdate GetFineLocation()
        {
            if (_fineService != null)
            {
                return _fineService.GetLocation();
            }
            var lastData = Input.location.lastData;
            return new LocationUpdate
            {
                latitude = lastData.latitude,
                longitude = lastData.longitude,
                accuracy = lastData.horizontalAccuracy,
                time = lastData.timestamp,
                status = "STARTED"
            };
        }


        /// <summary>
        /// Focus gain starts the source and focus loss stops it. OnApplicationPause does the
        /// reverse on pause, so both events can stop or start the same source.
        /// </summary>
        protected void OnApplicationFocus(bool focus)
        {
            if (_fineService != null)
            {
                if (focus)
                {
                    _fineService.Start();
                }
                else
                {
                    _fineService.Stop();
                }
            }
            else if (focus)
            {   
                Input.location.Start(10, 0.1f);
            }
            else
            {
                Input.location.Stop();
            }
        }

        protected void OnApplicationPause(bool pause)
        {
            if (_fineService != null)
            {
                if (pause)
                {
                    _fineService.Stop();
                }
                else
                {
                    _fineService.Start();
                }
            }
            else if (pause)
            {
                Input.location.Stop();
            }
            else
            {
                Input.location.Start(10, 0.1f);
            }
        }

        protected void OnApplicationQuit()
        {
            if (_fineService != null)
            {
                _fineService.Stop();
            }
        }

        /// <summary>
        /// Null before Init, and whenever the factory found no fine service.
        /// </summary>
        FineLocationService _fineService;
    }
}
