/*
 * Gives the app licence activation state through a MEF-shared service that forwards every call to
 * one private static helper. Verify asks the licence server for the current licence. If the server
 * gives no usable answer, it falls back to two local files that must agree; it then raises a
 * status event and writes both files again. Active registers a key through the same steps and sets
 * an error code when it fails. The helper's ActivationData returns a fixed temporary Pro record
 * while temp Pro is set and the real data is not Pro. Helper status changes and pro-function
 * occupancy are published again as Prism events with no payload.
 */
using VerificationInfoManager;
using Microsoft.Practices.Prism.PubSubEvents;
using Ixtelin.License;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MelraZo.Services.Account
{
    [Export(typeof(IActivationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ActivationService : IActivationService
    {
        /// <summary>
        /// Runs the parameterless constructor for the event hookup first, then sets the user with
        /// no token function.
        /// </summary>
        public ActivationService(string username)
            : this()
        {
            ActivationHelper.Instance.SetUserName(username, null);
        }

        public ActivationService()
        {
            // The helper is static and outlives this object, so this handler stays attached to it
            // until Dispose removes it.
            ActivationHelper.Instance.OnProStatusChanged -= Instance_OnProStatusChanged;
            ActivationHelper.Instance.OnProStatusChanged += Instance_OnProStatusChanged;
        }

        public void Dispose()
        {
            ActivationHelper.Instance.OnProStatusChanged -= Instance_OnProStatusChanged;
        }

        public void SetUser(string accountName, Func<string> GetTokenfunc)
        {
            ActivationHelper.Instance.SetUserName(accountName, GetTokenfunc);
        }

        public ActivationData GetActivationInfo()
        {
            return ActivationHelper.Instance.ActivationData;
        }

        /// <summary>
        /// Checks every 100 ms until Verify's finally block marks the helper verified. If Verify is
        /// never called, this task never completes.
        /// </summary>
        public async Task<ActivationData> GetActivationInfoAsync()
        {
            while (!ActivationHelper.Instance.IsVerified)
            {
                await Task.Delay(100);
            }

            return ActivationHelper.Instance.ActivationData;
        }

        public async Task Verify()
        {
            await ActivationHelper.Instance.Verify();
        }

        public async Task<bool> Active(string key)
        {
            return await ActivationHelper.Instance.Active(key);
        }

        /// <summary>
        /// Removing before adding means repeated calls leave one handler attached.
        /// ReleaseProFunction detaches it before stopping.
        /// </summary>
        public async Task OcuppyProFuncion()
        {
            ProMessageService.Instance.OnProFunctionOcuppy -= Instance_OnProFunctionOcuppy;
            ProMessageService.Instance.OnProFunctionOcuppy += Instance_OnProFunctionOcuppy;
            await ProMessageService.Instance.UseProFunction();
        }

        public async Task ReleaseProFunction()
        {
            ProMessageService.Instance.OnProFunctionOcuppy -= Instance_OnProFunctionOcuppy;
            await ProMessageService.Instance.StopUseProFunction();
        }

        #region TempPro

        public void SetTempProStatus(bool isPro)
        {
            ActivationHelper.Instance.SetTempPro(isPro);
        }

        #endregion

        private void Instance_OnProStatusChanged(object sender, EventArgs e)
        {
            // The event carries no data, so a subscriber reads the new state through
            // GetActivationInfo.
            EventService.GetEvent<ProStatusChangedEvent>()?.Publish(null);
        }

        private void Instance_OnProFunctionOcuppy(object sender, EventArgs e)
        {
            EventService.GetEvent<ProFunctionOcuppyEvent>()?.Publish(null);
        }

        /// <summary>
        /// One process-wide instance holds the licence client, the current user and token function,
        /// the returned ActivationData and the ActivationInfo record that is saved to two files.
        /// </summary>
        private class ActivationHelper
        {
            /// <summary>
            /// 静态实例
            /// </summary>
            public static ActivationHelper Instance { get { return instance; } }

            public event EventHandler OnProStatusChanged;

            /// <summary>
            /// Verify's finally block sets this to true, both after success and after an exception.
            /// </summary>
            public bool IsVerified
            {
                get { return isVerified; }
                set { isVerified = value; }
            }

            /// <summary>
            /// The temp record overrides only non-Pro real data. For example, with isTempPro true
            /// and IsPro false it returns the record with IsPro true and IsTemporaryState true.
            /// Real Pro data is returned unchanged.
            /// </summary>
            public ActivationData ActivationData
            {
                get
                {
                    if (isTempPro && !activationData.IsPro)
                    {
                        return tempActivationData;
                    }
                    else
                    {
                        return activationData;
                    }
                }
            }

            /// <summary>
            /// Builds the client lazily. InitService leaves it null when no account is logged in,
            /// so callers still check for null.
            /// </summary>
            public IxtelinLicenseClient LicenseService
            {
                get
                {
                    if (licenseService == null)
                    {
                        InitService();
                    }

                    return licenseService;
                }
            }

            private ActivationHelper()
            {
                // There are two file locations, a main one and a backup. GetLocalInfo accepts
                // local data only when both files hold matching records.
                verificationFilePath = Common.Common.CommonPaths.VerificationFilePath;
                _verificationFilePath = Common.Common.CommonPaths._VerificationFilePath;
                // The helper starts as non-Pro. The temporary record is fixed as Pro and is never
                // changed afterwards.
                activationData = new ActivationData() { IsPro = false, Error = ActivationErrors.None, IsProSuspended = false, IsTemporaryState = false };
                tempActivationData = new ActivationData() { IsPro = true, Error = ActivationErrors.None, IsProSuspended = false, IsTemporaryState = true };
            }

            public void SetUserName(string userName, Func<string> GetTokenfunc)
            {
                this.GetToken = GetTokenfunc;
                // The token function is always replaced. The verification manager and activation
                // data are reset only when the name changes, so calling twice with the same name
                // keeps the current Pro state.
                if (string.IsNullOrEmpty(this.userName) || !this.userName.Equals(userName))
                {
                    this.userName = userName;

                    try
                    {
                        // If construction throws, verifyManager keeps its earlier value, which is
                        // null the first time. VerifyLocal and UpdateLocalInfo skip file work
                        // while it is null.
                        verifyManager = new VerificationInfoManager<ActivationInfo>(userName);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("get verifyManager falied:" + ex.Message + ex.StackTrace);
                    }

                    // A new user starts as non-Pro until Verify or Active fills the data.
                    activationData = new ActivationData { IsPro = false, Error = ActivationErrors.None, IsProSuspended = false, };
                    PrintLog("Set User:" + userName);
                }
            }

            /// <summary>
            /// 在线及本地验证数据,并更新 激活状态
            /// </summary>
            /// <returns></returns>
            public async Task Verify()
            {
                // Rebuilds the client on each call, so it uses the current user ID and a fresh
                // token from GetToken.
                InitService();
                try
                {
                    bool dataFromSrver = await VerifyOnLine();

                    // The local files are read only when VerifyOnLine returns false. It also
                    // returns true for server result codes it has handled.
                    if (!dataFromSrver)
                    {
                        VerifyLocal();
                    }

                    // The event is raised whether or not the state really changed. Then
                    // activationInfo, if set, is written to both files.
                    if (OnProStatusChanged != null)
                        OnProStatusChanged(this, null);
                    UpdateLocalInfo();
                }
                catch (Exception ex)
                {
                    LogService.Error("verify failed:" + ex.Message + ex.StackTrace);
                }
                finally
                {
                    // Set even after an exception, so GetActivationInfoAsync stops waiting.
                    isVerified = true;
                }
            }

            #region Active

            /// <summary>
            /// 从离线序列号激活
            /// </summary>
            /// <param name="key"></param>
            /// <returns></returns>
            public async Task<bool> Active(string key)
            {
                InitService();
                var activeReuslt = false;
                // Cleared first, so an error from an earlier attempt does not remain after this
                // one.
                activationData.Error = ActivationErrors.None;

                // The client is null when no account is logged in, and that case is reported as
                // WrongKey.
                if (LicenseService == null)
                {
                    activationData.Error = ActivationErrors.WrongKey;
                    return false;
                }

                try
                {
                    var res = await LicenseService.RegisterAsync(key);

                    if (res != null)
                    {
                        activationInfo = new ActivationInfo()
                        {
                            ServerActivationTime = res.Data.RegisterTime,
                            ServerExpireTime = res.Data.ExpireTime,
                        };

                        // Lifetime needs both conditions: the expiry comes before the registration
                        // time and falls in 1970. Any other pair gives a count of remaining days.
                        if (activationInfo.ServerExpireTime < activationInfo.ServerActivationTime && activationInfo.ServerExpireTime.Year == 1970)
                        {
                            //永久激活
                            activationInfo.IsLifeTime = true;
                        }
                        else
                        {
                            //（过期时间-服务器时间=总剩余天数）
                            activationInfo.SumValidityDays = (int)Math.Ceiling((activationInfo.ServerExpireTime - res.Time).TotalDays);

                            // The days come from the server's clock, rounded up. For example,
                            // expiry 10.2 days after the server time gives 11. The two timestamps
                            // use the local clock, which CheckVerifyInfo later compares against.
                            activationInfo.CheckTime = System.DateTime.Now;

                            //添加时间校验
                            activationInfo.LastVerifyTime = System.DateTime.Now;
                        }

                        activeReuslt = true;
                    }
                    else
                    {
                        activationData.Error = ActivationErrors.WrongKey;
                        PrintLog("Active error : null result");
                    }
                }
                catch (IxtelinLicenseRequestException ex)
                {
                    // A request exception counts as success only when AnalyseActiveException finds
                    // a result code it does not list.
                    activeReuslt = AnalyseActiveException(ex);
                }
                catch (Exception ex)
                {
                    PrintLog("Active http error : " + ex.Message + ex.StackTrace);
                    activationData.Error = ActivationErrors.HttpError;
                    // Returns early, so no event is raised and nothing is saved.
                    return false;
                }

                if (activeReuslt)
                {
                    UpdateActivationData();

                    if (OnProStatusChanged != null)
                    {
                        OnProStatusChanged(this, null);
                    }
                }
                else
                {
                    // A failed activation that left a suspended record still raises the event, so
                    // listeners see the suspension.
                    if (activationInfo != null && activationInfo.IsLicenseSuspended && (OnProStatusChanged != null))
                    {
                        OnProStatusChanged(this, null);
                    }
                }

                // Runs on success and on failure. If activationInfo is null, nothing is written.
                UpdateLocalInfo();

                return activeReuslt;
            }

            #endregion

            #region temp Pro Status

            /// <summary>
            /// 设置临时Pro身份，避免有些特性强行验证
            /// </summary>
            /// <param name="isTempPro"></param>
            public void SetTempPro(bool isTempPro)
            {
                // Setting the same value again returns without raising the event.
                if (this.isTempPro == isTempPro)
                {
                    return;
                }
                // A real Pro licence that is not suspended ignores the temp flag and raises no
                // event.
                if (activationData.IsPro && !ActivationData.IsProSuspended)
                {
                    return;
                }

                this.isTempPro = isTempPro;
                if (OnProStatusChanged != null)
                {
                    // The sender is the string "1", not the helper. The handlers in
                    // ActivationService ignore the sender.
                    OnProStatusChanged("1", null);
                }
            }

            #endregion

            #region Verify

            /// <summary>
            /// Returns true when a server response set activationInfo, or when
            /// AnalyseVerifyException handled a result code. False makes Verify fall back to the
            /// local files. A null client or a null response also returns false.
            /// </summary>
            private async Task<bool> VerifyOnLine()
            {
                if (LicenseService == null)
                {
                    return false;
                }

                try
                {
                    var res = await LicenseService.GetCurrentLicenseAsync();
                    if (res != null)
                    {
                        activationInfo = new ActivationInfo()
                        {
                            ServerActivationTime = res.Data.RegisterTime,
                            ServerExpireTime = res.Data.ExpireTime,
                        };

                        if (activationInfo.ServerExpireTime < activationInfo.ServerActivationTime && activationInfo.ServerExpireTime.Year == 1970)
                        {
                            //永久激活
                            activationInfo.IsLifeTime = true;
                        }
                        else
                        {
                            //（过期时间-服务器时间=总剩余天数）
                            activationInfo.SumValidityDays = (int)Math.Ceiling((activationInfo.ServerExpireTime - res.Time).TotalDays);

                            activationInfo.CheckTime = System.DateTime.Now;

                            //添加时间校验
                            activationInfo.LastVerifyTime = System.DateTime.Now;
                        }
                        UpdateActivationData();
                        return true;
                    }
                    else
                    {
                        PrintLog("VerifyOnLine error : null result");
                    }
                }
                catch (IxtelinLicenseRequestException ex)
                {
                    return AnalyseVerifyException(ex);
                }
                catch (Exception ex)
                {
                    PrintLog("VerifyOnLine http error : " + ex.Message + ex.StackTrace);
                }
                return false;
            }

            /// <summary>
            /// Only HTTP 200 with a non-negative ErrorNumber is read as a result code. The listed
            /// codes suspend or disable Pro and return true, except -7, which returns false so the
            /// local files decide. Unlisted codes return true and change nothing.
            /// </summary>
            private bool AnalyseVerifyException(IxtelinLicenseRequestException ex)
            {
                if (ex.HttpStatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (ex.ErrorNumber >= 0)
                    {
                        PrintLog("VerifyOnLine error :  ResultCode:" + ex.ResultCode);
                        switch (ex.ResultCode)
                        {
                            case 5:
                            case -41:
                                {
                                    //suspend
                                    SuspendedPro();
                                    return true;
                                }
                            case -7:
                                {
                                    return false;
                                }
                            case -2:
                            case -4:
                            case -5:
                                {
                                    //licence 被禁用
                                    DisablePro();
                                    return true;
                                }
                            case 2:
                            case 3:
                                {
                                    //失效
                                    DisablePro();
                                    return true;
                                }
                            default:
                                {
                                    return true;
                                }
                        }
                    }
                    else
                    {
                        PrintLog("VerifyOnLine system error :  error Code:" + ex.ErrorCode + " uuid :" + Common.Common.CommonPaths.CurrentUserID + " service code: 0320 appID:YOUR_APP_ID server :" + Properties.Settings.Default.LicenseServer);
                    }
                }
                else
                {
                    PrintLog("VerifyOnLine error : http error");
                }
                return false;
            }

            #region AnalyseActiveException

            /// <summary>
            /// Each listed result code sets Error and returns false, and code 5 also suspends. Only
            /// a non-negative ErrorNumber with an unlisted code returns true, which Active treats
            /// as success.
            /// </summary>
            private bool AnalyseActiveException(IxtelinLicenseRequestException ex)
            {
                if (ex.HttpStatusCode == System.Net.HttpStatusCode.OK)
                {
                    if (ex.ErrorNumber >= 0)
                    {
                        PrintLog("Active error :  ResultCode:" + ex.ResultCode);

                        switch (ex.ResultCode)
                        {
                            case 5:
                                {
                                    activationData.Error = ActivationErrors.Beyond365DaysAfter;
                                    // suspend
                                    SuspendedPro();
                                    return false;
                                }
                            case -1:
                            case -5:
                            case -7:
                                {
                                    activationData.Error = ActivationErrors.WrongKey;
                                    return false;
                                }
                            case -3:
                            case -6:
                                {
                                    activationData.Error = ActivationErrors.KeyUsed;
                                    return false;
                                }
                            case -2:
                                {
                                    activationData.Error = ActivationErrors.Beyond365DaysAfter;
                                    return false;
                                }
                            case -21:
                                {
                                    activationData.Error = ActivationErrors.ActiveFailedCardSuspended;
                                    return false;
                                }
                            case -24:
                                {
                                    activationData.Error = ActivationErrors.KeyUsed;
                                    return false;
                                }
                            case -51:
                                {
                                    activationData.Error = ActivationErrors.ActiveFailed_ThreeYearLimits_SingleMac;
                                    return false;
                                }
                            case -52:
                                {
                                    activationData.Error = ActivationErrors.ActiveFailed_ThreeYearLimits_PerMac;
                                    return false;
                                }
                        }
                        return true;
                    }

                    // HTTP 200 with a negative ErrorNumber is reported as WrongKey.
                    activationData.Error = ActivationErrors.WrongKey;
                    PrintLog("Active system error :  error Code:" + ex.ErrorCode + " uuid :" + Common.Common.CommonPaths.CurrentUserID + " service code: 0320 appID:YOUR_APP_ID server :" + Properties.Settings.Default.LicenseServer);
                    return false;
                }

                // Any status other than 200 is reported as HttpError.
                PrintLog("Active error : http error");
                activationData.Error = ActivationErrors.HttpError;
                return false;
            }

            #endregion

            /// <summary>
            /// 设置失效
            /// </summary>
            private void DisablePro()
            {
                // Differs from SuspendedPro only in IsLicenseSuspended. Both set zero days, so
                // UpdateActivationData sets IsPro to false.
                activationInfo = new ActivationInfo();
                activationInfo.SumValidityDays = 0;
                activationInfo.CheckTime = System.DateTime.Now;

                activationInfo.LastVerifyTime = System.DateTime.Now;
                activationInfo.IsLifeTime = false;
                activationInfo.IsLicenseSuspended = false;
                UpdateActivationData();
            }

            private void SuspendedPro()
            {
                activationInfo = new ActivationInfo();
                activationInfo.SumValidityDays = 0;
                activationInfo.CheckTime = System.DateTime.Now;

                activationInfo.LastVerifyTime = System.DateTime.Now;
                activationInfo.IsLifeTime = false;
                activationInfo.IsLicenseSuspended = true;
                UpdateActivationData();
            }

            /// <summary>
            /// Missing or mismatched files leave activationInfo null and activationData unchanged.
            /// An expired record clears activationInfo, so UpdateLocalInfo writes nothing
            /// afterwards.
            /// </summary>
            private void VerifyLocal()
            {
                if (verifyManager != null)
                {
                    activationInfo = GetLocalInfo();
                    if (activationInfo != null)
                    {
                        if (activationInfo.SumValidityDays > 0 || activationInfo.IsLifeTime)
                        {
                            if (!activationInfo.IsLifeTime)
                            {
                                // Lifetime records skip the clock check. Others have their
                                // remaining days reduced first.
                                CheckVerifyInfo();
                            }
                            UpdateActivationData();
                            return;
                        }
                        else
                        {
                            activationData.IsPro = false;
                            activationInfo = null;
                        }
                    }
                }
            }

            #endregion

            /// <summary>
            /// With activationInfo null, IsProSuspended is left as it was and IsPro becomes false.
            /// Otherwise, for example, 30 days gives a 30-day ActivePeriod and an ExpiredDate of
            /// now plus 30 days. Lifetime with 0 days is Pro with a zero period.
            /// </summary>
            private void UpdateActivationData()
            {
                if (activationInfo != null)
                {
                    activationData.IsProSuspended = activationInfo.IsLicenseSuspended;
                }

                if (activationInfo != null)
                {
                    if (activationInfo.SumValidityDays > 0 || activationInfo.IsLifeTime)
                    {
                        activationData.IsPro = true;
                        activationData.ActivePeriod = new TimeSpan(activationInfo.SumValidityDays, 0, 0, 0);
                        activationData.ExpiredDate = DateTime.Now.AddDays(activationInfo.SumValidityDays);
                        return;
                    }
                }
                activationData.IsPro = false;
            }

            /// <summary>
            /// If no event log time is found, nothing changes. Otherwise whole days since
            /// LastVerifyTime are subtracted, never going below zero. For example, 30 days with a
            /// verify 2.7 days ago becomes 28, and LastVerifyTime becomes now.
            /// </summary>
            private void CheckVerifyInfo()
            {
                if (activationInfo != null)
                {
                    DateTime? LastCheckTime = GetCheckTimeFromLog();
                    if (LastCheckTime.HasValue)
                    {
                        // A saved CheckTime later than the trusted log time skips the day
                        // reduction and goes to Punish.
                        if (LastCheckTime.Value >= activationInfo.CheckTime)
                        {
                            activationInfo.CheckTime = LastCheckTime.Value;

                            DateTime currentTime = DateTime.Now;
                            // LastCheckTime is never earlier than the clock reading taken in
                            // GetCheckTimeFromLog. So this test fails only when a log entry is
                            // stamped later than the current time.
                            if (currentTime >= activationInfo.CheckTime)
                            {
                                activationInfo.CheckTime = currentTime;
                                int hasUsedDays = (int)(currentTime - activationInfo.LastVerifyTime).TotalDays;
                                if (hasUsedDays > 0)
                                {
                                    activationInfo.SumValidityDays = (activationInfo.SumValidityDays - hasUsedDays) >= 0 ? (activationInfo.SumValidityDays - hasUsedDays) : 0;
                                }
                                activationInfo.LastVerifyTime = currentTime;
                            }
                            else
                            {
                                Punish(currentTime);
                            }
                        }
                        else
                        {
                            Punish(LastCheckTime.Value);
                        }
                    }
                }
            }

            /// <summary>
            /// Only logs the saved and current check times. activationInfo is not changed.
            /// </summary>
            private void Punish(DateTime currentCheckTime)
            {
                if (activationInfo == null)
                {
                    return;
                }
                PrintLog("Activation Check Punish  LastCheckTime:" + activationInfo.CheckTime.ToString("yyyy,MM,dd,HH:mm:ss") + "   CurrentCheckTime:" + currentCheckTime.ToString("yyyy,MM,dd,HH:mm:ss"));
            }

            /// <summary>
            /// 获取可信的时间 从 windows下的系统日志中
            /// </summary>
            private DateTime? GetCheckTimeFromLog()
            {
                // When both logs return a time, the calendar dates are compared, so on the same
                // day the Security time wins. The chosen time is then raised to DateTime.Now if
                // the clock is later. For example, log times of 09:00 today at noon become noon.
                DateTime? logReport = GetCheckTimeFromLog("System");
                DateTime? securityLogReport = GetCheckTimeFromLog("Security");
                DateTime? returnTime = null;

                if (logReport.HasValue && securityLogReport.HasValue)
                {
                    returnTime = (logReport.Value.Date > securityLogReport.Value.Date) ? logReport : securityLogReport;
                }
                else if (logReport.HasValue && !securityLogReport.HasValue)
                {
                    returnTime = logReport;
                }
                else if (!logReport.HasValue && securityLogReport.HasValue)
                {
                    returnTime = securityLogReport;
                }
                else
                {
                    return null;
                }

                if (returnTime.HasValue)
                {
                    DateTime systemTime = DateTime.Now;
                    if (systemTime > returnTime.Value)
                    {
                        returnTime = systemTime;
                    }
                }
                return returnTime;
            }

            /// <summary>
            /// Scans the last 20 entries from the end, starting from a 1901 value that any real
            /// entry beats. With fewer entries, the out-of-range index throws, and the catch keeps
            /// the latest time found before that.
            /// </summary>
            private DateTime? GetCheckTimeFromLog(string logType)
            {
                DateTime generateTime = new DateTime(1901, 1, 1);
                bool getLogSuccess = false;

                try
                {
                    EventLog log = new EventLog();
                    log.Log = logType;
                    EventLogEntryCollection lec = log.Entries;
                    if (lec != null)
                    {
                        for (int i = 1; i <= 20; i++)
                        {
                            EventLogEntry logEntry = lec[lec.Count - i];
                            if (logEntry != null)
                            {
                                if (generateTime < logEntry.TimeGenerated)
                                {
                                    generateTime = logEntry.TimeGenerated;
                                    getLogSuccess = true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                return getLogSuccess ? generateTime : (DateTime?)null;
            }

            /// <summary>
            /// The same record goes to the main file and the backup file. A failed write is only
            /// logged.
            /// </summary>
            private void UpdateLocalInfo()
            {
                if ((verifyManager != null) && (activationInfo != null))
                {
                    if (!verifyManager.SaveVerifyData(activationInfo, verificationFilePath))
                    {
                        PrintLog("UpdateLocalInfo failed!");
                    }

                    if (!verifyManager.SaveVerifyData(activationInfo, _verificationFilePath))
                    {
                        PrintLog("UpdateLocalInfoBackup failed!");
                    }
                }
            }

            /// <summary>
            /// Both files must load, and six fields must match between them. Otherwise null is
            /// returned, so one missing or differing file makes local verification find nothing.
            /// </summary>
            private ActivationInfo GetLocalInfo()
            {
                ActivationInfo result = verifyManager.GetVerifyData(verificationFilePath);
                ActivationInfo result_ = verifyManager.GetVerifyData(_verificationFilePath);

                if (result == null)
                {
                    PrintLog("GetLocalInfo failed!");
                    return null;
                }
                if (result_ == null)
                {
                    PrintLog("GetLocalInfoBackup failed!");
                    return null;
                }

                if ((result.CheckTime == result_.CheckTime) && (result.IsLifeTime == result_.IsLifeTime) && (result.LastVerifyTime == result_.LastVerifyTime) && (result.ServerActivationTime == result_.ServerActivationTime) && (result.ServerExpireTime == result_.ServerExpireTime) && (result.SumValidityDays == result_.SumValidityDays))
                {
                    return result;
                }
                else
                {
                    PrintLog("GetLocalInfo: Info different");
                    return null;
                }
            }

            private void PrintLog(string logContent)
            {
                LogService.Info(DateTime.Now.ToShortDateString() + DateTime.Now.ToLongTimeString() + "[ActivationService]" + logContent);
            }

            /// <summary>
            /// Without a logged-in account, this returns before building anything and keeps any
            /// earlier client. Otherwise a new client is configured, and GetToken, set through
            /// SetUserName, supplies the token.
            /// </summary>
            private void InitService()
            {
                if (string.IsNullOrEmpty(Common.Common.CommonPaths.CurrentUserAccount))
                {
                    PrintLog("Init Service : User not login");
                    return;
                }
                licenseService = new IxtelinLicenseClient();
                licenseService.ServerUrl = Properties.Settings.Default.LicenseServer;
                licenseService.AppID = "YOUR_APP_ID";
                licenseService.ServiceCode = "0320";
                licenseService.UserUUID = Common.Common.CommonPaths.CurrentUserID ?? string.Empty;
                licenseService.UserToken = GetToken();
                licenseService.APIVersion = "1";
            }

            /// <summary>
            /// 静态实例
            /// </summary>
            private static ActivationHelper instance = new ActivationHelper();

            /// <summary>
            /// 临时pro
            /// </summary>
            private bool isTempPro = false;

            /// <summary>
            /// 用户名  （厂商账号）
            /// </summary>
            private string userName;

            /// <summary>
            /// 激活数据     用于返回
            /// </summary>
            private ActivationData activationData;

            /// <summary>
            /// 临时激活数据
            /// </summary>
            private ActivationData tempActivationData;

            /// <summary>
            /// 激活信息   用户持久化验证
            /// </summary>
            private ActivationInfo activationInfo = null;

            /// <summary>
            /// 客户端验证管理
            /// </summary>
            private VerificationInfoManager<ActivationInfo> verifyManager = null;

            /// <summary>
            /// 验证文件夹名
            /// </summary>
            private string verificationFilePath;

            /// <summary>
            /// 备份验证文件夹名  _开头
            /// </summary>
            private string _verificationFilePath;

            /// <summary>
            /// Assigned on every SetUserName call. InitService invokes it each time it builds a
            /// client.
            /// </summary>
            private Func<string> GetToken;

            private IxtelinLicenseClient licenseService;

            /// <summary>
            /// 服务器是否验证成功
            /// </summary>
            private bool isVerified = false;
        }
    }
}
