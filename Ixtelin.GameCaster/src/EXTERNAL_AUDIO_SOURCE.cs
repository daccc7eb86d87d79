/*
 * Names the external audio inputs: none, an aux line, or the microphone.
 */
namespace Ixtelin.GameCaster
{
    public enum EXTERNAL_AUDIO_SOURCE
    {
        AUDIO_NONE,
        AUDIO_AUX,
        AUDIO_MIC
    }
}
