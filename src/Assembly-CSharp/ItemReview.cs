/// <summary>
/// Serializable pair of a star rating and its review text.
/// </summary>
[System.Serializable]
public class ItemReview
{
    public int stars;
    public string review;
}
