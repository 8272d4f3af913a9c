namespace ProtoLib
{
    // A trap or scene item (Class 3001-3010); the fields are those of GameUnit.
    public class Virus : GameUnit
    {
    }
}
