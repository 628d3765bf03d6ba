/*
 * Captures the drawn area from the main camera, shrinks it to 64×64 for PredictTextureEvent, and
 * at session end hands the last full-size capture to RoundInfo and DrawingData. Captures go
 * through a render texture at most 1024 pixels high, so screen rects are scaled to its size first.
 */
using UnityEngine;
using CyreVex.Utilities;
using CyreVex;
using Logger = CyreVex.Logger;

public class ImageCapturing : MonoBehaviour {

    public RoundInfo roundInfo;

    private Texture2D cachedTexture;
    private RenderTexture renderTexture;
    public TextureEvent PredictTextureEvent;

    Texture2D defaultTexture;
    Vector2 screenRatio = new Vector2(1,1);

    void Awake()
    {
        float maxHeight = 1024;
        // On a 1080×2340 screen this is about 472.6, giving a 473×1024 texture and a ratio near
        // 0.4376 on both axes. Screens 1024 pixels high or less keep ratio 1.
        float screenWidthRatio = (maxHeight * Screen.width) / Screen.height;

        if (maxHeight < Screen.height)
        {
            screenRatio.x = screenWidthRatio / Screen.width;
            screenRatio.y = maxHeight / Screen.height;

            Logger.Warning(screenRatio, "[RenderTextureRatio]");
        }

        renderTexture = new RenderTexture(Mathf.Min(Screen.width, Mathf.CeilToInt(screenWidthRatio)),
            Mathf.Min(Screen.height, Mathf.CeilToInt(maxHeight)), 24);

        InitDefaultTexture(); 
    }

    void InitDefaultTexture()
    {
        defaultTexture = new Texture2D(1, 1);
        Color[] pixels = defaultTexture.GetPixels();
        for (int i = 0, l = pixels.Length; i < l; i++)
        {
            pixels[i] = Color.white;
        }
        defaultTexture.SetPixels(pixels);
        defaultTexture.Apply();
    }

    #region Image Capturing Backup
    public void OnImageCaptureRequest(Rect boundary)
    {
        // Rects under 64 pixels on either side, measured before scaling, are ignored.
        if (boundary.width < 64 || boundary.height < 64)
        {
            return;
        }

        boundary.x *= screenRatio.x;
        boundary.y *= screenRatio.y;

        boundary.width *= screenRatio.x;
        boundary.height *= screenRatio.y;

        // The camera renders into the texture, and making it active lets ReadPixels copy from it;
        // both are reset at the end.
        Camera.main.targetTexture = renderTexture;
        RenderTexture.active = renderTexture;
        Camera.main.Render();

        if (cachedTexture != null)
        {
            // Only the latest capture is kept.
            Destroy(cachedTexture);
        }

        cachedTexture = new Texture2D(Mathf.FloorToInt(boundary.width), Mathf.FloorToInt(boundary.height), TextureFormat.RGB24, false);
        cachedTexture.ReadPixels(boundary, 0, 0);
        cachedTexture.Apply();
        Texture2D compressedTexture;
        TextureScale.Point(cachedTexture, 64, 64, out compressedTexture); //Compress for fast send data

        PredictTextureEvent.Raise(compressedTexture);

        RenderTexture.active = null;
        Camera.main.targetTexture = null;
    }

    /// <summary>
    /// Uses the last capture, or a 1×1 white texture if there is none, as the share image; only a
    /// real capture is stored in DrawingData.
    /// </summary>
    public void OnEndSession(bool isPredictCorrect)
    {
        Texture2D texture;
        bool isDefaultImage = true;
        if(cachedTexture != null)
        {
            texture = cachedTexture;
            cachedTexture = null;//to prevent end session twice save empty
            isDefaultImage = false;
        }
        else
        {
            texture = defaultTexture;
        }

        roundInfo.ShareImage = texture;
        roundInfo.ShareItemName = roundInfo.GetCurrentItemNameWithPrefix();

        if (!isDefaultImage) {
            DrawingData.Instance.AddDrawing(roundInfo.GetCurrentItemName(), roundInfo.ShareImage);
        }
    }
    #endregion
}
