/*
 * A share popup that shows the round's image, item name, a random ending phrase and a VIP or
 * normal look. When its show animation ends, it captures a centered square of the screen to a PNG
 * in persistent storage. It then closes itself. After closing, it raises ShareEvent if the file
 * was written, or StorageExceptionEvent if writing failed. Start must run InitOffsetRect before
 * the capture, because the capture reads offsetRect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using CyreVex.Utilities;
using CyreVex;

public class PopupShare : PopupItem
{
    public TextMeshProUGUI ItemName;
    public RawImage picture;
    public TextMeshProUGUI EndGamePhrase;
    public RoundInfo roundInfo;
    public BasicEvent ShareEvent;
    public BasicEvent StorageExceptionEvent;
    public Color NormalColor;
    public Color VipColor;
    public GameObject NormalObject;
    public GameObject VipObject;
    public Image bgColor;

    //capture area
    Rect offsetRect;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_SHARE;
    }

    void OnEnable()
    {
        // Random.Range with ints excludes the upper bound, so phrase numbers run from 1 to
        // MAX_ENDING_PHRASE minus one, padded to two digits.
        EndGamePhrase.text = Localization.GetTextWithID(string.Format("ENDING_PHRASE_{0:00}", Random.Range(1, GameSettings.MAX_ENDING_PHRASE)));
        picture.texture = roundInfo.ShareImage;
        ItemName.text = roundInfo.ShareItemName;

        if (SubscriptionMgr.Instance.IsVipMember)
        {
            NormalObject.SetActive(false);
            VipObject.SetActive(true);
            bgColor.color = VipColor;
        }
        else
        {
            NormalObject.SetActive(true);
            VipObject.SetActive(false);
            bgColor.color = NormalColor;
        }
    }

    public override void Start()
    {
        base.Start();
        InitOffsetRect();
    }

    /// <summary>
    /// Builds a square of screen-width size, centered vertically: on a 1080x1920 screen the rect
    /// starts at y 420 and spans 1080x1080.
    /// </summary>
    private void InitOffsetRect()
    {
        offsetRect = new Rect();
        offsetRect.x = 0;
        offsetRect.y = (Screen.height - Screen.width) / 2;
        offsetRect.width = Screen.width;
        offsetRect.height = Screen.width;
    }

    public override void OnEndPlayingAnimShow()
    {
        base.OnEndPlayingAnimShow();
        StartCoroutine(TakeScreenshot());
    }

    IEnumerator TakeScreenshot()
    {
        // ReadPixels needs the frame to be fully rendered, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        // The texture is sized screen-width square to match offsetRect; RGB24 drops alpha, and
        // false skips mipmaps.
        Texture2D screenShot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        screenShot.ReadPixels(offsetRect, 0, 0);
        screenShot.Apply();

        string filePath = Path.Combine(Application.persistentDataPath, "shareImage.png");
        // Any image from a previous share is deleted first, so the file always holds the latest
        // capture.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        bool hasException = false;
        try
        {
            // Save image to local
            File.WriteAllBytes(filePath, screenShot.EncodeToPNG());
        }
        catch (System.Exception e)
        {
            CyreVex.Logger.Error(e.Message, "[NativeShare]");
            hasException = true;
        }
        // The texture is destroyed on both paths, because the PNG bytes were already encoded from
        // it.
        Destroy(screenShot);

		yield return new WaitForSeconds(0.25f);

		// The popup is popped before either event is raised, so share handlers run after it has
		// closed.
		UIManager.Instance.PopPopup(false, delegate {
			if (!hasException)
			{
				ShareEvent.Raise();
				return;
			}
			StorageExceptionEvent.Raise();
		});
    }
}
