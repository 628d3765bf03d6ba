/*
 * Fills a label with the localized text looked up by String_ID each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AutoLoadLocalization : MonoBehaviour
{
    public string String_ID;
    public TextMeshProUGUI UpdateText;

    private void OnEnable()
    {
        string text = Localization.GetTextWithID(String_ID);
        // A null or blank lookup leaves the existing text in place.
        if (!string.IsNullOrWhiteSpace(text))
        {
            UpdateText.text = text;
        }
    }
}
