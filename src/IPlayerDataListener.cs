/// <summary>
/// Told by PlayerData after each save.
/// </summary>
public interface IPlayerDataListener {
    void OnPlayerDataUpdated();
}
