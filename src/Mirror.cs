/*
 * Mirrors add themselves to a shared static list while enabled. That list decides where a player
 * is sent and whether each mirror's light shows. While the player stands in the trigger, each stay
 * callback checks the input mode, that the move input points into the mirror, that the player is
 * centred and that no teleport is already running. If the move is not otherwise valid, it picks
 * another mirror. A coroutine then shrinks the player, moves them to that mirror's teleportPoint
 * facing its forward, and grows them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class Mirror : TriggerGO_Base
{
    /// <summary>
    /// The order of the list is the order in which mirrors were enabled, and that order decides
    /// which exit GetPortalExit returns.
    /// </summary>
    public static List<Mirror> all = new List<Mirror>();

    public Transform teleportPoint;
    public GameObject lightGO;

    InputAction moveAction;

    /// <summary>
    /// Caches the Move action, then refreshes the light every half second, so the light follows
    /// other mirrors being enabled or disabled with up to that much delay.
    /// </summary>
    IEnumerator Start()
    {
        moveAction = InputSystem.actions.FindAction("Move");
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            CheckLight();
        }
    }

    private void OnEnable()
    {
        if (!all.Contains(this))
        {
            all.Add(this);
        }
        // Deactivation stops the light's refresh; Start has run once, so it is started again here.
        if (moveAction != null) StartCoroutine(Start());
    }
    private void OnDisable()
    {
        if (all.Contains(this))
        {
            all.Remove(this);
        }
    }

    public override void OnTriggerEnter_Effect(Player player)
    {

    }

    public override void OnTriggerStay_Effect(Player player)
    {
        Effect(player);
    }

    public void Effect(Player player)
    {
        if (LevelManager.currentInput != "player")
        {
            return;
        }

        Vector2 value = moveAction.ReadValue<Vector2>();
        if (value == Vector2.zero)
        {
            return;
        }

        // Input is flipped when player.original is false. The angle to forward must be at least
        // 170 degrees, so the push has to point almost straight into the mirror face. A push
        // exactly opposite forward gives 180 and passes, while one 15 degrees off gives 165 and is
        // ignored.
        if(Vector3.Angle(new Vector3(value.x, 0, value.y) * (player.original ? 1f : -1f), transform.forward) < 170)
        {
            return;
        }

        // Measured in XZ only, against the position returned by NormalizePos.
        if (AdditionalExtension.DistanceXZ(player.NormalizePos(transform.position), player.transform.position) > 0.15f)
        {
            return;
        }

        if (player.TeleportationProcess)
        {
            return;
        }

        // The flag is set before the coroutine starts, so later stay callbacks stop at the
        // TeleportationProcess check above.
        if (!player.IsMoveCorrect && all.Count > 1)
        {
            Mirror exit = GetPortalExit();
            if (exit != null)
            {
                player.TeleportationProcess = true;

                StartCoroutine(Teleport_Cor(player, exit));

                AudioManager2.main.PlayAudioInWorld("mirror", AudioType.World, transform.position);
            }
        }
    }

    IEnumerator Teleport_Cor(Player player, Mirror portal)
    {

        // Each half lasts about 0.25 s. On the last frame, timer divided by max_timer passes 1,
        // and Lerp clamps, so the scale ends exactly at zero and then exactly at start_scale.
        float max_timer = 0.25f;
        float timer = 0;
        Vector3 start_scale = player.transform.localScale;

        while(timer <= max_timer)
        {
            yield return new WaitForEndOfFrame();

            timer += Time.deltaTime;

            player.transform.localScale = Vector3.Lerp(start_scale, Vector3.zero, timer / max_timer);
        }

        // The player is moved while scaled to zero, and the rotation uses the exit's forward
        // flattened to y 0.
        player.transform.position = portal.teleportPoint.position;
        player.transform.rotation = Quaternion.LookRotation(portal.transform.forward.ToY(0));

        player.NormalizePos();

        timer = 0;

        while (timer <= max_timer)
        {
            yield return new WaitForEndOfFrame();

            timer += Time.deltaTime;

            player.transform.localScale = Vector3.Lerp(Vector3.zero, start_scale, timer / max_timer);
        }


        // The flag is cleared only after the grow-back, so no mirror can start another teleport
        // during the animation.
        player.TeleportationProcess = false;

        player.CheckCollapse();
    }


    public Mirror GetPortalExit()
    {
        return GetPortalExit(this);
    }
    /// <summary>
    /// Returns the first mirror in all that is not the initiator, or null when the initiator is
    /// alone. With three or more mirrors, the exit is always the earliest-registered one that isn't
    /// the initiator.
    /// </summary>
    public static Mirror GetPortalExit(Mirror initiator)
    {
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i] != initiator)
            {
                return all[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The light is on only when another registered mirror exists and this one is active and
    /// enabled.
    /// </summary>
    private void CheckLight()
    {
        lightGO.SetActive(GetPortalExit() != null && isActiveAndEnabled);
    }
}
