/*
 * Editor-created asset listing the supported languages and one shared fallback font; Localization
 * looks entries up by exact name.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName ="LanguageData", menuName ="Cyrevex/Create LanguageData")]
public class LanguageData : ScriptableObject {

	public TMP_FontAsset fallbackFont;
    public	List<LanguageInfo> infos;

	public LanguageInfo GetLanguageInfo(string language)
	{
		for (int i =0, count =infos.Count;i < count; i++)
		{
			if (infos[i].Name.Equals(language))
			{
				return infos[i];
			}
		}
		// An unknown name throws instead of returning null, so callers never get a default
		// language.
		throw new Exception(string.Format("Language {0} has not supported yet", language));
	}
}
