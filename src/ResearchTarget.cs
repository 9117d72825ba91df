/*
 * Carries the message ResearchDetector shows while overlapping this object.
 */
using UnityEngine;


public class ResearchTarget : MonoBehaviour
{
    public string message;
    void Start()
    {
        
    }
}
