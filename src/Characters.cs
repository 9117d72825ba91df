/*
 * Asset that maps character ids to icons and display names. Each lookup scans the list in order
 * and returns the first matching entry, falling back to the default icon or name when the list is
 * null or nothing matches.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "characters", menuName = "DataBase/Characters", order = 51)]
public class Characters : ScriptableObject
{
    public CharacterData[] list;

    public Sprite defaultIcon;
    public string defaultName;

    public Sprite GetIcon(string id)
    {
        if (list == null)
        {
            return defaultIcon;
        }

        for (int i = 0; i < list.Length; i++)
        {
            // Duplicate ids resolve to the earliest entry.
            if (list[i].id == id)
            {
                return list[i].icon;
            }
        }


        return defaultIcon;
    }


    /// <summary>
    /// Same scan as GetIcon, returning uiName instead.
    /// </summary>
    public string GetName(string id)
    {
        if (list == null)
        {
            return defaultName;
        }

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].id == id)
            {
                return list[i].uiName;
            }
        }

        return defaultName;
    }
}
