/*
 * Notes show their message or photo the first time a player enters their trigger, then swap from
 * the closed to the open model. They record their ID in LevelManager.NotesTemp so that they start
 * open when the scene loads again, and OnInteract shows the content again at any time. The ID
 * joins the active scene name with the GameObject name, so same-named notes in one scene share
 * read state. Notes marked forOriginal ignore players whose original flag is false.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class Note : TriggerGO_Base
{
    [TextArea]
    public string message;
    public bool isPhoto;
    public Sprite photo;
    public GameObject closedModelGO;
    public GameObject openModelGO;
    public bool large;
    public bool forOriginal;


    public string ID
    {
        get
        {
            return SceneManager.GetActiveScene().name + gameObject.name;
        }
    }
    private void Start()
    {
        if (LevelManager.NotesTemp.Contains(ID))
        {
            closedModelGO.SetActive(false);
            openModelGO.SetActive(true);
        }
        else
        {
            closedModelGO.SetActive(true);
            openModelGO.SetActive(false);
        }
    }

    /// <summary>
    /// Read state here comes from which model is showing, not from NotesTemp.
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return openModelGO.activeSelf;
        }
    }
    public override void OnTriggerEnter_Effect(Player player)
    {
        if(forOriginal && !player.original)
        {
            return;
        }

        // The active closed model gates the popup, so a note that Start already opened doesn't pop
        // up again on entry.
        if (closedModelGO.activeSelf)
        {
            if (isPhoto)
            {
                LevelManager.main.noteView.ShowPhoto(photo);
            }
            else
            {
                LevelManager.main.noteView.ShowMessage(message, large);
            }

            closedModelGO.SetActive(false);
            openModelGO.SetActive(true);

            AudioManager2.main.PlayAudio("envelope", AudioType.UI);

            // The check keeps the ID from being added twice, and UpdateNotes runs only for a newly
            // read note.
            if (!LevelManager.NotesTemp.Contains(ID))
            {
                LevelManager.NotesTemp.Add(ID);
                LevelManager.main.UpdateNotes();
            }
        }
    }

    public override void OnInteract(Player player)
    {
        if(forOriginal && !player.original)
        {
            return;
        }

        base.OnInteract(player);

        if (isPhoto)
        {
            LevelManager.main.noteView.ShowPhoto(photo);
        }
        else
        {
            LevelManager.main.noteView.ShowMessage(message, large);
        }

        AudioManager2.main.PlayAudio("envelope", AudioType.UI);
    }
}
