/*
 * A list entry for one activity. Assigning ActivityId sets its icon and localized name from the
 * id's number and clears the selected mark and the dot. Select and ShowDot then toggle those two
 * marks, and a tap is passed on through Event_OnClick with the item itself as argument.
 */
using System;
using UnityEngine;

// An activity's icon in the activity list: selectable, with a dot when something can be claimed.
public class ActivitySummaryItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel nameLabel;
    public GameObject selectedMark;
    public GameObject dot;
    public UISprite[] dynamicSprites;
    public event Action<ActivitySummaryItem> Event_OnClick;

    ActivityId activityId;

    public ActivityId ActivityId
    {
        get { return activityId; }
        set
        {
            activityId = value;
            selectedMark.SetActive(false);
            dot.SetActive(false);
            // An id whose number is 3 gives the sprite activity_icon_3 and the text key
            // activity_name_3.
            icon.spriteName = string.Format("activity_icon_{0}", (int)value);
            nameLabel.text = LocalizationTool.GetText("activity_name_" + (int)value);
        }
    }

    public UISprite[] DynamicSprites
    {
        get { return dynamicSprites; }
    }

    public void Select(bool selected)
    {
        selectedMark.SetActive(selected);
    }

    public void ShowDot(bool show)
    {
        dot.SetActive(show);
    }

    public void OnClick()
    {
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
}
