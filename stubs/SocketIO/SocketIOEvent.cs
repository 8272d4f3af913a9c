// Stand-in for the SocketIO asset's SocketIOEvent: one event raised by SocketIOComponent ("open", "binary", "error", "close").
namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name { get; set; }

        // text of an "error" event; null otherwise
        public string data { get; set; }

        // the message of a "binary" event
        public byte[] rawdata { get; set; }

        public SocketIOEvent(string name, string data, byte[] rawdata)
        {
            this.name = name;
            this.data = data;
            this.rawdata = rawdata;
        }

        public override string ToString()
        {
            return "SocketIOEvent " + name + (data != null ? " " + data : string.Empty)
                + (rawdata != null ? " (" + rawdata.Length + " bytes)" : string.Empty);
        }
    }
}
