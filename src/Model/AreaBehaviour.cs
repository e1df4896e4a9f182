/*
 * Keeps the sailors slotted in one ship area, with each parented to a slot transform and its
 * indicator lit. Sailors enter through Slot at spawn or through OnSailorDrop after a drag, and
 * leave through Unslot. Each frame, slotted sailors ease back to their slot and, when the area's
 * params allow, share morale weighted by charisma.
 */
using UnityEngine;

public class AreaBehaviour : SailorDropBehaviour
{
    public Area area;
    private GameManager gm;
    public Transform[] slots;
    public GameObject[] slotIndicator;
    private SailorBehaviour[] slotContents;
    public Animator anim;

    private void Awake()
    {
        slotContents = new SailorBehaviour[slots.Length];
    }
    void Start()
    {
        gm = GameManager.get();
    }

    void Update()
    {
        // Needs at least two slots. The target is the charisma-weighted mean top / bot: morale 0.2
        // with charisma 1 and morale 0.8 with charisma 0.5 give 0.6 / 1.5 = 0.4, so only the first
        // sailor is lifted and the second keeps 0.8.
        if(slots.Length > 1 && !gm.Paused() && area.getParams(gm.p).charismaShare)
        {
            int num = 0;
            float top = 0;
            float bot = 0;
            foreach(var sailor in slotContents)
            {
                if(sailor != null)
                {
                    num++;
                    top += sailor.sailor.morale * sailor.sailor.charisma;
                    bot += sailor.sailor.charisma;
                }
            }
            if(num > 1)
            {
                float avgMorale = top / bot;
                foreach (var sailor in slotContents)
                {
                    if (sailor != null && sailor.sailor.morale < avgMorale)
                        sailor.sailor.morale = Mathf.Lerp(sailor.sailor.morale, avgMorale, gm.p.charismaFactor * Time.deltaTime * gm.p.globalTimeMuliplier);
                }
            }
        }
        // Eases every slotted sailor except the dragged one toward local zero, which is its slot
        // origin. This also returns a sailor that was dropped back on its own area.
        foreach(var sailor in slotContents)
        {
            if(sailor != null && gm.dragging != sailor)
            {
                sailor.transform.localPosition = Vector3.Lerp(sailor.transform.localPosition, Vector3.zero, 10*Time.deltaTime);
            }
        }
    }

    public override void OnSailorDrop(SailorBehaviour s)
    {
        if(s.currentArea != this)
        {
            for(int i = 0; i < slotContents.Length; i++)
            {
                if (null == slotContents[i])
                {
                    slotContents[i] = s;
                    s.sailor.currentArea = area;
                    // The old area is reached through s.currentArea, so Unslot must run before
                    // that field is reassigned on the next line, or the old slot would stay
                    // occupied.
                    s.currentArea.Unslot(s);
                    s.currentArea = this;
                    s.transform.parent = slots[i];
                    slotIndicator[i].SetActive(true);
                    if(anim != null)
                        anim.SetTrigger("Chest_Open");
                    return;
                }
            }
            // Every slot is full, so the sailor snaps back into its old slot.
            s.currentArea.Reslot(s);
        }
    }

    public bool Slot(SailorBehaviour s)
    {
        for (int i = 0; i < slotContents.Length; i++)
        {
            if (null == slotContents[i])
            {
                slotContents[i] = s;
                s.sailor.currentArea = this.area;
                s.currentArea = this;
                s.transform.parent = slots[i];
                slotIndicator[i].SetActive(true);
                if (anim != null)
                    anim.SetTrigger("Chest_Open");
                return true;
            }
        }
        // No free slot, so GameManager.PlaceSailor's loop goes on to the remaining areas.
        return false;
    }

    public void Unslot(SailorBehaviour s)
    {
        for (int i = 0; i < slotContents.Length; i++)
        {
            if (s == slotContents[i])
            {
                slotContents[i] = null;
                // Leaving the rum area, whether by a drag or by the plank, adds a drankRum
                // modifier with a fresh duration.
                if (area == Area.Rum)
                {
                    s.sailor.modifiers.Add(gm.p.modifiers.drankRum.genModifier());
                }
                if (anim != null)
                    anim.SetTrigger("Chest_Close");
                slotIndicator[i].SetActive(false);
                return;
            }
        }
    }

    public void Reslot(SailorBehaviour s)
    {
        for (int i = 0; i < slotContents.Length; i++)
        {
            if (s == slotContents[i])
            {
                s.transform.position = slots[i].position;
                return;
            }
        }
    }
}
