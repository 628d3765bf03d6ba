/*
 * Shows the drawing prompt and the guesses passed to OnPredictionNameResponse. A correct guess
 * shows a random bingo line and stays. A wrong guess shows a random guessing line and goes back to
 * the prompt after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class PredictionDialog : MonoBehaviour
{
    public TextMeshProUGUI predictionText;
    public RoundInfo roundInfo;

    private string defaultText = string.Empty;
    private const int MAX_LOG_TIMER = 5;
    private Coroutine resetCoroutine;

    /// <summary>
    /// The prompt is rebuilt on each enable: the localized text around the round's item name, shown
    /// in red.
    /// </summary>
    private void OnEnable() {
        defaultText = string.Format(Localization.GetTextWithID("UI_DRAW"), string.Format("<color=#FF7A7A>{0}</color>", 
        roundInfo.GetCurrentItemNameWithPrefix()));
        ResetText();
    }

    public void ResetText()
    {
        SetText(defaultText);
    }

    public void OnPredictionNameResponse(string name)
    {
        // Cancels any pending reset so an older timer cannot wipe the newer text.
        if(resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }
        // The match ignores case. The localization key upper-cases the name and turns spaces into
        // underscores, so "ice cream" becomes "ITEM_ICE_CREAM".
        if (roundInfo.GetCurrentItemName().ToLower().Equals(name.ToLower()))
        {
            SetText(string.Format(GetCorrectText(),
                Localization.GetTextWithID("ITEM_" + name.ToUpper().Replace(" ", "_"))));
        }
        else
        {
            resetCoroutine = StartCoroutine(ResetTextProgress());
            SetText(string.Format(GetGuessingText(), Localization.GetTextWithID("ITEM_" + name.ToUpper().Replace(" ", "_"))));
        }
        
    }

    IEnumerator ResetTextProgress()
    {
        int ticker = 0;
        var wait1Second = new WaitForSeconds(1f);
        // The post-increment runs the wait five times, about five seconds in all.
        while (ticker++ < MAX_LOG_TIMER)
        {
            yield return wait1Second;
        }

        ResetText();
        resetCoroutine = null;
    }

    void SetText(string text)
    {
        predictionText.text = text;
        // Rebuilds the layout at once so the dialog fits the new text in this same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }


    public string GetCorrectText()
    {
        // Unity's integer Random.Range excludes the upper bound, so keys run from 01 to
        // MAX_CORRECT_TEXTS minus one, zero-padded as in "AI_TEXT_BINGO_03".
        return Localization.GetTextWithID(string.Format("AI_TEXT_BINGO_{0:00}", Random.Range(1, GameSettings.MAX_CORRECT_TEXTS)));
    }

    public string GetGuessingText()
    {
        return Localization.GetTextWithID(string.Format("AI_TEXT_{0:00}", Random.Range(1, GameSettings.MAX_AI_TEXTS)));
    }

}
