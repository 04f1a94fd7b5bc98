// Stand-in for LootController, the hooks of the Loot Locker campaign SDK. It only keeps whether
// looting runs.
public static class LootController
{
    public static bool looting;

    public static void StartLooting()
    {
        looting = true;
    }

    public static void StopLooting()
    {
        looting = false;
    }
}
