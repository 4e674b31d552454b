
/// <summary>
/// Serializable data for one saved slot: a prefab ID, an amount, damage values and property
/// strings.
/// </summary>
[System.Serializable]
public class SaveItemSlot
{
    public long prefabID;
    public int amount;
    public float[] damages;
    public string[] properties;
}
