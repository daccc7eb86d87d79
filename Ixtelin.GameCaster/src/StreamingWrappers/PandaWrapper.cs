namespace Ixtelin.GameCaster.StreamingWrappers
{
    using Ixtelin.GameCaster.Common.Stream;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Panda streams to the RTMP address its sign-in gives (CustomAuthorizationInfo), as Douyu does.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    public class PandaWrapper : CustomRTMPWrapper, IStreamingWrapper
    {
        public new StreamingPlatform Plaform { get { return StreamingPlatform.PandaTV; } }
    }
}
