/*
 * Returns a new AndroidFineLocationService on every call, with no platform check.
 */
using UnityEngine;

namespace Service.Location
{
    class FineLocationServiceFactory
    {
        public FineLocationServiceFactory()
        {
        }

        public static FineLocationService GetService()
        {
            return new AndroidFineLocationService();
        }
    }
}
