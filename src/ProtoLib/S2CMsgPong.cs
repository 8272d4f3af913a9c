/*
 * Message type with no fields and no Deserialize override of its own.
 */
namespace ProtoLib
{
	public class S2CMsgPong : ProtoBase
	{
		public S2CMsgPong()
			: base((int)MessageID.S2C_PONG)
		{
		}
	}
}
