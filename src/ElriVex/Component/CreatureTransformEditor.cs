using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Placement of a creature model in a view, per creature type name.
    /// </summary>
    public class CreaturePosition
    {
        public Vector3 pos;
        public float scale = 1f;
    }

    /// <summary>
    /// The container a creature model is shown in; its placement comes from the position settings.
    /// </summary>
    public class CreatureTransformEditor : MonoBehaviour
    {
        /// <summary>
        /// Reads { "MONSTER_WATER_1": { "pos": [x, y, z], "scale": s }, ... }; empty text gives no
        /// entries, so every view uses its default placement.
        /// </summary>
        public static Dictionary<string, CreaturePosition> LoadPositionSettings(string json)
        {
            var settings = new Dictionary<string, CreaturePosition>();
            if (json == null || json.Trim().Length == 0)
            {
                return settings;
            }
            foreach (var entry in (Dictionary<string, object>) Json.Deserialize(json))
            {
                var values = (Dictionary<string, object>) entry.Value;
                var pos = (List<object>) values["pos"];
                settings[entry.Key] = new CreaturePosition
                {
                    pos = new Vector3(Convert.ToSingle(pos[0]), Convert.ToSingle(pos[1]), Convert.ToSingle(pos[2])),
                    scale = Convert.ToSingle(values["scale"])
                };
            }
            return settings;
        }
    }
}
