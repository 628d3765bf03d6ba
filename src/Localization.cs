/*
 * Persistent singleton that selects a language, loads its fonts and text, and serves translated
 * strings. Initialize picks the saved language, or one mapped from the system language, and
 * force-loads it. LoadLanguage records the choice, looks up its LanguageInfo and starts a
 * coroutine. For JP, ZH and KO the coroutine loads a font bundle from bundlePath, then it reads a
 * key|value text file into the static content table. GetTextWithID reads that table and returns
 * the key itself when a translation is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;
using Logger = CyreVex.Logger;

public class Localization : SingletonPersistent<Localization>
{
    public LanguageData languageData;

    private LanguageInfo curLanguageInfo;
    private Shader TMProShader;
    private AssetBundle fontBundle;
    private string curLanguage = string.Empty;

    /// <summary>
    /// Static so GetTextWithID works without the instance; it holds only the most recently loaded
    /// language's entries.
    /// </summary>
    private static Dictionary<string, string> content = new Dictionary<string, string>();

    public static string GetTextWithID(string textID)
    {
        if (content.ContainsKey(textID))
        {
            return content[textID];
        }
        return textID;
    }

    public string CurrentLanguage
    {
        get
        {
            return curLanguage;
        }
    }

    public LanguageInfo CurrentLanguageInfo
    {
        get
        {
            return curLanguageInfo;
        }
    }

    public Shader TextMeshProShader
    {
        get
        {
            if (TMProShader == null)
            {
                TMProShader = Shader.Find("TextMeshPro/Distance Field");
            }
            return TMProShader;
        }
    }

    public void Initialize()
    {
        if (OfflineData.ContainsKey(SaveString.LANGUAGE))
        {
            curLanguage = OfflineData.GetString(SaveString.LANGUAGE, "");
        }
        else
        {
            curLanguage = GetSystemLanguage();
        }
        LoadLanguage(curLanguage, true);
    }

    private string GetSystemLanguage()
    {
        // Unlisted system languages fall back to EN, and all Chinese variants share ZH.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Vietnamese:
                return "VN";
            case SystemLanguage.Korean:
                return "KO";
            case SystemLanguage.French:
                return "FR";
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                return "ZH";
            case SystemLanguage.Japanese:
                return "JP";
            case SystemLanguage.Spanish:
                return "SP";
            default:
                return "EN";
        }
    }

    private static bool UsesFontBundle(string language)
    {
        return language.Equals("JP") || language.Equals("ZH") || language.Equals("KO");
    }

    private void CleanCurrentLanguage()
    {
        if (UsesFontBundle(CurrentLanguage))
        {
            if (fontBundle != null)
            {
                // Unload(true) also destroys assets loaded from the bundle, so the font and
                // material references are cleared along with it.
                fontBundle.Unload(true);
                fontBundle = null;
            }
            if (curLanguageInfo != null)
            {
                curLanguageInfo.RegularFont = null;
                curLanguageInfo.OutlineMaterial = null;
                curLanguageInfo.RegularMaterial = null;
            }
        }
    }

    public void LoadLanguage(string language, bool forceLoad = false, Action callbackDone = null)
    {
        // When the language is unchanged and not forced, the callback runs at once without
        // reloading.
        if (!curLanguage.Equals(language) || forceLoad)
        {
            // A load still running is dropped, so it cannot fill in the new language's fonts.
            StopAllCoroutines();
            // Cleaning must run before curLanguage changes because it checks the old language's
            // bundle use; GetLanguageInfo throws for unsupported names before curLanguage is
            // touched, though the new choice is already saved.
            CleanCurrentLanguage();
            OfflineData.SetString(SaveString.LANGUAGE, language);
            curLanguageInfo = languageData.GetLanguageInfo(language);
            curLanguage = language;
            StartCoroutine(LoadingFontInfo(language, callbackDone));
            return;
        }
        callbackDone?.Invoke();
    }

    private IEnumerator LoadingFontInfo(string language, Action callbackDone)
    {
        if (UsesFontBundle(language))
        {
            yield return CyreVex.Utils.GetStreamingAssetBundle(CurrentLanguageInfo.bundlePath, (AssetBundle bundle) =>
            {
                fontBundle = bundle;
                string[] assetNames = bundle.GetAllAssetNames();
                foreach (string assetName in assetNames)
                {
                    Debug.LogWarning(CurrentLanguageInfo.bundlePath + " - " + assetName);
                }

                // fontPath and outlineMaterialPath are lowered to match the lower-case asset names
                // the bundle reports.
                TMP_FontAsset font = bundle.LoadAsset<TMP_FontAsset>(CurrentLanguageInfo.fontPath.ToLower());
                // The shared fallback font is added only once, even when this language is loaded
                // again.
                if (!font.fallbackFontAssets.Contains(languageData.fallbackFont))
                {
                    font.fallbackFontAssets.Add(languageData.fallbackFont);
                }
                CurrentLanguageInfo.RegularFont = font;
                CurrentLanguageInfo.RegularMaterial = font.material;
                CurrentLanguageInfo.OutlineMaterial = bundle.LoadAsset<Material>(CurrentLanguageInfo.outlineMaterialPath.ToLower());
                // Both materials get the TextMeshPro distance-field shader found at runtime.
                CurrentLanguageInfo.OutlineMaterial.shader = TextMeshProShader;
                CurrentLanguageInfo.RegularMaterial.shader = TextMeshProShader;
            });
        }

        yield return CyreVex.Utils.GetStreamingAssetText(string.Format("Localizations/{0}.txt", language), (string textContent) =>
        {
            if (string.IsNullOrEmpty(textContent))
            {
                Logger.Warning("Cannot find language " + language, "[Localization]");
                return;
            }

            string[] lines = textContent.Split('\n');
            // Split always yields at least one element, so the old table is cleared whenever text
            // was read.
            if (lines.Length != 0)
            {
                content.Clear();
            }
            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                // Each line is key|value split at the first pipe. Text after a second pipe is
                // dropped, and a line without a pipe fails on pair[1], is logged and skipped. The
                // first occurrence of a key wins.
                string[] pair = line.Split('|');
                try
                {
                    if (!content.ContainsKey(pair[0]))
                    {
                        content.Add(pair[0], pair[1]);
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(pair[0] + "-" + exc.Message, "[Localization]");
                }
            }
            Logger.Info("Init language done", "[Localization]");
        });

        // Invoked after both loads have been yielded, including when the text file was missing.
        callbackDone?.Invoke();
    }
}
