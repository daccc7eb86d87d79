/*
 * Part of the data tracking module: flags for daily login claim states, and a method that passes a
 * changed user profile to the S3Avro profile detect module and writes its data to file.
 */
using System;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;

namespace MelraZo.Modules.DataTracking
{
    public partial class DataTrackingModule : IMelraZoModule
    {
        [Flags]
        private enum DailyLoginClaimStates
        {
            None = 0,
            Start = 1,
            Success = 2,
            /// <summary>
            /// Bit 0 marks start and bit 1 success; bits 2 to 5 name the source, so
            /// ClaimButtonStart is 1|4 = 5 and NavigateSuccess is 2|32 = 34.
            /// </summary>
            ClaimButtonStart = Start | (1 << 2),
            ClaimButtonSuccess = Success | (1 << 2),
            SysNotificationStart = Start | (1 << 3),
            SysNotificationSuccess = Success | (1 << 3),
            AppNotificationStart = Start | (1 << 4),
            AppNotificationSuccess = Success | (1 << 4),
            NavigateStart = Start | (1 << 5),
            NavigateSuccess = Success | (1 << 5),
        }

        /// <summary>
        /// The catch keeps failures inside this async void method, whose callers cannot await or
        /// observe them; a missing detect module returns silently.
        /// </summary>
        private async void SendUserProfileChangeToS3Avro(UserProfile userProfile)
        {
            try
            {
                IProfileDetectModule profileDetectModule = _s3AvroService.GetDetectModule<IProfileDetectModule>();
                if (profileDetectModule == null)
                {
                    return;
                }
                profileDetectModule.Change(userProfile);
                await profileDetectModule.TrySerializeAvroDataToFileAync();
            }
            catch (Exception e2)
            {
                LogService.Error(e2.ToString());
            }
        }
    }
}
