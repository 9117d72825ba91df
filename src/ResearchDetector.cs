/*
 * Shows a help widget with a research target's message while this trigger overlaps one. triggered
 * keeps the distinct targets, so the widget hides only after the last one leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResearchDetector : MonoBehaviour
{
    public UI_HelpWidget widget;
    List<ResearchTarget> triggered = new List<ResearchTarget>();
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.TryGetComponent(out ResearchTarget target))
        {
            widget.Show(target.message);
            if (triggered.Contains(target) == false) triggered.Add(target);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.TryGetComponent(out ResearchTarget target))
        {
            widget.Show(target.message);
            if (triggered.Contains(target) == false) triggered.Add(target);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.TryGetComponent(out ResearchTarget target))
        {
            if (triggered.Contains(target) == true) triggered.Remove(target);
            if(triggered.Count == 0)
            {
                widget.Hide();
            }
        }
    }
}
