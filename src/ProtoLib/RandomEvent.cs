namespace ProtoLib
{
    // Random battle events (S2CMsgRandomEvent.EventID, S2CMsgGameReadyRtn.RandomEventID).
    public enum ENUM_RANDOM_EVENT
    {
        /// <summary>
        /// These numbers travel on the wire as EventID and RandomEventID, so renumbering breaks
        /// decoding on the other side.
        /// </summary>
        EVENT_NONE = 0,
        EVENT_BULLETRUSH = 1,   // fire without cool-down
        EVENT_OLDANIMAL = 2,    // mystery beasts appear
        EVENT_EATER = 3,        // foods become eaters
        EVENT_OLDWOMEN = 4,     // every player takes the witch's model
    }

    // S2CMsgRandomEvent.Type
    public enum ENUM_RANDOM_EVENT_TYPE
    {
        TYPE_START = 0,
        TYPE_END = 1,
    }
}
