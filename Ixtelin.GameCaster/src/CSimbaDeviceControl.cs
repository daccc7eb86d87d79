using Ixtelin.GameCaster.Common;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster
{
    /// <summary>
    /// Wrapper for SimbaDeviceControl.dll
    /// </summary>
    public class CSimbaDeviceControl : IDisposable
    {
        private IntPtr m_pSimbaDeviceControl;
        #region DllImport
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateInstance();
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DisposeInstance(IntPtr pInstance);
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetDeviceCount(IntPtr pInstance);
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern string GetDeviceDisplayName(IntPtr pInstance, int nIndex);
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetDeviceLEDStatus(IntPtr pInstance, string strDisplayName, Int32 nLEDStatus);
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetAllDeviceLEDStatus(IntPtr pInstance, Int32 eLEDStatus);
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetDeviceAudioMixer(IntPtr pInstance, string strDisplayName, int eAudioSource, int nBalance);
        [DllImport("SimbaDeviceControl.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetAllDeviceAudioMixer(IntPtr pInstance, int nAudioSource, int nBalance);
        #endregion
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Each entry is a status with the milliseconds to hold it, drained in order by LoopSetLED.
        /// </summary>
        System.Collections.Generic.Queue<Tuple<LED_STATUS, int>> ledQueue = new System.Collections.Generic.Queue<Tuple<LED_STATUS, int>>();
        /// <summary>
        /// Ctor
        /// </summary>
        public CSimbaDeviceControl()
        {
            // This object owns the native handle. After Dispose the wrappers below pass
            // IntPtr.Zero to the native side.
            m_pSimbaDeviceControl = CreateInstance();
        }
        /// <summary>
        /// Dtor
        /// </summary>
        ~CSimbaDeviceControl()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
        /// <summary>
        /// IDisposable implementation
        /// </summary>
        /// <param name="bDisposing">If true will call GC.SuppressFinalize</param>
        protected virtual void Dispose(bool bDisposing)
        {
            // Zeroing the handle after DisposeInstance makes a repeated Dispose call do nothing.
            if (this.m_pSimbaDeviceControl != IntPtr.Zero)
            {
                DisposeInstance(this.m_pSimbaDeviceControl);
                this.m_pSimbaDeviceControl = IntPtr.Zero;
            }

            // Only the explicit Dispose path suppresses finalization. From the finalizer the
            // native instance is still released.
            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }
        /// <summary>
        /// Get total amount of Ixtelin Audio device connected
        /// </summary>
        /// <returns>Amount of Ixtelin Audio</returns>
        public int GetDeviceCount()
        {
            return GetDeviceCount(this.m_pSimbaDeviceControl);
        }
        /// <summary>
        /// Get device display name
        /// </summary>
        /// <param name="nIndex">Index of Ixtelin Audio device</param>
        /// <returns>
        /// Device name of the Ixtelin Audio\n
        /// If no device connected will return empty string "" instead of null
        /// </returns>
        public string GetDeviceDisplayName(int nIndex)
        {
            return GetDeviceDisplayName(this.m_pSimbaDeviceControl, nIndex);
        }
        /// <summary>
        /// Set LED status of specified Ixtelin Audio device
        /// </summary>
        /// <param name="strDisplayName">Device name</param>
        /// <param name="eLEDStatus">LED status</param>
        /// <returns>True if success, false if fails</returns>
        public bool SetDeviceLEDStatus(string strDisplayName, LED_STATUS eLEDStatus)
        {
            return SetDeviceLEDStatus(this.m_pSimbaDeviceControl, strDisplayName, (int)eLEDStatus);
        }
        LED_STATUS lastLEDStatus;
        int lastWaitTim = 0;
        /// <summary>
        /// Set LED status of all Ixtelin Audios device
        /// </summary>
        /// <param name="eLEDStatus">LED status</param>
        public void SetAllDeviceLEDStatus(LED_STATUS eLEDStatus, int waitTime = 0)
        {
            // A request equal to the last one, in both status and wait, is dropped. The fields
            // start at the enum's default value and 0, so a first call with that value and no wait
            // is dropped too.
            if (eLEDStatus == lastLEDStatus &&
                waitTime == lastWaitTim)
            {
                return;
            }
            lastLEDStatus = eLEDStatus;
            lastWaitTim = waitTime;
            this.ledQueue.Enqueue(new Tuple<LED_STATUS, int>(eLEDStatus, waitTime));
            LoopSetLED();
        }

        /// <summary>
        /// This is async void, so it is started and not awaited. The semaphore lets one loop at a
        /// time drain the queue. A later call that finds it held waits up to 5000 ms and then
        /// returns, and its item stays queued.
        /// </summary>
        private async void LoopSetLED()
        {
            bool isOk = false;
            // Exceptions are logged here because one leaving an async void method is rethrown on
            // the caller's synchronization context.
            try
            {
                isOk = await semaphoreSlim.WaitAsync(5000);
                if (!isOk)
                {
                    return;
                }

                while (this.ledQueue.Count > 0)
                {
                    var currentItem = this.ledQueue.Dequeue();

                    SetAllDeviceLEDStatus(this.m_pSimbaDeviceControl, ((int)currentItem.Item1));
                    FPSService.Instance.PrintLog($"SetAllDeviceLEDStatus :{currentItem.Item1.ToString()}");
                    // The wait holds the status just set for that many milliseconds before the
                    // next queued one is applied.
                    if (currentItem.Item2 != 0)
                    {
                        await Task.Delay(currentItem.Item2);
                    }
                }
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog($"LoopSetLED Ex:{ex}",true);
            }
            finally
            {
                // Releases only a slot this call acquired.
                if (isOk && semaphoreSlim.CurrentCount == 0)
                {
                    semaphoreSlim.Release();
                }
            }
        }

        /// <summary>
        /// Set audio mixing source of specified Ixtelin Audio device
        /// </summary>
        /// <param name="strDisplayName">Device name</param>
        /// <param name="eAudioSource">Audio mixing source type</param>
        /// <param name="nBalance">Balance of mixing ratio, valid value -50 to 50</param>
        /// <returns>True if success, false if failed</returns>
        public bool SetDeviceAudioMixer(string strDisplayName, EXTERNAL_AUDIO_SOURCE eAudioSource, int nBalance)
        {
            return SetDeviceAudioMixer(this.m_pSimbaDeviceControl, strDisplayName, (int)eAudioSource, nBalance);
        }
        /// <summary>
        /// Set audio mixing source of all Ixtelin Audio device
        /// </summary>
        /// <param name="eAudioSource">Audio mixing source type</param>
        /// <param name="nBalance">Balance of mixing ratio, valid value -50 to 50</param>
        /// <returns>True if success, false if failed</returns>
        public bool SetAllDeviceAudioMixer(EXTERNAL_AUDIO_SOURCE eAudioSource, int nBalance)
        {
            return SetAllDeviceAudioMixer(this.m_pSimbaDeviceControl, (int)eAudioSource, nBalance);
        }
    }
}
