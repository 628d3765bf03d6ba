/*
 * Shows a fraction by sizing a mask over a progress image that spans the full width of its
 * container.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour 
{
	
	public RectTransform Mask;
	[Range(0.0f, 1.0f)][SerializeField] private float currentPercent;
	public RectTransform ContaintTransform;
	public RectTransform progressTransform;
	
	public float MaxWidth = 100f;

	public void SetProgress(float percentage)
	{
		// The value is clamped to the range 0 to 1.
		currentPercent = Mathf.Max(Mathf.Min(percentage, 1), 0);
		UpdateProgress();
	}

	public void UpdateProgress()
	{
		
		MaxWidth = ContaintTransform.sizeDelta.x;

		progressTransform.sizeDelta = new Vector2(MaxWidth, progressTransform.sizeDelta.y);
		// The image keeps the container's width while the mask is cut to a share of it, so at
		// width 300 and 0.25 the mask shows 75 units and the image is cropped, not squashed.
		Mask.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, MaxWidth * currentPercent);
	}
}
