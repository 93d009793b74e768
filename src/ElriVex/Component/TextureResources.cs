/*
 * Builds the Resources path from the artifact name and hands it, with the callback, to a new
 * TextureWrapper. The enum overload uses the member name, so both overloads load the same picture.
 */
using System;
using ElriVex.Main;
using Gen;
using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Artifact pictures, loaded by name from Resources "UI/Sprites/Artifacts/&lt;name&gt;".
    /// </summary>
    public class TextureResources : BaseLoadingResources<TextureWrapper>
    {
        public void LoadArtifactByName(ArtifactName name, Action<Texture2D> onLoad)
        {
            LoadArtifactByName(name.ToString(), onLoad);
        }

        public void LoadArtifactByName(string name, Action<Texture2D> onLoad)
        {
            new TextureWrapper(name, onLoad).OnLoadTexture(new Texture2DAsset("UI/Sprites/Artifacts/" + name));
        }
    }
}
