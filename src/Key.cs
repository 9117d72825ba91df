/*
 * A key lying in the level. The player who enters it picks it up: its mark is shown on the carrier
 * and the key itself is kept, so it can be dropped again where a reflection dies. The keys a player
 * shows are this class too, matched by mark, and have no collider.
 */
using UnityEngine;

public class Key : TriggerGO_Base
{
    public string mark;

    public override void OnTriggerEnter_Effect(Player player)
    {
        // The keys a reflection drops where it dies land on its body, which must not take them back.
        if (player.IsDeath)
        {
            return;
        }
        player.collectedKeys.Add(mark);
        player.collectedKeysOriginals.Add(this);
        player.OnKey(mark);
        gameObject.SetActive(false);
        AudioManager2.main.PlayAudioInWorld("key", AudioType.World, transform.position);
    }
}
