/*
 * Exercises ActivationService's licence check through its private nested helper, reached by
 * reflection. The tests read and overwrite the helper's record paths and licence client, write
 * both record copies with VerificationInfoManager for a given user name, and then run Verify. The
 * online case passes a token and expects a refusal with WrongKey. The offline cases clear the
 * account and the client, so only the two local copies decide.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Services.Account;
using VerificationInfoManager;
using Xunit;

namespace MelraZo.Tests.Account
{
    /// <summary>
    /// The licence rules of ActivationService: the licence-server stand-in refuses everything, and
    /// with no server the local record counts only when both copies match, less the days used.
    /// </summary>
    [Collection("StorageService")]
    public class ActivationServiceTests : AccountTestBase
    {
        /// <summary>
        /// GetNestedType with NonPublic finds the private ActivationHelper type; the helper is
        /// reached only through this type.
        /// </summary>
        private static readonly Type HelperType = typeof(ActivationService).GetNestedType("ActivationHelper", BindingFlags.NonPublic);
        private readonly ActivationService _service;

        public ActivationServiceTests()
        {
            _service = new ActivationService();
        }

        [Fact]
        public async Task Online_refusal_by_the_licence_stand_in_leaves_the_user_not_pro()
        {
            var user = NewUser();
            // Both shared values name the same new user that SetUser gets below.
            CommonPaths.CurrentUserAccount = user;
            CommonPaths.CurrentUserID = user;
            try
            {
                _service.SetUser(user, () => "token");
                await _service.Verify();
                Assert.False(_service.GetActivationInfo().IsPro);

                var activated = await _service.Active(string.Empty);
                Assert.False(activated);
                Assert.False(_service.GetActivationInfo().IsPro);
                Assert.Equal(ActivationErrors.WrongKey, _service.GetActivationInfo().Error);
            }
            finally
            {
                CommonPaths.CurrentUserAccount = null;
            }
        }

        /// <summary>
        /// Case (30, 0, 29): no trusted time is written, and the main copy says 30 days while the
        /// backup says 29, so the copies differ. Case (5, 10, 5): both copies say 5 days, but the
        /// check was 10 days ago, so the days used exceed those allowed. Either way the user is not
        /// pro.
        /// </summary>
        [Theory]
        [InlineData(30, 0, 29)]   // copies differ: not pro
        [InlineData(5, 10, 5)]    // used up: expired
        public async Task Offline_record_counts_when_both_copies_match_less_the_days_used(int days, int daysSinceCheck, int backupDays)
        {
            var user = NewUser();
            // Only a case that counts days since the check writes a trusted-time entry; with 0
            // days the test writes none.
            if (daysSinceCheck > 0)
            {
                WriteTrustedTime();
            }
            // The extra minute puts the check time before the Verify call even when daysSinceCheck
            // is 0.
            var checkTime = DateTime.Now.AddDays(-daysSinceCheck).AddMinutes(-1);
            WriteRecord(user, new ActivationInfo { SumValidityDays = days, CheckTime = checkTime, LastVerifyTime = checkTime }, backupDays);

            await VerifyOffline(user);

            Assert.False(_service.GetActivationInfo().IsPro);
        }

        /// <summary>
        /// MEF builds the helper before anybody logs in; the record paths it keeps are those a
        /// login gives.
        /// </summary>
        [Fact]
        public void Record_paths_kept_from_before_login_are_those_after_login()
        {
            CommonPaths.CurrentUserAccount = null;
            // Passing true lets Activator call the helper's non-public constructor while the
            // account is null, as it is before a login.
            var helper = Activator.CreateInstance(HelperType, true);
            CommonPaths.CurrentUserAccount = NewUser();
            try
            {
                // The fields are read after the account is set, so they match only if what the
                // helper kept agrees with the paths CommonPaths gives now.
                Assert.Equal(CommonPaths.VerificationFilePath, HelperField("verificationFilePath").GetValue(helper));
                Assert.Equal(CommonPaths._VerificationFilePath, HelperField("_verificationFilePath").GetValue(helper));
            }
            finally
            {
                CommonPaths.CurrentUserAccount = null;
            }
        }

        /// <summary>
        /// No user signed in: no licence client, so Verify goes straight to the local record.
        /// </summary>
        private async Task VerifyOffline(string user)
        {
            // With no account, the helper's licenseService nulled on the shared instance and a
            // null token, the service has no client to ask.
            CommonPaths.CurrentUserAccount = null;
            HelperField("licenseService").SetValue(Helper, null);
            _service.SetUser(user, () => null);
            await _service.Verify();
        }

        private static void WriteRecord(string user, ActivationInfo info, int backupDays)
        {
            // This manager digests each record together with this user name, so the record reads
            // back as null under any other name.
            var manager = new VerificationInfoManager<ActivationInfo>(user);
            Assert.True(manager.SaveVerifyData(info, (string)HelperField("verificationFilePath").GetValue(Helper)));
            // The same object is saved again with only SumValidityDays changed, so the copies
            // differ in that field alone, or not at all when backupDays equals days.
            info.SumValidityDays = backupDays;
            Assert.True(manager.SaveVerifyData(info, (string)HelperField("_verificationFilePath").GetValue(Helper)));
        }

        /// <summary>
        /// The licence check takes its trusted time from the System event log.
        /// </summary>
        private static void WriteTrustedTime()
        {
            const string source = "MelraZoAccountTests";
            // The source is created only when missing, and then one entry is written to the System
            // log; on Mono the base class has pointed that log at a local folder.
            if (!EventLog.SourceExists(source))
            {
                EventLog.CreateEventSource(source, "System");
            }
            EventLog.WriteEntry(source, "trusted time");
        }

        private static string NewUser()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call yields a new name
            // and no test reads another test's record.
            return "user-" + Guid.NewGuid().ToString("N");
        }

        private static object Helper
        {
            // Instance is a public static property, hence GetValue(null); all tests act on that
            // one shared helper.
            get { return HelperType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null); }
        }

        private static FieldInfo HelperField(string name)
        {
            // Looks up a private instance field by its exact name; a name that does not match
            // gives null.
            return HelperType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }
    }
}
