/*
 * A singleton speech bubble that types text out one character at a time. Show places the bubble
 * above a world point. SetContent or SetContents then starts a coroutine that waits until the
 * bubble is visible and types each string in turn. After each string it waits for a tap, which
 * Update detects. At the end it hides the bubble and runs the optional callback. A new request is
 * ignored while text is still running.
 */
using UnityEngine;
using TMPro;

using CyreVex.Utilities;

public class Dialog : SingletonMonoBehavior<Dialog>
{
    public BasicEvent OnTextWaiting;

    public GameObject ContentDialog;
    public RectTransform CanvasRectTransform;
    public RectTransform DialogRectTransfrom;
    public RectTransform TailRectTransfrom;
    public TextMeshProUGUI Content;
    public GameObject waitingIcon;
    public float timeSpeed = 0.2f;

    private string[] contents;
    private bool waitForInput = false;
    private bool isInTextRunning;

    public override void Awake()
    {
        base.Awake();

        ContentDialog.SetActive(false);
    }

    public void Show(Vector3 worldPosition, bool showAvatar = false)
    {
        Vector2 viewPortPos = Camera.main.WorldToViewportPoint(worldPosition);
        // Converts the viewport y into an anchored y measured from the canvas centre. For example,
        // 0.75 on a canvas 1920 high gives 0.75 × 1920 − 960 = 480. Only the bubble's y and the
        // tail's x follow the point.
        DialogRectTransfrom.anchoredPosition = new Vector2(DialogRectTransfrom.anchoredPosition.x, viewPortPos.y * CanvasRectTransform.sizeDelta.y - CanvasRectTransform.sizeDelta.y * 0.5f);
        TailRectTransfrom.anchoredPosition = new Vector2(viewPortPos.x * CanvasRectTransform.sizeDelta.x - CanvasRectTransform.sizeDelta.x * 0.5f, TailRectTransfrom.anchoredPosition.y);

        ContentDialog.SetActive(true);
        waitForInput = false;
    }

    public void Hide()
    {
        ContentDialog.SetActive(false);
    }

    public void SetContent(string content, System.Action callback = null)
    {
        // A request that arrives while typing is in progress is dropped, not queued.
        if (isInTextRunning) { return; }

        contents = new string[1] { content };
        StartCoroutine(StartRunningText(callback));
    }

    public void SetContents(string[] contents, System.Action callback = null)
    {
        if (isInTextRunning) { return; }

        this.contents = contents;
        StartCoroutine(StartRunningText(callback));
    }

    private System.Collections.IEnumerator StartRunningText(System.Action callback)
    {
        Content.text = string.Empty;
        // Set before the wait, so a request made before Show is dropped too.
        isInTextRunning = true;

        // Polls every timeSpeed seconds until Show makes the bubble visible.
        while (!ContentDialog.activeSelf)
        {
            yield return new WaitForSeconds(timeSpeed);
        }

        if(waitingIcon.activeSelf) { waitingIcon.SetActive(false); }
        
        int idx = 0;
        while (idx < contents.Length)
        {
            string typedText = string.Empty;
            string currentContent = contents[idx++];
            int cursor = 0;
            // Every character that is read gets appended to typedText, so its length tracks how
            // much of the string has been consumed.
            while (typedText.Length < currentContent.Length)
            {
                char c = currentContent[cursor++];
                // A rich-text tag is emitted in a single step, so partial markup never shows. When
                // the tag opens color or size, the loop runs on until the matching closing tag.
                // For example, "<color=red>Hi</color>" appears all at once.
                if (c.Equals('<'))
                {
                    int open = 0;
                    int close = 0;
                    int openTagDepth = 0;

                    while (true)
                    {
                        if (c.Equals('<'))
                        {
                            // Reads up to 5 characters after '<' to classify the tag; fewer when
                            // the tag ends the string.
                            string tagContent = currentContent.Substring(cursor, Mathf.Min(5, currentContent.Length - cursor));

                            // A slash counts as a closing tag, and color or size counts as an
                            // opening one. Any other tag leaves the depth unchanged, so it ends at
                            // its own '>'.
                            openTagDepth += tagContent.Contains("/") ? -1 : (tagContent.Contains("color") || tagContent.Contains("size") ? 1 : 0);

                            open++;
                        }

                        typedText += c;
                        c = currentContent[cursor++];

                        if (c.Equals('>'))
                        {
                            close++;
                        }

                        if (open == close && openTagDepth <= 0)
                        {
                            break;
                        }
                    }
                }
                // A backslash and the character after it are added in the same step.
                if (c.Equals('\\'))
                {
                    typedText += c;
                    c = currentContent[cursor++];
                }
                typedText += c;
                Content.text = typedText;
                yield return new WaitForSeconds(timeSpeed);
            }

            // After each string is fully typed, listeners are notified and the waiting icon is
            // shown until Update sees a tap.
            OnTextWaiting.Raise();
            waitingIcon.SetActive(true);

            waitForInput = true;
            while (waitForInput) { yield return null; }
        }
        isInTextRunning = false;

        Hide();

        if (callback != null)
        {
            callback.Invoke();
        }
    }

    private void Update()
    {
        // Any touch-down releases the wait, and the coroutine then moves on to the next string or
        // finishes.
        if (waitForInput && InputWrapper.GetTouchDown(0))
        {
            waitForInput = false;
        }
    }
}
