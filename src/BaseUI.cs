using System;
using UnityEngine;

public class BaseUI : MonoBehaviour
{
    public GameObject pageGameObject;
    public Action<BaseUI> Event_BeActive;
    public Action<BaseUI> Event_EnterQueue;
    public Action<BaseUI> Event_QuitQueue;
    public Func<BaseUI, bool> Event_CanQuitQueue;

    public bool IsVisible { get { return pageGameObject.activeInHierarchy; } }

    // Pages start hidden, as the scene saved them (InputNameUI's own Start does not hide its page).
    void Awake()
    {
        pageGameObject.SetActive(false);
    }

    public virtual void Init()
    {
    }

    // Showing pops popStackCount pages, pushes this one and hides changeVisibleCount pages under it;
    // hiding pops this one and shows changeVisibleCount pages that are then on top.
    public virtual void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        if (visible)
        {
            for (int i = 0; i < popStackCount && UISystem.PageCount > 0; i++)
            {
                UISystem.PopTopPage();
            }
            UISystem.PushPage(this);
            SetTopPagesActive(1, changeVisibleCount, false);
        }
        else
        {
            UISystem.PopPage(this);
            pageGameObject.SetActive(false);
            SetTopPagesActive(0, changeVisibleCount, true);
        }
    }

    static void SetTopPagesActive(int skip, int count, bool active)
    {
        for (int i = skip; i < skip + count; i++)
        {
            BaseUI page = UISystem.GetPageAt(UISystem.PageCount - 1 - i);
            if (page != null)
            {
                page.pageGameObject.SetActive(active);
            }
        }
    }

    public void CloseOnClick()
    {
        SetPageVisible(false);
    }

    public void FireEvent(Action<BaseUI> e)
    {
        if (e != null)
        {
            e(this);
        }
    }

    public bool FireCanEvent(Func<BaseUI, bool> e)
    {
        if (e == null)
        {
            return true;
        }
        foreach (Func<BaseUI, bool> handler in e.GetInvocationList())
        {
            if (!handler(this))
            {
                return false;
            }
        }
        return true;
    }
}
