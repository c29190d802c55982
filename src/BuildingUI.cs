using System.Collections.Generic;
using UnityEngine;

// Lists one BuildingItem per building of the player.
public class BuildingUI : BaseUI
{
    public UIScrollView scrollView;
    public UIGrid grid;
    List<BuildingItem> buildingItems = new List<BuildingItem>();

    public override void Init()
    {
        GameObject prefab = Resources.Load("Prefab/BuildingItem") as GameObject;
        foreach (Building building in GameSystem.Buildings.Values)
        {
            BuildingItem item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<BuildingItem>();
            item.Building = building;
            buildingItems.Add(item);
        }
        grid.Reposition();
        scrollView.ResetPosition();
    }

    // A build or upgrade whose time is up raises its building one level; the building's item shows the rise.
    void Update()
    {
        foreach (BuildingItem item in buildingItems)
        {
            if (item.Building.BuildState != BuildState.Normal && item.Building.BuildingRemainingTime <= 0f)
            {
                item.Building.Level++;
                item.LevelUpAnimation();
            }
        }
    }

    // Scrolls the list so that the building's item is at the top.
    public void CenterOnBuildingItem(Building building)
    {
        foreach (BuildingItem item in buildingItems)
        {
            if (item.Building == building)
            {
                grid.Reposition();
                scrollView.ResetPosition();
                Vector3 position = item.transform.localPosition;
                scrollView.MoveRelative(new Vector3(-position.x, -position.y, 0));
                return;
            }
        }
    }
}
