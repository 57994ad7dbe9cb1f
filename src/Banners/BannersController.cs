/*
 * Coordinates the ads, news and info banner controllers around a single current banner. Init
 * builds them from saved state and static data, binds to the view's banner-block flag, and
 * subscribes to selection and stock messages on the global bus and to market demand updates. Each
 * incoming event decides which banner to show. Show hides the current banner first and shows the
 * new one from the hide callback. Pause drops the bus subscriptions and sets a flag, while demand
 * updates keep refreshing the news text without showing it.
 */
using System;
using Banners.Model;

namespace Banners
{
    public class BannersController : IBannersController, IDeInitializable, IPausable,
        Core.Messaging.IHandleMessage<SelectCelebrityMessage>,
        IController<BannersState, BannersStaticData>, IStateOwner<BannersState>,
        Core.Messaging.IHandleMessage<SelectItemMessage>,
        Core.Messaging.IHandleMessage<SelectStrainMessage>,
        Core.Messaging.IHandleMessage<SelectBillboardMessage>,
        Core.Messaging.IHandleMessage<SelectEmployeeMessage>,
        Core.Messaging.IHandleMessage<NoFreeSpaceInStockMessage>
    {
        /// <summary>
        /// Hiring and full-stock hints show only while the player level is below this value, so
        /// level 6 shows them and level 7 does not.
        /// </summary>
        private const int HintsMaxUselLevel = 7;

        private BannersState _state;
        /// <summary>
        /// Holds the banner last passed to ShowImpl. HideAll hides it but keeps the reference, and
        /// only the news toggle clears it.
        /// </summary>
        private BaseBannerController _current;
        private InfoBannerStaticData _hireData;
        private InfoBannerStaticData _garbageBinData;
        private bool _isPaused;
        /// <summary>
        /// Five-minute gate for the full-stock hint; while it runs, further stock messages are
        /// ignored.
        /// </summary>
        private GameTimer NoFreeSpaceInStockTimer = new GameTimer();

        /// <summary>
        /// Private, so instances come only from Create, which runs Init. NewsCount and the two
        /// events forward to controllers that Init creates.
        /// </summary>
        private BannersController()
        {
        }

        public AdsBannerController AdsBanner { get; private set; }
        public NewsBannerController NewsBanner { get; private set; }
        public InfoBannerController InfoBanner { get; private set; }

        /// <summary>
        /// Количество непрочитанных новостей о новых сортах
        /// </summary>
        public IReadOnlyProperty<int> NewsCount
        {
            get { return NewsBanner.NewsCount; }
        }

        public event Action<bool> NewsBannerShownChanged
        {
            add { NewsBanner.ShownChanged += value; }
            remove { NewsBanner.ShownChanged -= value; }
        }

        public event Action<bool> AdsBannerShownChanged
        {
            add { AdsBanner.ShownChanged += value; }
            remove { AdsBanner.ShownChanged -= value; }
        }

        public static BannersController Create(BannersState state, BannersStaticData staticData)
        {
            BannersController controller = new BannersController();
            controller.Init(state, staticData);
            return controller;
        }

        public void Init(BannersState state, BannersStaticData staticData)
        {
            _state = state;
            // A missing saved state is replaced with an empty one, so the sub-controllers always
            // receive a non-null state.
            AdsBanner = new AdsBannerController(state.AdsBannerState ?? new AdsBannerState(), staticData.AdsBannerData);
            NewsBanner = new NewsBannerController(state.NewsBannerState ?? new NewsBannerState(), staticData.NewsBannerData);
            InfoBanner = new InfoBannerController();
            _garbageBinData = staticData.GarbageBinBannerData;
            _hireData = staticData.HiringBannerData;
            MonoSingleton<ViewController>.Instance.IsBannersBlocked.Bind(BannersBlockHendler);
            Start();
        }

        public void DeInit()
        {
            MonoSingleton<ViewController>.Instance.IsBannersBlocked.Detach(BannersBlockHendler);
            Stop();
        }

        public BannersState GetState()
        {
            // News fields live in the news controller, so they are copied back before returning.
            // Ad cooldowns need no copy when state.AdsBannerState was supplied, because the ads
            // controller writes into its dictionary.
            _state.NewsBannerState = NewsBanner.GetState();
            return _state;
        }

        public bool ShowNewsBanner()
        {
            // Acts as a toggle: a call made while the news banner is current and shown hides it,
            // clears the current banner and returns false.
            if (NewsBanner.Shown && _current == NewsBanner)
            {
                _current.Hide();
                _current = null;
                return false;
            }
            // Opened by hand, so auto-hide is off. True means a show was requested, but Show still
            // skips it when banners are blocked.
            NewsBanner.IsAutoHideEnabled = false;
            Show(NewsBanner);
            return true;
        }

        public void HideAll()
        {
            if (_current != null)
            {
                _current.Hide();
            }
        }

        /// <summary>
        /// Init calls this, and Stop undoes both subscriptions when DeInit runs.
        /// </summary>
        public void Start()
        {
            SubscribeAdsEvents();
            Game.Controller.User.Demands.MarketDemandsUpdated += OnMarketDemandsUpdated;
        }
        
        public void Stop()
        {
            UnSubscribeAdsEvents();
            Game.Controller.User.Demands.MarketDemandsUpdated -= OnMarketDemandsUpdated;
        }

        /// <summary>
        /// Only the bus subscriptions are dropped. Market demand updates still arrive, and
        /// UpdateAndShowNewsBanner checks the pause flag.
        /// </summary>
        public void Pause()
        {
            _isPaused = true;
            UnSubscribeAdsEvents();
        }
        
        public void Resume()
        {
            _isPaused = false;
            SubscribeAdsEvents();
        }

        void BannersBlockHendler(bool state)
        {
            // Only the change to blocked does anything; unblocking shows nothing by itself.
            if (state)
            {
                HideAll();
            }
        }

        private void SubscribeAdsEvents()
        {
            Core.Messaging.Messaging.GlobalMessageBus.Subscribe<SelectItemMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Subscribe<SelectCelebrityMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Subscribe<SelectStrainMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Subscribe<SelectBillboardMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Subscribe<SelectEmployeeMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Subscribe<NoFreeSpaceInStockMessage>(this);
        }

        private void UnSubscribeAdsEvents()
        {
            Core.Messaging.Messaging.GlobalMessageBus.Unsubscribe<SelectItemMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Unsubscribe<SelectCelebrityMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Unsubscribe<SelectStrainMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Unsubscribe<SelectBillboardMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Unsubscribe<SelectEmployeeMessage>(this);
            Core.Messaging.Messaging.GlobalMessageBus.Unsubscribe<NoFreeSpaceInStockMessage>(this);
        }

        private void OnMarketDemandsUpdated(MarketDemandUpdateType updateType)
        {
            if (updateType == MarketDemandUpdateType.None)
            {
                return;
            }

            if (_current != null)
            {
                // The current banner is hidden first and the news is rebuilt from the hide
                // callback. Hide runs that callback at once when the banner is not shown.
                _current.Hide(() => UpdateAndShowNewsBanner(updateType));
            }
            else
            {
                UpdateAndShowNewsBanner(updateType);
            }
        }

        private void UpdateAndShowNewsBanner(MarketDemandUpdateType updateType)
        {
            NewsBanner.IsAutoHideEnabled = true;
            NewsBanner.OnMarketDemandsUpdated(updateType);
            // While paused, the content is still updated so it is current on the next show, but
            // nothing is displayed.
            if (_isPaused)
            {
                return;
            }
            Show(NewsBanner);
        }

        private void Show(BaseBannerController banner)
        {
            // While the view blocks banners, nothing is shown and the current banner stays as it
            // is.
            if (MonoSingleton<ViewController>.Instance.IsBannersBlocked)
            {
                return;
            }

            if (_current != null)
            {
                // The new banner starts showing only after the previous one has hidden. If the new
                // banner is the current one, such as a second accepted ad, it hides and then shows
                // again with its new data.
                _current.Hide(() => ShowImpl(banner));
            }
            else
            {
                ShowImpl(banner);
            }
        }

        private void ShowImpl(BaseBannerController banner)
        {
            _current = banner;
            _current.Show();
        }

        private bool ProcessSelectedMessage(string id)
        {
            // Only an accepted ad closes the current window and shows the ads banner; a rejected
            // id changes nothing.
            if (AdsBanner.ProcessSelectedObject(id))
            {
                MonoSingleton<WindowsPool>.Instance.HideCurrentWindow();
                Show(AdsBanner);
                return true;
            }
            return false;
        }

        #region IHandleMessage<> impl

        /// <summary>
        /// These four selection messages route their Id through the same ad check. They need no
        /// pause test because Pause unsubscribes them.
        /// </summary>
        public void Handle(object sender, SelectItemMessage message)
        {
            ProcessSelectedMessage(message.Id);
        }


        public void Handle(object sender, SelectCelebrityMessage message)
        {
            ProcessSelectedMessage(message.Id);
        }

        public void Handle(object sender, SelectStrainMessage message)
        {
            ProcessSelectedMessage(message.Id);
        }

        public void Handle(object sender, SelectBillboardMessage message)
        {
            ProcessSelectedMessage(message.Id);
        }

        public void Handle(object sender, SelectEmployeeMessage message)
        {
            var human = Game.Controller.User.Humans.GetHuman(message.Id);

            // Only selecting a crew member can lead to the hiring hint.
            if (human.Post.Value != HumanCharacteristic.Post.Crew)
            {
                return;
            }

            var myLevel = Game.Controller.User.Experience.CurrentLevel.Value;

            if (myLevel >= HintsMaxUselLevel)
            {
                return;
            }

            if (_isPaused)
            {
                return;
            }

            InfoBanner.SetData(_hireData);
            Show(InfoBanner);
        }

        public void Handle(object sender, NoFreeSpaceInStockMessage message)
        {
            var myLevel = Game.Controller.User.Experience.CurrentLevel.Value;

            if (myLevel >= HintsMaxUselLevel)
            {
                return;
            }

            if (_isPaused || NoFreeSpaceInStockTimer.isRunning)
            {
                return;
            }

            // The timer starts before Show, so the five minutes run even when Show skips because
            // banners are blocked.
            var coolDown = new TimeSpan(0, 5, 0);
            NoFreeSpaceInStockTimer.Start(coolDown);
            InfoBanner.SetData(_garbageBinData);
            Show(InfoBanner);
        }
        #endregion
    }
}
