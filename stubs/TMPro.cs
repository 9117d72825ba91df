// Stand-in for the TextMeshPro package (namespace TMPro): text that is only kept, a dropdown's
// value, and the base of input validators.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public class TextMeshProUGUI : Graphic
{
    public string text = "";
}

public class TMP_Dropdown : Selectable
{
    public int value;
}

public abstract class TMP_InputValidator : ScriptableObject
{
    public abstract char Validate(ref string text, ref int pos, char ch);
}
