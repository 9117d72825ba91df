/*
 * Waits from scene start until the level's dialog view has become active and then inactive again,
 * checking once per frame at end of frame, and then turns on the final screen.
 */
using System.Collections;
using UnityEngine;

public class TriggerAndAction3 : MonoBehaviour
{
    [SerializeField] public GameObject finalScreen;

    IEnumerator Start()
    {
        bool startedDialog = false;

        while(true)
        {
            yield return new WaitForEndOfFrame();

            if(!startedDialog)
            {
                startedDialog = LevelManager.main.dialogView.isActiveAndEnabled;
            }
            if(startedDialog && !LevelManager.main.dialogView.isActiveAndEnabled)
            {
                break;
            }
        }

        finalScreen.SetActive(true);
    }
}
