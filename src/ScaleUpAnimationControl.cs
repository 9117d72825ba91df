/*
 * Shows a widget by growing its transform from 0 to full size, and hides it by shrinking it and
 * then deactivating it. Each change is a short coroutine run on the owner; a repeated ScaleUp while
 * shown does nothing, so callers may show every frame.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ScaleUpAnimationControl
{
    public Transform target;
    public float duration = 0.2f;

    private bool shown;
    private Coroutine coroutine;

    public void ScaleUp(MonoBehaviour owner)
    {
        if (shown)
        {
            return;
        }
        shown = true;
        if (!target.gameObject.activeSelf)
        {
            target.localScale = Vector3.zero;
            target.gameObject.SetActive(true);
        }
        Run(owner, 1f);
    }

    public void ScaleDown(MonoBehaviour owner)
    {
        if (!shown)
        {
            return;
        }
        shown = false;
        Run(owner, 0f);
    }

    private void Run(MonoBehaviour owner, float scale)
    {
        if (coroutine != null)
        {
            owner.StopCoroutine(coroutine);
        }
        coroutine = owner.StartCoroutine(Scale_Cor(scale));
    }

    private IEnumerator Scale_Cor(float scale)
    {
        float start = target.localScale.x;
        for (float timer = 0f; timer < duration; timer += Time.deltaTime)
        {
            target.localScale = Vector3.one * Mathf.Lerp(start, scale, timer / duration);
            yield return null;
        }
        target.localScale = Vector3.one * scale;
        if (scale == 0f)
        {
            target.gameObject.SetActive(false);
        }
        coroutine = null;
    }
}
