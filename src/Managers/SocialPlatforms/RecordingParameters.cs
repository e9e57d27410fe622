/*
 * Option bags for recording and broadcasting; broadcasting adds a start callback that receives a
 * success flag and an error string.
 */
namespace MW2.Managers.SocialPlatforms {
    using System;
    using UnityEngine;
    
    public class RecordingParameters : IRecordingParameters {

        public bool enableMicrophone;
        public bool enableCamera;
        public Rect cameraRect;

    }

    public class BroadcastingParameters : RecordingParameters {

        public Action<bool /* success */, string /* error */> onStart;

    }

}
