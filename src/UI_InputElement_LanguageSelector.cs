/*
 * Shows the player's current language first among a fixed list of UI_Language items and steps
 * through the others by reordering them as siblings under contentRoot. Awake gives each item a
 * back-reference, so clicking an item reaches SelectItem. SortItems moves the current language to
 * sibling 0 and dims the rest. Right or Enter picks the item at sibling 1, Left picks the last
 * sibling, and every change goes through PlayerData.Instance.SetNewLanguage followed by a re-sort.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_InputElement_LanguageSelector : UI_InputElement
{
    public RectTransform contentRoot;
    public List<UI_Language> items = new List<UI_Language>();
    public GameObject selectedMark;

    void Awake()
    {
        // Runs before any item can be clicked, so Click always finds its selector.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].selector = this;
        }
    }

    void Start()
    {
        if (PlayerData.Instance != null)
        {
            SortItems();
        }        
    }

    /// <summary>
    /// The non-current items go to the end in list order, starting after the current one and
    /// wrapping. With items A, B, C and B current, the order becomes B, C, A.
    /// </summary>
    private void SortItems()
    {
        int start = items.FindIndex(item => item.languageID == PlayerData.Instance.language) + 1;
        for (int n = 0; n < items.Count; n++)
        {
            int i = (start + n) % items.Count;
            if (items[i].languageID == PlayerData.Instance.language)
            {
                items[i].transform.SetAsFirstSibling();
                items[i].ActiveState(true);
            }
            else
            {
                items[i].transform.SetAsLastSibling();
                items[i].ActiveState(false);
            }
        }
    }

    public override void MarkSelected(bool value)
    {
        selectedMark?.SetActive(value);
    }

    public override void OnClickRight()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // After SortItems, sibling 1 is the next language in list order, wrapping.
            if (items[i].transform.GetSiblingIndex() == 1)
            {
                PlayerData.Instance.SetNewLanguage(items[i].languageID);
                SortItems();
                return;
            }
        }        
    }

    public override void OnClickLeft()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Sibling indices are compared with contentRoot.childCount, so the items are expected
            // to be the only children of contentRoot.
            if (items[i].transform.GetSiblingIndex() == contentRoot.childCount - 1)
            {
                PlayerData.Instance.SetNewLanguage(items[i].languageID);
                SortItems();
                return;
            }
        }
    }

    public void SelectItem(UI_Language _item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == _item)
            {
                items[i].transform.SetAsFirstSibling();
                PlayerData.Instance.SetNewLanguage(items[i].languageID);
            }
        }
        SortItems();
        AudioManager2.PlayClick();
    }

    public override void OnClickEnter()
    {
        OnClickRight();
    }
}
