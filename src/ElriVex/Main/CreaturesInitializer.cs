/*
 * Scene component holding default creature prefabs. A lookup matches a GameObject name against the
 * creature type's name. The first match wins, and the result is null if nothing matches.
 */
using System.Collections.Generic;
using Gen;
using UnityEngine;

namespace ElriVex.Main
{
    public class CreaturesInitializer : MonoBehaviour
    {
        public List<GameObject> defaults;

        public bool Contains(CreatureType type)
        {
            return defaults.Find(obj => obj.name == type.ToString()) != null;
        }
        
        public GameObject GetCreature(CreatureType type)
        {
            return defaults.Find(obj => obj.name == type.ToString());
        }
    }
}
