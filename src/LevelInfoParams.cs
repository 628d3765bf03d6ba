using System;

/// <summary>
/// Basic info for each item that should be spawned.
/// The reason it's a public class is for the <see cref="Newtonsoft.Json.JsonConvert"/> deserialization.
/// </summary>
[Serializable]
public class LevelInfoParams {

	/// <summary>
	/// Name of the item in singular. This should follow the <see cref="AssetBundleMgr.GetRawBundle"/> file name.
	///
	/// Please refer to it's parent class call <see cref="CyreVex.Localization.Localization"/> to see the key for each item: ex: "eye","banana","cellphone",etc
	/// </summary>
	public string ItemName = string.Empty;

	/// <summary>
	/// Minimun requirements for the asset bundle to be spawned
	/// </summary>
	public string Prefab = string.Empty;

	/// <summary>
	/// Asset bundle for the Character animation intro
	/// </summary>
	public string Cinematic = string.Empty;

	/// <summary>
	/// <para>
	/// The prefix and suffix are used to define the phoneme and the extra space after each item.
	/// </para>
	/// The reason for prefix is mostly due to some words that have the plural very
	/// different of the singular, for example:
	/// <para>
	/// information, mouse, moose, oxygen, person, police, rice, data.
	/// </para>
	/// The reason for the suffix is mostly due to ther is not really a proper way to make a gap between different lines,
	/// so we need to puantuate or add spaces to indicate where each phrase will be cut and hold in our case one space till
	/// another phrase on the same panel.
	/// </summary>
	public string Prefix = string.Empty;
}
