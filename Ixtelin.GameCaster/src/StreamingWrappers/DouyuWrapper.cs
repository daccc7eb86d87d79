/*
 * Douyu reuses the custom RTMP flow unchanged, and re-listing IStreamingWrapper makes interface
 * calls to Plaform return Douyu.
 */
namespace Ixtelin.GameCaster.StreamingWrappers
{
    using Ixtelin.GameCaster.Common.Stream;
    using Ixtelin.GameCaster.Models.InGame;
    using System.ComponentModel.Composition;

    [Export(typeof(IStreamingWrapper))]
    public class DouyuWrapper : CustomRTMPWrapper, IStreamingWrapper
    {
        public new StreamingPlatform Plaform { get { return StreamingPlatform.Douyu; } }
    }
}
