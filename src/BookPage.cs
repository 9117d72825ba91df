/*
 * Serializable page data: multi-line text plus a picture sprite.
 */
using UnityEngine;

[System.Serializable]
public class BookPage
{
    [TextArea]
    public string text;
    public Sprite picture;
}
