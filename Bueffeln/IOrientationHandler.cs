/// <summary>
/// Declares forcing landscape or portrait orientation or freeing it; it sits in the global
/// namespace.
/// </summary>
public interface IOrientationHandler
{
    void ForceLandscape();
    void ForcePortrait();
    void Free();
}
