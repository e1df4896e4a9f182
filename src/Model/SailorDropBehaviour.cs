/*
 * Base for objects that react when a dragged sailor is released over them.
 */
using UnityEngine;

public abstract class SailorDropBehaviour : MonoBehaviour
{
    public abstract void OnSailorDrop(SailorBehaviour s);
}
