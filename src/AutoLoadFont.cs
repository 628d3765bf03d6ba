/*
 * Applies the current language's font, material and size to one TextMeshPro label each time it is
 * enabled.
 */
using UnityEngine;
using TMPro;
using CyreVex.Utilities;

public class AutoLoadFont : MonoBehaviour
{
    public TextMeshProUGUI UpdateText;
    public bool IsOutlineText = false;
    public FONT_SIZE fontSize;

    private void OnEnable()
    {
        UpdateFonts();
    }

    private void UpdateFonts()
    {
        var currentLang = Localization.Instance.CurrentLanguageInfo;
        // With no current language set, the label keeps whatever font, material and size it
        // already has.
        if (currentLang != null)
        {
            UpdateText.font = currentLang.RegularFont;
            UpdateText.fontSharedMaterial = IsOutlineText? currentLang.OutlineMaterial : currentLang.RegularMaterial;
            UpdateText.fontSize = currentLang.GetSize(fontSize);
        }
    }
}
