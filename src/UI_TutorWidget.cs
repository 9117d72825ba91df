/*
 * Tutorial arrow hint. Show with a name sets one of four arrow sprites on both images, then scales
 * the widget up and hands a layout rebuild to StartTimerForEndOfFrame. While root is active,
 * Update turns it each frame to face along the main camera's view ray through the screen centre.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TutorWidget : MonoBehaviour
{
    public Transform root;
    public Image arrowImage;
    public Image copyImage;
    public Sprite arrowRight;
    public Sprite arrowLeft;
    public Sprite arrowUp;
    public Sprite arrowDown;
    public ScaleUpAnimationControl scaler;
    public VerticalLayoutGroup layout;

    void Update()
    {
        if (root.gameObject.activeSelf)
        {
            root.rotation = Quaternion.LookRotation(Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)).direction);
        }
    }

    public void Show(string arrowName)
    {
        // Only "right", "left", "up" and "down" match. Any other name keeps the current sprites.
        switch (arrowName)
        {
            case "right":
                arrowImage.sprite = arrowRight;
                copyImage.sprite = arrowRight;
                break;
            case "left":
                arrowImage.sprite = arrowLeft;
                copyImage.sprite = arrowLeft;
                break;
            case "up":
                arrowImage.sprite = arrowUp;
                copyImage.sprite = arrowUp;
                break;
            case "down":
                arrowImage.sprite = arrowDown;
                copyImage.sprite = arrowDown;
                break;
        }
        Show();
    }

    public void Show()
    {
        scaler.ScaleUp(this);
        this.StartTimerForEndOfFrame(() =>
        {
             LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)layout.transform);
        });
    }

    public void Hide()
    {
        scaler.ScaleDown(this);
    }
}
