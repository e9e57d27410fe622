/*
 * Game session record for the social layer, whose custom data travels as a JSON string.
 */
namespace MW2.Managers.SocialPlatforms {
    using UnityEngine.SocialPlatforms;

    public class GameSession : IGameSession {

        public string id { get; set; }

        public string customData { get; set; }

        public IProfile owner { get; set; }

        public IUserProfile[] players { get; set; }

        public void SetData(CustomData data) {

            this.customData = JSON.Serialize(data);

        }
        
        /// <summary>
        /// Deserializes customData on each call, so changes to the returned object are not kept
        /// until SetData is called.
        /// </summary>
        public CustomData GetData() {

            return JSON.Deserialize<CustomData>(this.customData);

        }

        public class CustomData {

            public long roomId;
            public long senderId;
            public string senderName;

        }

    }

}
