/*
 * Holds the widgets of one sailor row that GameManager.UpdateUI fills.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SailorUIBehaviour : MonoBehaviour
{
    public TMP_Text nameTag;
    public Slider morale;
    public Image cha;
    public Image prod;
    public Image icon;
}
