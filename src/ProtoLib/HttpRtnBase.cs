namespace ProtoLib
{
    // Base of the JSON answers of the town server; rt is the result code (0 = ok).
    public class HttpRtnBase
    {
        public int rt;
    }
}
