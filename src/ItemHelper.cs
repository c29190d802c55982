/*
 * Applies server rewards to the game state and records them in a RewardDataObject. Init fills a
 * table that maps each ItemType to a receiver delegate, and it must run before ReceiveItems.
 * ReceiveItems walks the parallel type, id and num arrays, records each entry with Add, then
 * passes it to its receiver. ConvertPairDataToRewardData only records entries and applies nothing.
 * A hero the player already owns turns into souls and is listed for a tip.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

public static class ItemHelper
{
    // Hero souls given for a hero reward the player already owns.
    private const int HERO_SOUL_PER_HERO = 10;

    /// <summary>
    /// Each receiver gets the id, the count, the result being built and the show flag; only
    /// ReceiveResource reads that flag.
    /// </summary>
    private static Dictionary<ItemType, Action<int, int, RewardDataObject, bool>> receivers;

    public static void Init()
    {
        receivers = new Dictionary<ItemType, Action<int, int, RewardDataObject, bool>>
        {
            { ItemType.Resource, ReceiveResource },
            { ItemType.YuanBao, delegate(int id, int num, RewardDataObject result, bool show) { Player.YuanBao += num; } },
            { ItemType.Prop, delegate(int id, int num, RewardDataObject result, bool show) { GameSystem.Props[(PropId)id].PropCount += num; } },
            { ItemType.Hero, ReceiveHero },
            { ItemType.Soldier, delegate(int id, int num, RewardDataObject result, bool show) { GameSystem.Soldiers[(SoldierId)id].InvadeSoldierStorage.PopulationCount += num; } },
            { ItemType.HeroSoul, delegate(int id, int num, RewardDataObject result, bool show) { GameSystem.Heros[(HeroId)id].SoulCount += num; } },
        };
    }

    // reward = {"type": [...], "id": [...], "num": [...]}, element i of each array is one reward.
    public static RewardDataObject ReceiveItems(JsonObject reward, bool showResourceChange = false, bool showHeroSoulTip = false)
    {
        RewardDataObject result = new RewardDataObject();
        JsonArray types = reward["type"] as JsonArray;
        JsonArray ids = reward["id"] as JsonArray;
        JsonArray nums = reward["num"] as JsonArray;
        // The types array drives the loop, so ids and nums must be at least as long, or indexing
        // them fails.
        for (int i = 0; i < types.Count; i++)
        {
            int type = Convert.ToInt32(types[i]);
            int id = Convert.ToInt32(ids[i]);
            int num = Convert.ToInt32(nums[i]);
            // The entry is recorded before it is applied, so the result lists a hero reward even
            // when that hero turns into souls.
            Add(result, type, id, num);
            // Init must have run, and the type must be one of the six registered ones, or the
            // lookup fails.
            receivers[(ItemType)type](id, num, result, showResourceChange);
        }
        // One tip covers all converted heroes, and it appears only when the caller asks for it.
        if (showHeroSoulTip && result.convertedHeroSoulList.Count > 0)
            UISystem.Instance.rewardDlg.ShowHeroConvertToHeroSoulTip(result.convertedHeroSoulList);
        return result;
    }

    public static RewardDataObject ConvertPairDataToRewardData(List<Pair<int, Pair<int, int>>> list)
    {
        RewardDataObject result = new RewardDataObject();
        foreach (Pair<int, Pair<int, int>> pair in list)
            Add(result, pair.d1, pair.d2.d1, pair.d2.d2);
        return result;
    }

    private static void Add(RewardDataObject result, int type, int id, int num)
    {
        result.typeList.Add(type);
        result.idList.Add(id);
        result.numList.Add(num);
    }

    private static void ReceiveResource(int id, int num, RewardDataObject result, bool showResourceChange)
    {
        Resource resource = GameSystem.Resources[(ResourceId)id];
        resource.ResourceCount += num;
        if (showResourceChange)
            UISystem.DisplayResourceChanged(resource, num);
    }

    private static void ReceiveHero(int id, int num, RewardDataObject result, bool showResourceChange)
    {
        Hero hero = GameSystem.Heros[(HeroId)id];
        // Each copy is tried on its own. Every copy whose Gain returns false adds 10 souls and
        // lists the id again, so num 3 with three refusals gives 30 souls and three entries.
        for (int i = 0; i < num; i++)
        {
            if (!hero.Gain())
            {
                hero.SoulCount += HERO_SOUL_PER_HERO;
                result.convertedHeroSoulList.Add(id);
            }
        }
    }
}
