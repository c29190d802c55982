/// <summary>
/// Wraps one shared System.Random with an inclusive range helper, and holds a battle-side flag and
/// a worker ID.
/// </summary>
public static class RandomTool
{
    private static System.Random random = new System.Random();

    // Both ends included.
    public static int IntRange(int min, int max)
    {
        // Next excludes its upper bound, so max + 1 makes max reachable.
        return random.Next(min, max + 1);
    }
}

public static class BattleManager
{
    public static bool iAmAttacker;
}

public static class ResourceManager
{
    public const int WORKER_ID = 2;
}
