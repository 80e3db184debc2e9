using TalbeNia.Shared.NASA;

namespace TalbeNia.Communicator.NASA
{
    /// <summary>
    /// How a sent packet ended.
    /// </summary>
    public enum CrpState
    {
        Success,
        Fail,
        Timeout
    }

    /// <summary>
    /// The outcome of a send, with the reply packet when one came.
    /// </summary>
    public class CrpResult
    {
        public CrpState State { get; set; }
        public NPacket ResponsePacket { get; set; }

        public CrpResult()
        {
        }

        public CrpResult(CrpState state, NPacket responsePacket)
        {
            State = state;
            ResponsePacket = responsePacket;
        }
    }
}
