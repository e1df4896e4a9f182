/*
 * Shows one sailor on the ship and handles dragging it. Mouse down claims GameManager.dragging,
 * GameManager moves the sailor, and mouse up hands it to the drop target under the cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class SailorBehaviour : MonoBehaviour
{
    public Sailor sailor;
    public Slider moraleBar;
    private GameManager gm;
    [HideInInspector]
    public AreaBehaviour currentArea;
    public Image icon;
    void Start()
    {
        gm = GameManager.get();
    }

    void Update()
    {
        moraleBar.value = sailor.morale;
    }

    void OnMouseDown()
    {
        if (!gm.Paused() && gm.dragging == null)
            gm.dragging = this;
    }

    void OnMouseUp()
    {
        if (gm.dragging == this)
        {
            gm.dragging = null;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Only colliders on layer 8 within 100 units count as drop targets; if none is hit,
            // the sailor returns to its slot.
            if (Physics.Raycast(ray, out var hit, 100, 1 << 8))
            {
                SailorDropBehaviour behaviour = hit.transform.GetComponent<SailorDropBehaviour>();
                if(behaviour != null)
                {
                    behaviour.OnSailorDrop(this);
                    return;
                }
            }
            currentArea.Reslot(this);
        }
    }
}
