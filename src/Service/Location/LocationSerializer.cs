/*
 * Turns a JSON array of location fixes into FClientRequest objects and drops any fix reported by a
 * mock provider.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using Core.Helpers;

namespace Service.Location
{
    public class LocationSerializer
    {
        public LocationSerializer()
        {
        }

        public List<FClientRequest> FromJson(string json)
        {
            // Throws an invalid-cast exception if the JSON is not an array or if an item is not an
            // object.
            var list = (List<object>)Json.Deserialize(json);

            List<FClientRequest> result = new List<FClientRequest>();

            foreach(var itemObject in list)
            {
                var item = (Dictionary<string, object>)itemObject;
                int fromMockProvider = 0;
                if(item.ContainsKey("fromMockProvider"))
                {
                    fromMockProvider = Convert.ToInt32(item["fromMockProvider"]);
                }
                // A missing fromMockProvider counts as 0 and is kept. Any nonzero value removes
                // the fix from the result.
                if(fromMockProvider == 0)
                {
                    var sampleLocation = new FClientRequest();
                    // Missing accuracy becomes -1. Latitude, longitude and time are required, and
                    // a missing one throws.
                    var horizontalAccuracy = -1f;
                    if(item.ContainsKey("accuracy"))
                        horizontalAccuracy = (float)Convert.ToDouble(item["accuracy"]);
                    
                    sampleLocation.coordsWithAccuracy = new GeoCoordsWithAccuracy()
                    {
                        latitude = Convert.ToDouble(item["latitude"]),
                        longitude = Convert.ToDouble(item["longitude"]),
                        horizontalAccuracy = horizontalAccuracy,
                    };
                    // Time is copied unscaled, unlike the 0.001 scaling in
                    // AndroidFineLocationService.
                    sampleLocation.time = Convert.ToInt64(item["time"]);
                    result.Add(sampleLocation);
                }
            }
            return result;
        }
    }
}
