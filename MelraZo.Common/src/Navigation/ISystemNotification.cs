/*
 * System notification contract: it joins Prism interaction awareness and Release, and adds an
 * Initialize step.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;

namespace MelraZo.Common.Navigation
{
    public interface ISystemNotification : IInteractionRequestAware, IRelease
    {
        void Initialize();
    }
}
