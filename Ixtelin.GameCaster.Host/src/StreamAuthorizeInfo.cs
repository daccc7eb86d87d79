/*
 * Bundles a streaming platform with the extra data each request needs: an in-game flag for
 * authorization, an untyped info object for validation, and info plus a name for account changes.
 */
using Ixtelin.GameCaster.Common.Stream;

namespace Ixtelin.GameCaster.Host
{
    public class StreamAuthorizeParameter
    {
        public StreamingPlatform Platform { get; set; }
        public bool IsInGame { get; set; }
    }

    public class StreamAccountValidParameter
    {
        public StreamingPlatform Platform { get; set; }
        public object Info { get; set; }
    }

    public class ModifyStreamingAccountParameter
    {
        public object Info { get; set; }
        public string Name { get; set; }
        public StreamingPlatform Platform { get; set; }
    }
}
