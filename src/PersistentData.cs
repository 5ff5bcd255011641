/// <summary>
/// Data kept for the whole run, across scene loads.
/// </summary>
public static class PersistentData
{
    public static PlayerData localPlayerData = new PlayerData();
}

[System.Serializable]
public class PlayerData
{
    public string username = "";
}
