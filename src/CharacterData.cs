/*
 * A serializable record of an id, an icon Sprite and a uiName string.
 */
using UnityEngine;

[System.Serializable]
public class CharacterData
{
    public string id;
    public Sprite icon;
    public string uiName;
}
