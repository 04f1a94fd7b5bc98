namespace ExtensionMethods
{
    // FabricBodge and EnemyPrefabs import this namespace but call none of its extensions. This
    // type only makes the namespace exist.
    static class Placeholder
    {
    }
}
