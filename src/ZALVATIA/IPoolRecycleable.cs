namespace ZALVATIA {
  /// <summary>
  /// A component that an object pool warms up, starts and destroys.
  /// </summary>
  public interface IPoolRecycleable {
    void PoolObject_Warmup();
    void PoolObject_Start();
    void PoolObject_OnDestroy();
  }
}
