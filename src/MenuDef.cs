/*
 * Serializable pairing of a menu type with the resource path it loads from.
 */
using UnityEngine;

[System.Serializable]
public class MenuDef
{
    public MenuType type;
    public string resourcePath;
}
