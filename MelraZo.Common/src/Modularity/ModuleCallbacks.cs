/*
 * Callback shapes for the pre-release and pre-logout steps, each given a confirm flag and a
 * message.
 */
using Microsoft.Practices.Prism.Modularity;

namespace MelraZo.Common.Modularity
{
    public delegate void PreReleaseCallback(bool isNeedConfirm, string message);

    public delegate void PreUserLogoutCallback(bool isNeedConfirm, string message);
}
