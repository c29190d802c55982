/*
 * Gets a reward's sprite name and localized display name from the data tables by ItemType and id.
 * Both public methods go through Row, which turns the matching table row into a name key and a
 * sprite.
 */
using SLGSanGuo.DataClass;

// Sprite and name of a reward (ItemType + id) from the tables.
public static class ItemIcon
{
    public static string SpriteName(ItemType type, int id)
    {
        string[] row = Row(type, id);
        // An unknown id gives an empty sprite name, not null.
        return row == null ? string.Empty : row[1];
    }

    public static string NameText(ItemType type, int id)
    {
        string[] row = Row(type, id);
        string name = row == null ? string.Empty : LocalizationTool.GetText(row[0]);
        // A hero soul reuses the hero's row; the localized hero name is put into the localized
        // hero_soul_ format.
        return type == ItemType.HeroSoul ? string.Format(LocalizationTool.GetText("hero_soul_"), name) : name;
    }

    // { name key, sprite }, null for an unknown id.
    static string[] Row(ItemType type, int id)
    {
        switch (type)
        {
            case ItemType.Resource:
                ResourceData r = DataManager.GetResourceData(id);
                return r == null ? null : new string[] { r.Name, r.Image };
            case ItemType.Prop:
                PropData p = DataManager.GetPropData(id);
                return p == null ? null : new string[] { p.Name, p.Image };
            case ItemType.Hero:
            case ItemType.HeroSoul:
                HeroData h = DataManager.GetHeroData(id);
                return h == null ? null : new string[] { h.Name, h.Image };
            case ItemType.Soldier:
                SoldierData s = DataManager.GetSoldierData(id);
                return s == null ? null : new string[] { s.Name, s.Image };
            default:
                // Any other type, YuanBao among them, gets fixed keys, so this branch never
                // returns null.
                return new string[] { "yuanbao", "yuanbao" };
        }
    }
}
