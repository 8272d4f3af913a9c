/*
 * Reply type adding no fields, so it carries only what HttpRtnBase holds.
 */
namespace ProtoLib
{
    public class S2CInviteGameRtn : HttpRtnBase
    {
    }
}
