// Stands in for NGUI's layout components: UIGrid, UITable, UIScrollView, UIPanel.
using System;
using System.Collections.Generic;
using UnityEngine;

// UIGrid and UITable: repositionNow lays the children out at the next Update.
public abstract class UILayoutBase : MonoBehaviour
{
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public abstract void Reposition();
}

public class UIGrid : UILayoutBase
{
    // One row of cells 100 wide.
    public override void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                child.localPosition = new Vector3(i++ * 100f, 0, child.localPosition.z);
            }
        }
    }
}

public class UITable : UILayoutBase
{
    public enum Sorting { None, Custom }

    public Sorting sorting;
    public Comparison<Transform> onCustomSort;

    public override void Reposition()
    {
        List<Transform> rows = new List<Transform>();
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                rows.Add(child);
            }
        }
        if (sorting == Sorting.Custom)
        {
            rows.Sort(onCustomSort);
        }
        // One column of rows 100 high.
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].localPosition = new Vector3(0, -i * 100f, rows[i].localPosition.z);
            // The children end up in the sorted order, as readers of the table expect.
            transform.children.Remove(rows[i]);
            transform.children.Add(rows[i]);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    Vector3 home;

    // NGUI's UIScrollView requires a UIPanel on its object.
    void Awake()
    {
        home = transform.localPosition;
        if (GetComponent<UIPanel>() == null)
        {
            gameObject.AddComponent<UIPanel>();
        }
    }

    public void ResetPosition()
    {
        transform.localPosition = home;
    }

    public void MoveRelative(Vector3 relative)
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(p.x + relative.x, p.y + relative.y, p.z + relative.z);
    }
}

public class UIPanel : MonoBehaviour
{
    public Vector4 baseClipRegion;
}
