/*
 * Immutable pair of a flag telling whether the release may be cancelled and the PreReleaseCallback
 * to use, both fixed at construction.
 */
namespace MelraZo.Common.Modularity
{
    public class PreReleaseArgs
    {
        public PreReleaseArgs(bool canCancel, PreReleaseCallback callback)
        {
            _canCancel = canCancel;
            _callback = callback;
        }

        private bool _canCancel;
        public bool CanCancel
        {
            get { return _canCancel; }
        }

        private PreReleaseCallback _callback;
        public PreReleaseCallback Callback
        {
            get { return _callback; }
        }
    }
}
