/*
 * Switches a tab's background sprite and text color between active and inactive. While active it
 * disables its button so the selected tab cannot be pressed again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TabButton: MonoBehaviour
{

	public Image ButtonBG;
	public TextMeshProUGUI Content;

	public Sprite[] StatusSprites;
	public Color[] StatusTextColors;

	/// <summary>
	/// Index 0 is active and 1 is inactive, so both arrays need two entries.
	/// </summary>
	private const int ACTIVE = 0, DEACTIVE = 1;

	[HideInInspector]
	public Button button;

	private Button GetButton()
	{
		// The button is fetched on first use so SetActive works even before the field has been
		// set.
		if (button == null) {
			button = GetComponent<Button>();
		}
		return button;
	}

	public void SetActive(bool active)
	{
		if (ButtonBG != null) {
			ButtonBG.sprite = StatusSprites[active ? ACTIVE : DEACTIVE];
			ButtonBG.SetNativeSize();
		}

		if (Content != null) {
			Content.color = StatusTextColors[active ? ACTIVE : DEACTIVE];
		}

		GetButton().enabled = !active;
	}
}
