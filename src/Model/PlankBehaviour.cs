/*
 * Drop target that removes a sailor from the ship: it frees the sailor's slot, gives each
 * remaining sailor a sailorKilled modifier and destroys the dragged object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlankBehaviour : SailorDropBehaviour
{
    private GameManager gm;
    
    void Start()
    {
        gm = GameManager.get();
    }

    public override void OnSailorDrop(SailorBehaviour s)
    {
        gm.ship.sailors.Remove(s.sailor);
        s.currentArea.Unslot(s);
        gm.ship.sailors.ForEach(sailor => sailor.modifiers.Add(gm.p.modifiers.sailorKilled.genModifier()));
        Destroy(s.gameObject);
    }
}
