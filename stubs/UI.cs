// Stand-in for the Unity UI package (UnityEngine.UI): the components the scripts use, with no
// drawing, input or layout.
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Graphic : MonoBehaviour
{
    public Color color = Color.white;
}

public class Image : Graphic
{
    public Sprite sprite;
}

public class Selectable : MonoBehaviour
{
    public bool interactable = true;
}

public class Button : Selectable
{
    public UnityEvent onClick = new UnityEvent();
}

public class Slider : Selectable
{
    public float minValue;
    public float maxValue = 1;
    public UnityEvent<float> onValueChanged = new UnityEvent<float>();
    [SerializeField] float currentValue;

    // Kept within minValue..maxValue; a change is announced.
    public float value
    {
        get => currentValue;
        set
        {
            float clamped = Mathf.Clamp(value, minValue, maxValue);
            if (clamped == currentValue) return;
            currentValue = clamped;
            onValueChanged.Invoke(clamped);
        }
    }
}

public class VerticalLayoutGroup : MonoBehaviour { }

public static class LayoutRebuilder
{
    public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
}
