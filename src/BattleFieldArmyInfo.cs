/*
 * Battle-field panel for one army: soldier and hero label text, a detail object that can be
 * toggled, and either a green or a red arrow. On English channels, Start raises the drawing depth
 * of the widgets grouped with the damage increase and damage decrease labels.
 */
using UnityEngine;

public class BattleFieldArmyInfo : MonoBehaviour
{
    public GameObject arrowGreen;
    public GameObject arrowRed;
    public GameObject detail;
    public UILabel soldierLabel;
    public UILabel heroLabel;

    /// <summary>
    /// Plain flag behind DetailIsShow. ShowDetail neither reads nor sets it, so callers must keep
    /// the two in step.
    /// </summary>
    private bool showDetail = false;

    public string SoldierLabel
    {
        set
        {
            soldierLabel.text = value;
        }
        get
        {
            return soldierLabel.text;
        }
    }
    public string HeroLabel
    {
        set
        {
            heroLabel.text = value;
        }
        get
        {
            return heroLabel.text;
        }
    }
    

    public void ShowDetail(bool show)
    {
        detail.SetActive(show);
    }

    public bool DetailIsShow
    {
        set
        {
            showDetail = value;
        }
        get
        {
            return showDetail;
        }
    }

    private void Start()
    {
        // A channel name containing "english" selects the English-only layout change.
        if (NetworkManager.GetChannelName().Contains("english"))
        {
            Transform damageIncrease = null, damageDecrease = null;
            // Passing true includes inactive children. The labels are found by localizeKey, and if
            // several labels share a key, the parent of the last one wins.
            var labels = GetComponentsInChildren<UILabelLocalization>(true);
            if (labels != null)
            {
                foreach (var label in labels)
                {
                    if (label.localizeKey == "damage_increase")
                    {
                        damageIncrease = label.transform.parent;
                    }
                    if (label.localizeKey == "damage_decrease")
                    {
                        damageDecrease = label.transform.parent;
                    }
                }
            }

            if (damageIncrease != null)
            {
                // Iterating a Transform visits only its direct children, and each of those gets
                // widget depth 4.
                foreach (Transform widget in damageIncrease)
                {
                    var label = widget.GetComponent<UIWidget>();
                    label.depth = 4;
                }
            }

            if (damageDecrease != null)
            {
                foreach (Transform widget in damageDecrease)
                {
                    var label = widget.GetComponent<UIWidget>();
                    label.depth = 4;
                }
            }
        }
    }

    public void ShowArrow(bool green)
    {
        // Exactly one arrow is active after this call.
        arrowGreen.SetActive(green);
        arrowRed.SetActive(!green);
    }

    public void HideAllArrow()
    {
        arrowGreen.SetActive(false);
        arrowRed.SetActive(false);
    }
}
