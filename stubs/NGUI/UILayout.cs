// Stands in for NGUI's layout components: UIGrid, UITable, UIScrollView, UIPanel.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 100f;
    public float cellHeight = 100f;
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(i * cellWidth, 0, child.localPosition.z)
                : new Vector3(0, -i * cellHeight, child.localPosition.z);
            i++;
        }
    }
}

public class UITable : MonoBehaviour
{
    public enum Sorting { None, Alphabetic, Custom }

    public Sorting sorting = Sorting.None;
    public Comparison<Transform> onCustomSort;
    public float cellHeight = 100f;
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        List<Transform> rows = new List<Transform>();
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                rows.Add(child);
            }
        }
        if (sorting == Sorting.Custom && onCustomSort != null)
        {
            rows.Sort(onCustomSort);
        }
        else if (sorting != Sorting.None)
        {
            rows = rows.OrderBy(t => t.gameObject.name, StringComparer.Ordinal).ToList();
        }
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].localPosition = new Vector3(0, -i * cellHeight, rows[i].localPosition.z);
            // The children end up in the sorted order, as readers of the table expect.
            rows[i].SetAsLastSibling();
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
