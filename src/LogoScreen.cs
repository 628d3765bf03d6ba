/*
 * Menu item that fades the logo in when shown and fades both its background image and the logo out
 * when hidden. Each fade lasts its configured time and is wrapped in the base class's start and
 * end hooks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class LogoScreen : MenuItem {
    public Image logo;

    public float fadeInTime = 1f;
    public float fadeOutTime = 1f;

	public override MenuType GetMenuType()
	{
		return MenuType.LOGO_SCREEN;
	}

	public override void Awake()
	{
		base.Awake();
		// The logo starts invisible so the first fade-in begins from zero.
		logo.canvasRenderer.SetAlpha(0f);
	}
	
	public override void PlayShowAnimation()
	{
		isInMenuTransision = true;
		StartCoroutine(FadingIn());
	}

	public override void PlayHideAnimation()
	{
		isInMenuTransision = true;

		StartCoroutine(FadingOut());
	}

	IEnumerator FadingIn()
	{
		OnStartPlayingAnimShow();
		logo.CrossFadeAlpha(1f, fadeInTime, false);
		yield return new WaitForSeconds(fadeInTime);
		OnEndPlayingAnimShow();
	}

	IEnumerator FadingOut()
	{
		OnStartPlayingAnimHide();
		GetComponent<Image>().CrossFadeAlpha(0, fadeOutTime, false);
		logo.CrossFadeAlpha(0, fadeOutTime, false);

		yield return new WaitForSeconds(fadeOutTime);
		OnEndPlayingAnimHide();
	}

}
