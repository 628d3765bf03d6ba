/*
 * A page-indicator dot that shows one of two colors.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Image))]
public class DotItem : MonoBehaviour
{
    public Color[] statusColors;

    private Image dotImage;

    private void Awake()
    {
        dotImage = GetComponent<Image>();
    }

    public void SetActive(bool active)
    {
        // Index 0 is the active color and index 1 is the inactive color, so statusColors needs two
        // entries.
        dotImage.color = statusColors[active ? 0 : 1];
    }
}
