using SimpleJson;

public class PreBattleUI : BaseUI
{
    public BattleType BattleType { get; set; }

    // The last fight reply, which BattleUI shows.
    public JsonObject FightData { get; private set; }

    public void FightCallback(JsonObject data)
    {
        FightData = data;
    }
}
