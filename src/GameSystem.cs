/*
 * Holds the game model as static dictionaries keyed by the id enums and rebuilds it at login.
 * InitFromLogin clears every collection, creates one model object per table row, then applies the
 * login reply: player, city and tutorial state, hero levels, then buildings, which attach those
 * heroes, then soldiers, resources, workers, props and activities, and finally switches to the
 * menu state. Reply ids are looked up with the indexer, so an id with no table row throws.
 * TotalPopulationLimit is recomputed from buildings and hero skills on every read.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

// The game model: every building, hero, soldier, resource, worker and prop of the tables, with the
// player's state from the login reply.
public static class GameSystem
{
    public static GameState GameState = GameState.Loading;
    public static bool AttackCityMode;
    public static int ArmyBattlePos;
    public static Dictionary<SoldierId, int> NewPkSoldiers = new Dictionary<SoldierId, int>();
    public static Dictionary<BuildingId, Building> Buildings = new Dictionary<BuildingId, Building>();
    public static Dictionary<HeroId, Hero> Heros = new Dictionary<HeroId, Hero>();
    public static Dictionary<SoldierId, Soldier> Soldiers = new Dictionary<SoldierId, Soldier>();
    public static Dictionary<ResourceId, Resource> Resources = new Dictionary<ResourceId, Resource>();
    public static Dictionary<WorkerId, Worker> Workers = new Dictionary<WorkerId, Worker>();
    public static Dictionary<PropId, Prop> Props = new Dictionary<PropId, Prop>();

    // The houses' capacity plus the population bonus of the unlocked skills of the heroes in them.
    public static int TotalPopulationLimit
    {
        get
        {
            // Summed as float so fractions are dropped only once at the end: 10.5 + 4.5 gives 15,
            // not 14.
            float limit = 0f;
            foreach (Building building in Buildings.Values)
            {
                BuildingLevelData levelData = building.BuildingLevelData;
                // A building whose current level has no row or a different effect adds nothing,
                // and neither do its heroes' skills.
                if (levelData == null || levelData.Effect != ConstString.HOUSE_CONTAINER)
                {
                    continue;
                }
                limit += levelData.EffectValue;
                foreach (Hero hero in building.Heros)
                {
                    foreach (HeroSkill skill in hero.heroSkillList)
                    {
                        if (!skill.IsLocked)
                        {
                            // A house of 100 holding one hero with an unlocked skill of effect 25
                            // and value 20 gives 120.
                            limit += skill.skillData.Effect1 == 25 ? skill.skillData.EffectValue1 : 0f;
                            limit += skill.skillData.Effect2 == 25 ? skill.skillData.EffectValue2 : 0f;
                        }
                    }
                }
            }
            // The cast truncates toward zero.
            return (int)limit;
        }
    }

    public static Building GetBuilding(BuildingId id)
    {
        Building building;
        // Returns null for an id outside the table instead of throwing.
        Buildings.TryGetValue(id, out building);
        return building;
    }

    // Fills the model from the tables and the login reply; the game is in the menu state after it.
    public static void InitFromLogin(JsonObject data)
    {
        GameDatas tables = DataManager.Datas;
        // Clearing first lets a later login rebuild the model without duplicate-key errors from
        // Add.
        Buildings.Clear();
        Heros.Clear();
        Soldiers.Clear();
        Resources.Clear();
        Workers.Clear();
        Props.Clear();
        NewPkSoldiers.Clear();
        ArmyBattlePos = 0;
        AttackCityMode = false;
        // Every table row gets a model object here, so the reply lookups below succeed only for
        // ids present in the tables.
        foreach (HeroData d in tables.Heros.dict.Values)
        {
            Heros.Add((HeroId)d.ID, new Hero(d));
        }
        foreach (BuildingData d in tables.Buildings.dict.Values)
        {
            Buildings.Add((BuildingId)d.ID, new Building(d));
        }
        foreach (SoldierData d in tables.Soldiers.dict.Values)
        {
            Soldiers.Add((SoldierId)d.ID, new Soldier(d));
        }
        foreach (ResourceData d in tables.Resources.dict.Values)
        {
            Resources.Add((ResourceId)d.ID, new Resource(d));
        }
        foreach (WorkerData d in tables.Workers.dict.Values)
        {
            Workers.Add((WorkerId)d.ID, new Worker(d));
        }
        foreach (PropData d in tables.Props.dict.Values)
        {
            Props.Add((PropId)d.ID, new Prop(d));
        }

        long now = Convert.ToInt64(data["now"]);
        JsonObject player = (JsonObject)data["player"];
        Player.InitFromLogin(player, now);
        City.InitFromLogin(Convert.ToInt32(player["cityLevel"]));
        TutorialManager.SetIndex(Convert.ToInt32(player["tutorialIndex"]));

        // Only heroes listed here become gained; the rest stay unowned at level 1.
        foreach (JsonObject h in (JsonArray)data["heros"])
        {
            Heros[(HeroId)Convert.ToInt32(h["id"])].InitFromLogin(Convert.ToInt32(h["level"]));
        }
        foreach (JsonObject b in (JsonArray)data["buildings"])
        {
            Building building = Buildings[(BuildingId)Convert.ToInt32(b["id"])];
            building.InitFromLogin(Convert.ToInt32(b["level"]));
            // Both Building and Upgrade states resume the timer with the remaining time from the
            // reply.
            if (Convert.ToInt32(b["state"]) != (int)BuildState.Normal)
            {
                building.StartBuild(Convert.ToSingle(b["remain"]));
            }
            // These heroes come from Heros as already levelled above.
            foreach (object heroId in (JsonArray)b["heros"])
            {
                building.AddHero(Heros[(HeroId)Convert.ToInt32(heroId)]);
            }
        }
        foreach (JsonObject s in (JsonArray)data["soldiers"])
        {
            Soldier soldier = Soldiers[(SoldierId)Convert.ToInt32(s["id"])];
            soldier.InitFromLogin(Convert.ToInt32(s["level"]), Convert.ToInt32(s["elevel"]));
            // Each soldier type keeps two separate storages, one for invading and one prepared for
            // attacking a city, each with its own count and heroes.
            FillStorage(soldier.InvadeSoldierStorage, s["count"], (JsonArray)s["heros"]);
            FillStorage(soldier.AttackCityPreparedSoldierStorage, s["attackCount"], (JsonArray)s["attackHeros"]);
        }
        foreach (JsonObject r in (JsonArray)data["resources"])
        {
            Resources[(ResourceId)Convert.ToInt32(r["id"])].ResourceCount = Convert.ToInt32(r["count"]);
        }
        foreach (JsonObject w in (JsonArray)data["workers"])
        {
            Workers[(WorkerId)Convert.ToInt32(w["id"])].PopulationCount = Convert.ToInt32(w["count"]);
        }
        foreach (JsonObject p in (JsonArray)data["props"])
        {
            Props[(PropId)Convert.ToInt32(p["id"])].PropCount = Convert.ToInt32(p["count"]);
        }
        Activity.InitFromLogin((JsonObject)data["activity"]);
        // Set last, so the state reads Menu only after every part has loaded; an exception earlier
        // leaves it unchanged.
        GameState = GameState.Menu;
    }

    /// <summary>
    /// Heroes are looked up in Heros, so a hero id missing from the table throws.
    /// </summary>
    static void FillStorage(BaseSoldierStorage storage, object count, JsonArray heroIds)
    {
        storage.PopulationCount = Convert.ToInt32(count);
        foreach (object heroId in heroIds)
        {
            storage.AddHero(Heros[(HeroId)Convert.ToInt32(heroId)]);
        }
    }
}
