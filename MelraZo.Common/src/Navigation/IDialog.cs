/*
 * Dialog contract that joins Prism interaction awareness and Release with a size-setting callback
 * and two setup steps, PreInitialize and Initialize.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;
using System;
using System.Windows;

namespace MelraZo.Common.Navigation
{
    public interface IDialog : IInteractionRequestAware, IRelease
    {
        Action<Size> SetSizeAction { get; set; }

        void PreInitialize();

        void Initialize();
    }
}
