/*
 * Immutable pair of a flag telling whether the logout may be cancelled and the
 * PreUserLogoutCallback to use, both fixed at construction.
 */
namespace MelraZo.Common.Modularity
{
    public class PreUserLogoutArgs
    {
        public PreUserLogoutArgs(bool canCancel, PreUserLogoutCallback callback)
        {
            _canCancel = canCancel;
            _callback = callback;
        }

        private bool _canCancel;
        public bool CanCancel
        {
            get { return _canCancel; }
        }

        private PreUserLogoutCallback _callback;
        public PreUserLogoutCallback Callback
        {
            get { return _callback; }
        }
    }
}
