/*
 * Defines two enums. One names a menu's layer and the other names each screen or popup. MenuType
 * gives every member a fixed number, so stored integers keep their meaning.
 */
using System;

public enum MenuPosition
{
	BACKGROUND,
	FOREGROUND,
	OVERLAY
}

[Serializable()]
public enum MenuType
{
	MENU_DEFAULT = -1,
	LOGO_SCREEN = 0,
	MENU_MAIN = 1,
	MENU_LEVEL_SELECT = 2,
	MENU_INGAME = 3,
	MENU_RESULT = 4,
	MENU_DRAW = 5,
	MENU_CINEMATIC = 6,
	MENU_LOADING = 7,

	/// <summary>
	/// Popups are numbered from 100 up, and screens stay below that. Each new member needs an
	/// unused number.
	/// </summary>
	POPUP_NAME = 100,
	POPUP_PAUSE = 101,
	POPUP_SETTINGS = 102,
	POPUP_SHOP = 103,
	POPUP_SHARE = 104,
	POPUP_HEARTS = 105,
	POPUP_CONFLICT = 106,
	POPUP_GIFT = 107,
	POPUP_CONNECT = 108,
	POPUP_ITEMS = 109,
	POPUP_UNLOCKED = 110,
	POPUP_LANGUAGE = 111,
	POPUP_SUBSCRIPTION = 112,
	POPUP_REPLAY = 113,
	POPUP_UPDATE = 114,
	POPUP_NOTIFICATION = 115,
	POPUP_RATE = 116,

}
