/*
 * Shows a localised hint with the scaler's scale-up animation and hides it with scale-down.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_HelpWidget : MonoBehaviour
{
    [SerializeField] public Transform root;
    [SerializeField] public ScaleUpAnimationControl scaler;

    [SerializeField] public TextMeshProUGUI messageTMP;
    [SerializeField] public UI_LocalizationItem localization;

    [SerializeField] public VerticalLayoutGroup layout;

    private void Update()
    {
        if (root.gameObject.activeSelf)
        {
            // Points the root along the ray through the centre of the main camera's view, so the
            // widget faces the same way the camera looks.
            root.rotation = Quaternion.LookRotation(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).direction);
        }
    }

    public void Show(string message)
    {
        messageTMP.text = message;
        localization.key = message;
        localization.UpdateLocalizationData();
        scaler.ScaleUp(this);


        // The layout is rebuilt at end of frame, after the new text has been applied, so the group
        // sizes itself to that text.
        this.StartTimerForEndOfFrame(() =>
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);
        });
    }


    public void Hide()
    {
        scaler.ScaleDown(this);
    }
}
