// Stand-in for TextMesh Pro's TMP_FontAsset: a font asset's material and its fallback fonts.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
        public List<TMP_FontAsset> fallbackFontAssets = new List<TMP_FontAsset>();
    }
}
