/*
 * A single language option: it holds its LanguageID and flag, shows the flag at 30% alpha when it
 * is not the current language, and passes clicks to the selector.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Language : MonoBehaviour
{
    public LanguageID languageID;
    public Image flagImage;
    public Button button;
    [HideInInspector]
    public UI_InputElement_LanguageSelector selector;

    public void ActiveState(bool value)
    {
        flagImage.color = value ? Color.white : new Color(1, 1, 1, 0.3f);
    }

    public void Click()
    {
        // The selector is null unless this item is in a selector's items list.
        if (selector != null)
        {
            selector.SelectItem(this);
        }
    }
}
