// Stand-in for Photon Voice's Unity components: the microphone Recorder and the Fusion voice client (no sound is captured or sent).
using UnityEngine;

namespace Photon.Voice.Unity
{
    public class Recorder : MonoBehaviour
    {
        public bool RecordingEnabled { get; set; }
    }
}

namespace Photon.Voice.Fusion
{
    public class FusionVoiceClient : MonoBehaviour { }
}
