/*
 * Trigger object that adds three death-related flags, each on by default.
 */
using UnityEngine;

public class OnDie_effect : TriggerGO_Base
{
    public bool active_Die = true; //自杀时生效
    public bool active_mecha_Die = true; //机关杀时生效
    public bool active_body_Die = true; //本体死亡后生效。

}
