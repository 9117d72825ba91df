/*
 * Shows a book's pages when the player touches it or interacts with it, and swaps a closed model
 * for an open one.
 */
using UnityEngine;
using UnityEngine.Events;

public class Book : TriggerGO_Base
{
    public BookPage[] pages;

    public GameObject closedBookGO;
    public GameObject openBookGO;

    void Start()
    {
        closedBookGO.SetActive(true);
        openBookGO.SetActive(false);
    }

    public override void OnTriggerEnter_Effect(Player player)
    {
        // Only the first touch, while the closed model is active, opens the view; later touches
        // need an interaction.
        if (closedBookGO.activeSelf)
        {
            LevelManager.main.bookView.Show(pages);
            closedBookGO.SetActive(false);
            openBookGO.SetActive(true);
        }
    }

    public override void OnInteract(Player player)
    {
        base.OnInteract(player);
        LevelManager.main.bookView.Show(pages);
    }


}
