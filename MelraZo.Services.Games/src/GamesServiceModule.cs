/*
 * Keeps the tray's game menu in step with the games service. InitializeEx waits until both
 * IGamesService and IIxtelinCenterService report initialized, then loads the tray list. It also
 * subscribes to scan, delete, hide and setting-change events, which rebuild the list or replace
 * one cover, and to tray clicks, which launch the clicked game. The list is the top four games
 * ordered by favorite, then last played time, then name, each drawn as a 99×55 bitmap. A shared
 * busy flag makes overlapping refreshes and cover updates drop out rather than queue, and Release
 * removes all seven subscriptions.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Account;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Interfaces.Account.Model;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Pen = System.Windows.Media.Pen;

namespace MelraZo.Services.Games
{
    [ModuleExport(typeof(GamesServiceModule))]
    public class GamesServiceModule : IMelraZoModule
    {
        [ImportingConstructor]
        public GamesServiceModule()
        {
            LogService.Info(string.Empty);
        }

        public void Initialize()
        {
        }

        public void InitializeBeforeLogin()            // 登录前初始化
        {
        }

        /// <summary>
        /// Tray loading needs both IGamesService and IIxtelinCenterService ready; whichever is
        /// missing is waited for through its initialized event, and the two handlers hand off to
        /// each other until both are ready.
        /// </summary>
        public async Task InitializeEx()
        {
            IGamesService gamesService = IocService.GetInstance<IGamesService>();
            if (gamesService.IsInitialized)                    // 切换账号时，GamesService 可能已经初始化了
            {
                IIxtelinCenterService accountService = IocService.GetInstance<IIxtelinCenterService>();
                if (accountService.IsInitialized)
                {
                    // SetSystrayGamesFromGamesService is async void, so the Task.Run task, and
                    // with it InitializeEx, completes at the method's first await, not when the
                    // tray update finishes.
                    await Task.Run(() =>
                    {
                        SetSystrayGamesFromGamesService(false);
                    });
                }
                else                      // 登录前初始化，需要等 IIxtelinCenterService 初始化后再获取系统托盘游戏列表
                {
                    // Only the account side is missing, so only its event is awaited; its handler
                    // checks the games service again before loading.
                    EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Subscribe(OnIxtelinCenterServiceInitialized, ThreadOption.BackgroundThread);
                }
            }
            else        // 登录后初始化，需要等 GameService 和 IxtelinCenterService 初始化后再获取系统托盘游戏列表
            {
                // OnGamesServiceInitialized then checks the account service and, if that is still
                // not ready, subscribes to its event in turn.
                EventService.GetEvent<GameServiceInitializedEvent>().Subscribe(OnGamesServiceInitialized, ThreadOption.BackgroundThread);
            }

            // These subscriptions are made on every path whatever the readiness; the refresh
            // methods check readiness themselves.
            EventService.GetEvent<GameScanFinishedEvent>().Subscribe(OnGameScanFinished, ThreadOption.BackgroundThread);
            EventService.GetEvent<GameDeletedEvent>().Subscribe(OnGameDeletedEvent, ThreadOption.BackgroundThread);
            // Hiding reuses the delete handler, so a hidden game also forces a full rebuild.
            EventService.GetEvent<GameHidedEvent>().Subscribe(OnGameDeletedEvent, ThreadOption.BackgroundThread);
            EventService.GetEvent<GameSettingChangedEvent>().Subscribe(OnGameSettingChangedEvent, ThreadOption.BackgroundThread);
            // Unlike the other handlers, tray clicks run on the UI thread.
            EventService.GetEvent<SystrayGameClickEvent>().Subscribe(OnSystrayGameClick, ThreadOption.UIThread);
        }

        public string PreRelease(bool canConfirm)
        {
            return null;
        }

        public string PreUserLogout(bool canConfirm)
        {
            return null;
        }

        public Task Release()
        {
            // The two initialized handlers may already have removed themselves; they are removed
            // again here in case a wait is still pending.
            EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Unsubscribe(OnIxtelinCenterServiceInitialized);
            EventService.GetEvent<GameServiceInitializedEvent>().Unsubscribe(OnGamesServiceInitialized);
            EventService.GetEvent<GameScanFinishedEvent>().Unsubscribe(OnGameScanFinished);
            EventService.GetEvent<GameDeletedEvent>().Unsubscribe(OnGameDeletedEvent);
            EventService.GetEvent<GameHidedEvent>().Unsubscribe(OnGameDeletedEvent);
            EventService.GetEvent<GameSettingChangedEvent>().Unsubscribe(OnGameSettingChangedEvent);
            EventService.GetEvent<SystrayGameClickEvent>().Unsubscribe(OnSystrayGameClick);

            return Task.FromResult<object>(null);
        }

        public Task UserLoggedOut()
        {
            return Task.FromResult<object>(null);
        }


        public Task UserLoggedIn()
        {
            return Task.FromResult<object>(null);
        }

        #region		Event Handlers		////

        /// <summary>
        /// Both steps sit in separate try blocks, so a failure publishing the launch event does not
        /// stop the launch, and no exception escapes this async void handler.
        /// </summary>
        private async void OnSystrayGameClick(SystrayGame systrayGame)           // 点击系统托盘游戏启动游戏
        {
            var gameService = IocService.GetInstance<IGamesService>();
            if (!gameService.IsInitialized) return;

            // State carries the Game object stored when the tray list was built in
            // SetSystrayGames.
            if(systrayGame.State is Game)
            {
                try
                {
                    GameStartedFromCortexEvent ixtelinEvent = EventService.GetEvent<GameStartedFromCortexEvent>();
                    GameStartedFromCortexData eventData = new GameStartedFromCortexData();
                    eventData.GameName = (systrayGame.State as Game).Name;
                    eventData.TriggerSource = TriggerSources.Systray;
                    // The null-conditional skips publishing if GetEvent returned no event.
                    ixtelinEvent?.Publish(eventData);
                }
                catch(Exception e)
                {
                    LogService.Error("record launch game big data error" + e.Message + e.StackTrace);
                }
                try
                {
                    await gameService.LaunchGame(systrayGame.State as Game);
                }
                catch (Exception e)
                {
                    LogService.Error($"launch game failed:{e.Message},{e.StackTrace}");
                }
            }
            else
            {
                LogService.Error("systrayGame.State is not Game");
            }
        }

        private void OnGameScanFinished(object e)           // 游戏扫描完毕后加载游戏列表到系统托盘
        {
            // Passes false, so a scan that leaves the top games unchanged and already in the tray
            // sends nothing.
            SetSystrayGamesFromGamesService(false);
        }

        private void OnGameDeletedEvent(Game game)          // 当游戏删除后，如果此游戏在托盘中就从托盘中删除
        {
            // Passes true because a removal can leave every remaining game present. For example,
            // with three games in the tray and one deleted, the other two are both present, so
            // without the flag the deleted entry would stay.
            SetSystrayGamesFromGamesService(true);
        }

        private void OnGameSettingChangedEvent(GameSettingChangedEventArgs e)     // 当游戏的属性变化时，刷新托盘游戏列表
        {
            // A cover change only repaints that one entry instead of rebuilding the whole list.
            if(e.PropertyName == Game.CoverPropertyName)
            {
                ModifySystrayGameCover(e.Game);
            }
            else if (e.PropertyName == Game.IsFavoritedPropertyName || e.PropertyName == Game.LastPlayedTimePropertyName)
            {
                SetSystrayGamesFromGamesService(true);        // IsFavorited 和 LastPlayedTime 可以影响开机菜单
            }
        }

        private void OnGamesServiceInitialized(object e)                // 登陆后，获取系统托盘游戏列表
        {
            // Removes itself first so a later event of the same kind cannot trigger a second load.
            EventService.GetEvent<GameServiceInitializedEvent>().Unsubscribe(OnGamesServiceInitialized);

            IIxtelinCenterService accountService = IocService.GetInstance<IIxtelinCenterService>();
            if (accountService.IsInitialized)
            {
                SetSystrayGamesFromGamesService(false);
            }
            else
            {
                EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Subscribe(OnIxtelinCenterServiceInitialized, ThreadOption.BackgroundThread);
            }
        }

        private void OnIxtelinCenterServiceInitialized(object e)          // 登录前切换账号，开机就需要获取托盘游戏列表
        {
            // Same self-removal as OnGamesServiceInitialized; the two handlers can subscribe each
            // other until both services are ready.
            EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Unsubscribe(OnIxtelinCenterServiceInitialized);

            IGamesService gamesService = IocService.GetInstance<IGamesService>();
            if (gamesService.IsInitialized)
            {
                SetSystrayGamesFromGamesService(false);
            }
            else
            {
                EventService.GetEvent<GameServiceInitializedEvent>().Subscribe(OnGamesServiceInitialized, ThreadOption.BackgroundThread); ;
            }
        }
        #endregion

        #region     ////		Private Methods 	////

        /// <summary>
        /// Shared by the full refresh and the single-cover update. A call arriving while it is set
        /// is dropped with a warning, not queued, and the flag stays set across the awaits.
        /// </summary>
        private bool _isDuringSetSystrayGames = false;
        private async void SetSystrayGamesFromGamesService(bool isCheckExist)
        {
            // Nothing is rebuilt once the application is shutting down.
            if (AppService.IsShutdowning) return;

            IGamesService gameService = IocService.GetInstance<IGamesService>();
            if (!gameService.IsInitialized)
            {
                LogService.Warn($"IxtelinCenterService not initialized.");
                return;
            }

            if (_isDuringSetSystrayGames)
            {
                LogService.Warn($"IxtelinCenterService is busy.");
                return;
            }

            try
            {
                // Set inside the try so the finally clears it on every exit, including exceptions
                // thrown while sorting.
                _isDuringSetSystrayGames = true;

                IEnumerable<Game> games = gameService.GetGames();           // 按到”开机菜单“排序
                // Each later OrderByDescending re-sorts the whole sequence stably, so the last
                // sort is the primary key. A favorite played last week therefore ranks above a
                // non-favorite played today. Two non-favorites with equal times fall back to name
                // order.
                games = games.OrderBy<Game, string>(p => p.Name).OrderByDescending<Game, DateTime>(p => p.LastPlayedTime)
                                            .OrderByDescending<Game, Boolean>(p => p.IsFavorited);
                // games stays a deferred query, so the sort runs again each time it is enumerated
                // below, including in the log line.
                if (games.Count<Game>() > 4)            // 最多4个
                {
                    games = games.Take(4);
                }

                try
                {
                    await this.SetSystrayGames(games, isCheckExist);
                    LogService.Info($"SetSystrayGames success, gameCount={games.Count<Game>()}");
                }
                catch (Exception e)
                {
                    LogService.Error($"SetSystrayGames failed.\r\n{e}");
                }
            }
            finally
            {
                _isDuringSetSystrayGames = false;
            }
        }

        private async void ModifySystrayGameCover(Game game)
        {
            if (AppService.IsShutdowning) return;

            // The busy check comes before the readiness check here, the reverse of the order in
            // SetSystrayGamesFromGamesService.
            if (_isDuringSetSystrayGames)
            {
                LogService.Warn($"IxtelinCenterService is busy: name={game.Name}");
                return;
            }

            // Only the account service is required, because no game list is read; the game arrives
            // with the event.
            IIxtelinCenterService accountService = IocService.GetInstance<IIxtelinCenterService>();
            if (!accountService.IsInitialized)
            {
                LogService.Warn($"IxtelinCenterService not initialized: name={game.Name}");
                return;
            }

            try
            {
                // The early return inside the inner try still passes through the finally, so the
                // flag is cleared.
                _isDuringSetSystrayGames = true;
                try
                {
                    // 这个判断很重要，例如从Gamespace中删除的游戏，也会发生游戏属性变化，这个会就导致游戏重新添加回系统托盘中，
                    // 然后在 accountService.AddGame 中会设置 SytstayPin 属性为 true，导致游戏图标又显示在 Gamespace 中
                    // 参考 IAccountService.AddGame 中的注释
                    if (!accountService.IsGameInSystray(game.ID.GameGUID)) return;  

                    // Builds the same 99×55 image the full refresh uses, so a swapped cover
                    // matches the others.
                    Bitmap cover = this.GetSystrayGameImage(game);
                    await accountService.ModifyGameCover(game.ID.GameGUID, cover);
                    LogService.Info($"Modify game cover success: name={game.Name}");
                }
                catch (Exception e)
                {
                    LogService.Error($"Modify game cover failed: name={game.Name}.\r\n{e}");
                }
            }
            finally
            {
                _isDuringSetSystrayGames = false;
            }
        }

        /// <summary>
        /// Unless isCheckExist is set, returns early when every wanted game is already in the tray;
        /// a replaced game is not present, so the full list is then rebuilt and sent in one SetGames call.
        /// </summary>
        private async Task SetSystrayGames(IEnumerable<Game> games, bool isCheckExist)
        {
            IIxtelinCenterService accountService = IocService.GetInstance<IIxtelinCenterService>();
            if (!accountService.IsInitialized)
            {
                LogService.Warn("IxtelinCenterService not initialized.");
                return;
            }

            // An empty game list leaves this true. With isCheckExist false nothing is sent, and
            // with true SetGames receives an empty list.
            bool isAllExist = true;
            foreach (Game game in games)
            {
                if (!accountService.IsGameInSystray(game.ID.GameGUID))          // 这个判断是很有必要的，常见的情况是替换游戏
                {
                    isAllExist = false;
                    break;
                }
            }

            if (isAllExist && !isCheckExist)
            {
                LogService.Info("All game is exist, no need refresh systray games.");
                return;
            }

            LogService.Info("Start refresh systray games.");
            List<SystrayGame> systrayGames = new List<SystrayGame>();
            foreach (Game game in games)
            {
                // Each entry is keyed by the game GUID, the same key IsGameInSystray and
                // ModifyGameCover use.
                SystrayGame systrayGame = new SystrayGame(game.ID.GameGUID);
                // A non-empty nickname is shown instead of the game's name.
                systrayGame.Name = string.IsNullOrEmpty(game.NickName) ? game.Name : game.NickName;

                systrayGame.Image = GetSystrayGameImage(game);
                // Stored so OnSystrayGameClick can hand the clicked entry straight to LaunchGame.
                systrayGame.State = game;
                systrayGames.Add(systrayGame);
            }

            await accountService.SetGames(systrayGames);
        }

        private Bitmap GetSystrayGameImage(Game game)
        {
            GameCover cover = game.Cover;
            if (cover == null) return CreateEmptySystrayGameImage();

            // DefaultCover and CustomCover types use their own paths, and any other type uses the
            // Icon path. Only a type equal to Icon gets the centered icon layout below.
            string path = null;
            if (cover.CoverType == GameCoverTypes.DefaultCover) path = cover.DefaultCover;
            else if (cover.CoverType == GameCoverTypes.CustomCover) path = cover.CustomCover;
            else path = cover.Icon;

            if (String.IsNullOrEmpty(path)) return CreateEmptySystrayGameImage();
            // IconBackground is passed for every cover type, not only icons; a null brush becomes
            // black in CreateGameCover.
            return CreateGameCover(cover.IconBackground, path, cover.CoverType == GameCoverTypes.Icon);
        }

        private Bitmap CreateEmptySystrayGameImage()                            // 系统托盘游戏找不到封面的默认图片
        {
            // A null path makes the Uri constructor throw inside CreateGameCover's try. That
            // exception is caught and logged, leaving only the black background.
            return this.CreateGameCover(null, null, false);
        }

        private Bitmap CreateGameCover(Brush backgroundBrush, string coverPath, bool isIcon)
        {
            int width = 99, height = 55;
            // 55 - 16 = 39, so an icon is at most 39 px square, with an 8 px margin top and
            // bottom.
            int iconMaxSize = Math.Min(width, height) - 16;
            if (backgroundBrush == null) backgroundBrush = Brushes.Black;
            var visual = new DrawingVisual();
            var context = visual.RenderOpen();

            context.DrawRectangle(backgroundBrush, new Pen(Brushes.Black, 0), new Rect(0, 0, width, height));

            try
            {
                BitmapImage imageSource = new BitmapImage();
                imageSource.BeginInit();
                imageSource.UriSource = new Uri(coverPath, UriKind.RelativeOrAbsolute);
                imageSource.CreateOptions = BitmapCreateOptions.None;
                // OnLoad reads the whole file during EndInit, and Freeze then lets the image be
                // used from the background threads these handlers run on.
                imageSource.CacheOption = BitmapCacheOption.OnLoad;
                if (isIcon)
                {
                    imageSource.DecodePixelWidth = iconMaxSize;
                    imageSource.DecodePixelHeight = iconMaxSize;
                }
                imageSource.EndInit();
                imageSource.Freeze();

                if (isIcon)
                {
                    // Integer division places a 39 px icon at 99/2 - 39/2 = 49 - 19 = 30 and 55/2
                    // - 19 = 27 - 19 = 8, giving Rect(30, 8, 39, 39).
                    context.DrawImage(imageSource, new Rect(width / 2 - iconMaxSize / 2, height / 2 - iconMaxSize / 2, iconMaxSize, iconMaxSize));
                }
                else 
                {
                    double cover_Scale = (double) width / height;                   // 托盘图标大小固定，图片缩放
                    double image_Scale = (double)imageSource.Width / imageSource.Height;    // 封面图片缩放
                    // The target ratio is 99/55 = 1.8. A 4:3 image (1.33) fills the width at 99 /
                    // 1.33 ≈ 74 px tall, and the bottom is cut off by the 55 px bitmap. A 2:1
                    // image fills the height at 110 px wide, and the right edge is cut off.
                    if (cover_Scale > image_Scale)
                    {
                        context.DrawImage(imageSource, new Rect(0, 0, width, width / image_Scale));
                    }
                    else
                    {
                        context.DrawImage(imageSource, new Rect(0, 0, height * image_Scale, height));
                    }
                }
            }
            catch(Exception e)
            {
                // Any load or draw failure leaves the background rectangle as the whole image.
                LogService.Error($"Draw cover failed.\r\n{e}");
            }

            // The context must be closed before Render so the recorded drawing is committed to the
            // visual.
            context.Close();
            // At 96 DPI one device-independent unit is one pixel, so the 99×55 drawing maps
            // exactly onto the bitmap.
            RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96.0, 96.0, PixelFormats.Pbgra32);
            bmp.Render(visual);
            bmp.Freeze();

            // Converts the frozen WPF bitmap into the System.Drawing Bitmap that the tray calls
            // take.
            return Ixtelin.Toolkit.Common.BitmapHelper.BitmapSourceToBitmap(bmp);
        }

        #endregion
    }
}
