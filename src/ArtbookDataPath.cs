/*
 * Asset holding an array of addressable texture references, set in the editor.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

public class ArtbookDataPath : ScriptableObject
{
    public AssetReferenceT<Texture>[] textureAssets;
}
