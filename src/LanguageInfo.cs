/*
 * Serializable per-language settings: bundle asset paths, the font and materials that Localization
 * fills in at runtime for bundle-loaded languages, a size for each size class, and a sprite.
 * GetSize turns a FONT_SIZE value into this language's configured size.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public class LanguageInfo
{
    public string Name;
    public string bundlePath;
    public string fontPath;
    public string outlineMaterialPath;
    public TMP_FontAsset RegularFont;
    public Material RegularMaterial;
    public Material OutlineMaterial;
    public int VeryLargeFontSize;
    public int LargeFontSize;
    public int MediumFontSize;
    public int MediumSmallFontSize;
    public int SmallFontSize;
    public int VerySmallFontSize;
    public Sprite sprite;

    public int GetSize(FONT_SIZE size)
    {
        switch (size)
        {
            case FONT_SIZE.VERY_LARGE:
                return VeryLargeFontSize;
            case FONT_SIZE.LARGE:
                return LargeFontSize;
            case FONT_SIZE.MEDIUM:
                return MediumFontSize;
            case FONT_SIZE.SMALL:
                return SmallFontSize;
            case FONT_SIZE.VERY_SMALL:
                return VerySmallFontSize;
            case FONT_SIZE.MEDIUM_SMALL:
                return MediumSmallFontSize;
            // Any FONT_SIZE value not listed above falls back to the medium size.
            default:
                return MediumFontSize;
        }
    }
}
