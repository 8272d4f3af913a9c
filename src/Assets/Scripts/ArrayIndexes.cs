/// <summary>
/// Wraps an integer array in a class Unity can serialize.
/// </summary>
[System.Serializable]
public class ArrayIndexes
{
    public int[] indexes;
}
