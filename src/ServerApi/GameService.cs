/*
 * Game-server payloads for reconnecting, skill use, pings and spectator invites, plus generic
 * wrappers that carry a typed payload with a request number i.
 */
namespace MW2.ServerApi
{
    public class SpectatorInviteTO
    {
        public long userId;
    }

    public class ReconnectTO : ModelTO
    {
        public long roomId;
        public long lastTick;
    }

    public class SkillUseTO : ModelTO
    {
        public long tick;
        public int slotIndex;
    }

    public class PingTO : ModelTO
    {
        public long ms;
        public int tick;
    }

    public class RequestData<T> : ModelTO where T : IModelTO
    {
        /// <summary>
        /// Requests start with i set to -1. ResponseData's i has no initializer, so it stays 0
        /// unless it is set.
        /// </summary>
        public int i = -1;
        public T data;

        public RequestData()
        {
        }

        public RequestData(T data)
        {
            this.data = data;
        }

        public T GetData()
        {
            return data;
        }
    }


    public class ResponseData<T> : ModelTO, IResponse where T : IModelTO
    {
        public int i;
        public Error error { get; set; }
        public T data;

        public ResponseData()
        {
        }

        public ResponseData(T data)
        {
            this.data = data;
        }

        public T GetData()
        {
            return data;
        }

        /// <summary>
        /// True whenever an error object is present; data may then be unset.
        /// </summary>
        public bool WithError()
        {
            return error != null;
        }
    }
}
