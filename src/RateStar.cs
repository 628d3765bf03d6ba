/*
 * One star in a rating row. Clicking raises the star's position on the shared IntEvent, and every
 * star lights up if its position is at or below the rated one, so rating 3 lights positions up to
 * 3 and dims higher ones. Stars start lit on enable.
 */
using CyreVex.SDK;
using UnityEngine;
using UnityEngine.UI;

public class RateStar : MonoBehaviour {
    public int pos = 0;

    public IntEvent rateStarEvent;

    public Color activeColor;
    public Color inActiveColor;
	public Image img;

    private void OnEnable() {
        img.color = activeColor;
    }

    public void OnClickMe() {
        if (rateStarEvent != null && isActiveAndEnabled) {
            rateStarEvent.Raise(pos);
        }
    }

    public void OnAnotherRate(int ratedPos) {
        if (isActiveAndEnabled) {
            if (pos <= ratedPos) {
                img.color = activeColor;
            } else {
                img.color = inActiveColor;
            }
        }
    }
}
