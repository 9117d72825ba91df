/*
 * Trigger base with player, mouse and enemy toggles, player on.
 */
using UnityEngine;

public class Collided_TriggerGO_Base : TriggerGO_Base
{
    public bool toggle_Player = true;
    public bool toggle_Mouse = false;
    public bool toggle_Enemy = false;

}
