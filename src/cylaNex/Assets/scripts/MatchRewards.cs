/// <summary>
/// Holds a reward tier's items, jewel and money amounts and two GameObject references, and tests
/// whether a rank falls within its range.
/// </summary>
public class MatchRewards
{
    public int id;
    public int[] items;
    public int jewel;
    public int money;
    public int[] rankrange;
    public UnityEngine.GameObject o;
    public UnityEngine.GameObject effect;

    public bool isInRank(int rank)
    {
        // Both bounds are inclusive, with rankrange[0] as the low end, so rankrange {1,3} accepts
        // ranks 1, 2 and 3.
        if(rank<=rankrange[1] && rank>=rankrange[0])
        {
            return true;
        }
        return false;
    }
}
