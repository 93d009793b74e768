/*
 * Artifact loot entry that loads its icon by artifact name and gives each artifact its own loot
 * key.
 */
using System;
using UnityEngine;
using Object = System.Object;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using ElriVex.Main;
using Gen;
using Prefabs = ElriVex.Main.Prefabs;

namespace ElriVex.Command
{
    public class FLootItemArtifact : FLootItemArtifactBase
    {
        public override void SetSprite(RawImage rawImage)
        {
            // The texture loads asynchronously, and the RawImage is set only when the callback
            // fires.
            Prefabs.textures.LoadArtifactByName(artifact, img => rawImage.texture = img);
        }

        public override String GetLootGroup()
        {
            // Example: artifact X yields the base type name followed by "/X", so different
            // artifacts never share a key.
            return base.GetLootGroup() + "/" + artifact;
        }
    }
}
