/*
 * Async contract for reading activation data, taking and releasing the Pro function, and prompting
 * an upgrade, with events for Pro status changes and occupation.
 */
using System;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface IActivationInfoService
    {
        /// <summary>
        /// 释放Pro版本
        /// </summary>
        Task ReleaseProFunction();
        Task<ActivationData> GetActivationInfo();
        Task OcuppyProFuncion();

        event EventHandler OnProStatusChanged;

        event EventHandler OnProFunctionOcuppy;

        Task ShowUpgradToPro();
    }
}
