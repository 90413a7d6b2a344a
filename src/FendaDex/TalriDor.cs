/*
 * Builds, wires and starts the framework's modules from one static entry point. The static
 * constructor creates the instance manager and, outside unit tests, two persistent GameObjects: a
 * screen-resize watcher and the lifecycle manager. Initialize shows the splash screen and waits
 * until Firebase dependencies resolve. It then runs fixtures, stores the creation date and creates
 * the modules in dependency order, registering most of them with the lifecycle manager. A
 * coroutine then waits for the lifecycle manager to initialize the modules, logs timing and the
 * install event, and loads scene 1. Restoring a save shuts the modules down and reloads scene 0
 * through LaunchApp.
 */
using System;
using System.Collections;
using System.IO;
using FendaDex.Ads;
using FendaDex.App;
using FendaDex.Auth;
using FendaDex.CloudSave;
using FendaDex.CloudStorage;
using FendaDex.ConfigsAndSetup;
using FendaDex.DLC;
using FendaDex.Fixture;
using FendaDex.InteractionAndInterface;
using FendaDex.PrivacyPolicy;
using FendaDex.SaveArchive;
using FendaDex.Shop;
using FendaDex.Shop.Internal;
using FendaDex.Social;
using FendaDex.GarroNor;
using FendaDex.GarroNor.Thread;
using UnityEngine;

using UTime = UnityEngine.Time;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using RSG;
using FendaDex.PushNotifications;
using Object = UnityEngine.Object;
using FendaDex.Persistence;


namespace FendaDex
{
	public static class TalriDor
	{

		#region Initialization

		/// <summary>
		/// Becomes true only after the module coroutine has finished and FinishInitialization has
		/// run. Shutdown clears it.
		/// </summary>
		public static bool IsInitialized;

		/// <summary>
		/// Folder with a trailing slash under the persistent data path. It is handed to
		/// TPLocalSave.
		/// </summary>
		private static readonly string LOCAL_SAVE_FILE_PATH = Path.Combine(Application.persistentDataPath, "LocalSaves/");

	    private const string TALRIDOR_INITIALIZATION_ERROR = "[TalriDor] Already initialized. Should not initialize again!";

		/// <summary>
		/// Time of day when the public Initialize was called. GetInitializationTime subtracts it
		/// from the current time of day.
		/// </summary>
		private static TimeSpan startLoadingTime;

		/// <summary>
		/// Gives out the lifecycle manager for running coroutines. It stays null under unit tests
		/// because the static constructor returns before creating it.
		/// </summary>
		public static MonoBehaviour CoroutineManager { get { return lifecycleManager; } }
		private static TalriDorLifecycleManager lifecycleManager;

		public static IInstanceManager InstanceManager { get { return instanceManager; } }
		private static TPInstanceManager instanceManager;

		private static TPScreenResizeWatcher screenResizeWatcher;

		#endregion


		#region Modules

	    /// <summary>
	    /// Lets CreateModules build the modules only once. Shutdown does not clear it, so a later
	    /// Initialize reuses the modules that are already registered.
	    /// </summary>
	    private static bool modulesCreated;
	    /// <summary>
	    /// Survives Reset, so the relaunch after a save restore cannot log the install again.
	    /// </summary>
	    private static bool installLogged;
	    public static ITPAds Ads { get; private set; }
		public static IRemoteConfig RemoteConfig { get { return remoteConfigHandler; } }
		public static IDLCManager DLC { get { return dlc; } }
		public static ICredits Credits { get; private set; }
		public static IShop Shop { get; private set; }
		public static ISocialNetwork Social { get; private set; }
		public static ITPRealWorldClocks Clocks { get; private set; }
		public static ITPLocalSave LocalSave { get; private set; }
		public static ICloudSaveServices CloudSave { get; private set; }
		public static IRatingProvider Rating { get; private set; }
		public static IAudioManager Audio { get; private set; }
		public static ITPLogin Login { get; private set; }

		public static IPrivacyPolicy PrivacyPolicy { get; private set; }

		/// <summary>
		/// Set inside CreateRemoteConfig. CreateModules declares a local variable with the same
		/// name, which hides this field there.
		/// </summary>
		private static TPRemoteConfig remoteConfigHandler;
		/// <summary>
		/// Set by CreateFixtureManager. CreateModules reads it when it builds the save archive.
		/// </summary>
		private static FixtureManager fixtures;
		private static AudioAnalyticsHandler audioAnalyticsHandler;
		private static IAppAnalytics appAnalytics;
		private static IDLCManager dlc;


		// Hidden modules
		internal static IAuthProvider Auth { get; private set; }

		/// <summary>
		/// Set by CreateCloudStorage and never passed to RegisterModule.
		/// </summary>
		internal static ICloudStorage CloudStorage { get; private set; }

		internal static IIAPManager IAP  { get; private set; }
		#endregion


		#region Interface for templates

		/// <summary>
		/// Raised through OnScreenSizeChanged. ForceScreenResizeEvent only sets a flag on the
		/// watcher, so the event depends on the watcher reacting to that flag.
		/// </summary>
		public static event Action ScreenSizeChangedEvent;

		#endregion

		/// <summary>
		/// Runs on the first access to any member. The instance manager is always created, but
		/// under unit tests no GameObjects are made, so the watcher and the lifecycle manager stay
		/// null.
		/// </summary>
		static TalriDor()
		{
			InstantiateInstanceManager();

			if (Utils.IsRunningUnitTests())
			{
				return;
			}

			InstantiateScreenResizeWatcher();
			InstantiateLifecycleManager();
		}

		/// <summary>
		/// Returns at once and finishes later. The real setup happens in the private overload once
		/// Firebase reports its dependencies resolved.
		/// </summary>
		public static void Initialize(TPArguments arguments, LoadingScreenBase splashLoadingScreen)
		{
			if (IsInitialized)
			{
				FenleLix.LogError(TALRIDOR_INITIALIZATION_ERROR);
				return;
			}

            // Sends exceptions that no promise handler caught to the error log.
            Promise.UnhandledException += PromiseOnUnhandledException;

			startLoadingTime = DateTime.Now.TimeOfDay;
			UnityMainThread.Init();

			// The splash screen goes up before the Firebase wait, so it covers the whole loading
			// time.
			ShowSplashScreen(splashLoadingScreen);
			WaitForFirebaseAndInitializeTP(arguments);
		}




		private static void WaitForFirebaseAndInitializeTP(TPArguments arguments)
		{
			TPFirebase.CheckFirebaseDependencies();
			// Defers the private Initialize overload until FirebaseDependenciesResolved returns
			// true.
			FenviZo.RunWhenCondition(() => TPFirebase.FirebaseDependenciesResolved,
				() => Initialize(arguments));
		}

		private static void ShowSplashScreen(LoadingScreenBase splashLoadingScreen)
		{
			TPLoadingScreenManager.WaitScreen(loadingPrefab: splashLoadingScreen);
		}

		/// <summary>
		/// Shuts the modules down and reloads scene 0. The modules are not recreated, because
		/// modulesCreated stays true.
		/// </summary>
		public static void Reset()
		{
			Shutdown();
			LaunchApp();
		}

		public static void ForceScreenResizeEvent()
		{
			// The watcher is null under unit tests, and then this method does nothing.
			if (screenResizeWatcher != null)
			{
				screenResizeWatcher.ForceScreenResize = true;
			}
		}

		/// <summary>
		/// Fixtures must run before CreateModules, because CreateFixtureManager sets the fixtures
		/// field that CreateSaveArchive receives. The coroutine needs the lifecycle manager, which
		/// CreateModules creates if it is missing.
		/// </summary>
		private static void Initialize(TPArguments arguments)
		{
			RunFixtures(arguments);
			SetInitialUserProperties();
			CreateModules(arguments);

			CoroutineManager.StartCoroutine(InitializeModules());
		}

		private static void RunFixtures(TPArguments arguments)
		{
			FixtureManager fixtureManager = CreateFixtureManager(arguments);
			fixtureManager.RunFixtures();
		}

		/// <summary>
		/// Order: the modules shut down through the lifecycle manager first, then IsInitialized is
		/// cleared, then the instance manager shuts down. LaunchApp reverses the last step.
		/// </summary>
		private static void Shutdown()
		{
			lifecycleManager.ShutdownModules();
			IsInitialized = false;
			instanceManager.Shutdown();
		}

		internal static void OnScreenSizeChanged()
		{
			if (ScreenSizeChangedEvent != null)
			{
				ScreenSizeChangedEvent();
			}
		}

		/// <summary>
		/// Initializes the instance manager again before scene 0 is loaded, so that scene starts
		/// with a fresh instance manager.
		/// </summary>
		private static void LaunchApp()
		{
			instanceManager.Initialize();
			GoToInitializationScene();
		}

		private static void GoToInitializationScene()
		{
			SceneManager.LoadScene(0);
		}

		private static void InstantiateScreenResizeWatcher()
		{
			if (screenResizeWatcher != null)
			{
				return;
			}

			screenResizeWatcher = CreateMonobehavior<TPScreenResizeWatcher>();
		}

		private static void InstantiateLifecycleManager()
		{
			if (lifecycleManager != null)
			{
				return;
			}

			lifecycleManager = CreateMonobehavior<TalriDorLifecycleManager>();
		}

		private static void InstantiateInstanceManager()
		{
			instanceManager = new TPInstanceManager();
			instanceManager.Initialize();
		}

		/// <summary>
		/// DontDestroyOnLoad keeps the new object alive through the scene loads in LaunchApp and
		/// LoadFirstScene. The object is named after the component type.
		/// </summary>
		private static T CreateMonobehavior<T>() where T : Component
		{
			GameObject tempGO = new GameObject(typeof(T).Name);
			Object.DontDestroyOnLoad(tempGO);
			return tempGO.AddComponent<T>();
		}

		/// <summary>
		/// The order matters because later factories take earlier instances. Auth comes before
		/// cloud storage, login and push notifications. The save archive comes before local save
		/// and cloud save. The session comes before audio analytics and ads. Shop analytics comes
		/// before credits and IAP, and both of those come before the shop.
		/// </summary>
		private static void CreateModules(TPArguments arguments)
		{
			if (modulesCreated)
			{
				return;
			}

			// The static constructor skips creating the lifecycle manager under unit tests. This
			// creates it if it is still missing before any module registers.
			if (lifecycleManager == null)
			{
				InstantiateLifecycleManager();
			}

			CreateDLC();

			WebUtils webUtils = new WebUtils();

			appAnalytics = new AppAnalytics(SyriVik.Instance);
			IPrivacyPolicy privacyPolicy = CreatePrivacyPolicy(arguments.UserConsentSolver, webUtils);

			TPRemoteConfig remoteConfigHandler = CreateRemoteConfig();

			Session session = CreateSessionManager(appAnalytics);

			CreateAudioAnalyticsHandler(arguments, session);

			TPAuth authComponent = CreateAuth();

			ICloudStorage cloudStorage = CreateCloudStorage(authComponent);

			ISaveArchive saveArchive = CreateSaveArchive(arguments, fixtures);
			// One encoder instance is shared by local save and cloud save.
			SaveFileEncoder saveFileEncoder = new SaveFileEncoder();
			CreateLocalSave(saveArchive, saveFileEncoder);

			// Unlike most modules, cloud storage and cloud save are not passed to RegisterModule.
			CloudSaveServices cloudSaveServices = CreateCloudSave(arguments, cloudStorage, saveArchive, saveFileEncoder);

			CreateAudio(arguments);

			CreateRealWorldClocks();

			var socialAnalytics = new SocialAnalytics(SyriVik.Instance);

			ISocialNetwork socialNetwork = CreateSocial(socialAnalytics);

			CreateLogin(authComponent, socialNetwork, cloudSaveServices, socialAnalytics);

			CreateAds(session, arguments, privacyPolicy);

			IShopAnalytics shopAnalytics = CreateShopAnalytics();
			CreditManager creditsManager = CreateCredits(remoteConfigHandler,shopAnalytics );
			IIAPManagerComponent iapManager = CreateIAPManager(shopAnalytics);
			CreateShop(iapManager, creditsManager);
			// Registered with the lifecycle manager but not exposed through any property.
			CreatePushNotifications(authComponent);

			CreateRating(appAnalytics);


			modulesCreated = true;
		}

		/// <summary>
		/// Besides returning the analytics object, this stores it in the static
		/// TPProductProtected.shopAnalytics field for code that reaches it from there.
		/// </summary>
		private static IShopAnalytics CreateShopAnalytics()
		{
			var shopAnalytics = new ShopAnalytics(SyriVik.Instance);
			TPProductProtected.shopAnalytics = shopAnalytics;
			return shopAnalytics;
		}

		private static void CreateDLC()
		{
			var dlcManager = new DLCManager(TPObjectSerializer.Instance, new DLCAnalytics(SyriVik.Instance));
			lifecycleManager.RegisterModule(dlcManager);
			dlc = dlcManager;
		}

		private static void SetInitialUserProperties()
		{
			SetCreationDateUserProperty();
		}

		private static void SetCreationDateUserProperty()
		{
			// On the first run the prefs hold no date, so today's date is stored. Every later run
			// reuses the stored date.
			if (!TPPlayerPrefs.Instance.TryGet<DateTime>("tp_creation_date", out DateTime firstSessionDate))
			{
				firstSessionDate = DateTime.Today;
				TPPlayerPrefs.Instance.Set("tp_creation_date", firstSessionDate);
			}

			// Formatted as eight digits: year, month and day with no separators.
			string stringToSend = firstSessionDate.ToString("yyyyMMdd");
			FenleLix.Log("Creation date: " + stringToSend);
			SyriVik.Instance.SetUserProperty("creation_date", stringToSend);
		}

		private static IPrivacyPolicy CreatePrivacyPolicy(IUserConsentSolver userConsentSolver,
			IWebUtils webUtils)
		{
			FendaDex.PrivacyPolicy.PrivacyPolicy builder = new FendaDex.PrivacyPolicy.PrivacyPolicy(userConsentSolver,
				TPObjectSerializer.Instance,
				new PrivacyPolicyAnalytics(SyriVik.Instance), webUtils);
			PrivacyPolicy = builder;
			lifecycleManager.RegisterModule(builder);
			return builder;
		}

		private static void CreateLogin(IAuthProvider authProvider, ISocialNetwork socialNetwork,
			ICloudSaveServices cloudSaveServices, ISocialAnalytics socialAnalytics)
		{
			TPLogin builder = new TPLogin(authProvider, socialNetwork, cloudSaveServices, socialAnalytics);
			lifecycleManager.RegisterModule(builder);
			Login = builder;
		}

		private static TPRemoteConfig CreateRemoteConfig()
		{
			var _remoteConfigHandler = new TPRemoteConfig();
			lifecycleManager.RegisterModule(_remoteConfigHandler);
			remoteConfigHandler = _remoteConfigHandler;
			return _remoteConfigHandler;
		}

		private static Session CreateSessionManager(IAppAnalytics analytics)
		{
			Session session = FendaDex.App.SessionFactory.Create(1800,
			    analytics);
			lifecycleManager.RegisterModule(session);
			return session;
		}

		private static void CreateAudioAnalyticsHandler(TPArguments arguments, ISession session)
		{
			audioAnalyticsHandler =
				AudioAnalyticsHandlerFactory.Create(session, arguments.PlayerAudioConfigProvider, SyriVik.Instance);
			lifecycleManager.RegisterModule(audioAnalyticsHandler);
		}

		private static TPAuth CreateAuth()
		{
		    TPAuth authComponent = TPAuthFactory.Create();
			lifecycleManager.RegisterModule(authComponent);
			Auth = authComponent;
			return authComponent;
		}

		private static ICloudStorage CreateCloudStorage(IAuthProvider authComponent)
		{
		    CloudStorage =  CloudStorageFactory.Create(authComponent);
			return CloudStorage;
		}

		private static ISaveArchive CreateSaveArchive(TPArguments arguments, IFixtureVersionsProvider fixtureManager)
		{
			// The database file path from TPDB is passed to the archive alongside the game save
			// manager and the fixture versions.
			TPSaveArchive tpSaveArchive = TPSaveArchiveFactory.Create(arguments.GameSaveManager, fixtureManager,
				new[]
				{
					TPDB.Instance.DBPath,
				});
			lifecycleManager.RegisterModule(tpSaveArchive);

			// A restore shuts every module down, and LaunchApp then restarts from scene 0. Before
			// an archive is made, ForcePersist asks the lifecycle manager to persist module state.
			tpSaveArchive.SaveRestoring += Shutdown;
			tpSaveArchive.SaveRestored += LaunchApp;
			tpSaveArchive.ArchiveStarting += ForcePersist;



			return tpSaveArchive;
		}

		private static CloudSaveServices CreateCloudSave(TPArguments arguments, ICloudStorage cloudStorage,
			ISaveArchive saveArchive, ISaveFileEncoder saveFileEncoder)
		{
		    CloudSaveServices cloudSaveServices = CloudSaveFactory.Create(
				arguments.GameSaveManager, cloudStorage, saveArchive, saveFileEncoder);
			CloudSave = cloudSaveServices;
			return cloudSaveServices;
		}

		private static void CreateLocalSave(ISaveArchive saveArchive, ISaveFileEncoder saveFileEncoder)
		{
			TPLocalSave tpLocalSave = new TPLocalSave(saveArchive, saveFileEncoder, LOCAL_SAVE_FILE_PATH);
			lifecycleManager.RegisterModule(tpLocalSave);
			LocalSave = tpLocalSave;
		}

		private static void CreateAudio(TPArguments arguments)
		{
			TPAudio tpAudio = new TPAudio(arguments.PlayerAudioConfigProvider);
			lifecycleManager.RegisterModule(tpAudio);
			Audio = tpAudio;
		}

		private static void CreateRealWorldClocks()
		{
			TPRealWorldClocks tprwClocks = TPRealWorldClocks.Create();
			lifecycleManager.RegisterModule(tprwClocks);
			Clocks = tprwClocks;
		}

		private static ISocialNetwork CreateSocial(ISocialAnalytics socialAnalytics)
		{
			TPSocial social = TPSocialFactory.Create(socialAnalytics);
			lifecycleManager.RegisterModule(social);
			Social = social;
			return social;
		}

		private static void CreateAds(ISession session, TPArguments arguments, IPrivacyPolicy privacyPolicy)
		{
			TPAds ads = TPAdsFactory.Create(session, arguments, privacyPolicy);
			lifecycleManager.RegisterModule(ads);
			Ads = ads;
		}

		private static CreditManager CreateCredits(IRemoteConfig remoteConfig,IShopAnalytics shopAnalytics)
		{
			CreditManager creditsManager = new CreditManager(TPObjectSerializer.Instance, remoteConfig, FenviZo.Instance, shopAnalytics);
			lifecycleManager.RegisterModule(creditsManager);
			Credits = creditsManager;
			return creditsManager;
		}

		private static IIAPManagerComponent CreateIAPManager(IShopAnalytics shopAnalytics)
		{
			IIAPManagerComponent iapManager = IAPManagerFactory.Create(shopAnalytics);
			lifecycleManager.RegisterModule(iapManager);
			IAP = iapManager;
			return iapManager;
		}

		private static void CreateShop(IIAPManager iapManager, ICredits creditsManager)
		{
			ShopManager shop = ShopManager.Create(iapManager, creditsManager);
			lifecycleManager.RegisterModule(shop);
			Shop = shop;
		}

		private static void CreatePushNotifications(IAuthProvider authComponent)
		{
			TPPushNotifications pushNotifications = TPPushNotificationsFactory.Create(authComponent);
		    lifecycleManager.RegisterModule(pushNotifications);
		}

		private static void CreateRating(IAppAnalytics analytics)
		{
		    FendaDex.App.Rating rating = RatingFactory.Create(analytics);
		    lifecycleManager.RegisterModule(rating);
		    Rating = rating;
		}

		private static void ForcePersist()
		{
			lifecycleManager.ForcePersist();
		}

		/// <summary>
		/// IsInitialized turns true only after FinishInitialization has asked for the first scene.
		/// </summary>
		private static IEnumerator InitializeModules()
		{
			yield return lifecycleManager.InitializeModules();
			FinishInitialization();
			IsInitialized = true;
		}

		private static FixtureManager CreateFixtureManager(TPArguments arguments)
		{
			IFixturesProvider fixturesProvider = null;
			// With null arguments or no game provider, the factory receives a null provider.
			if (arguments != null && arguments.GameFixturesProvider != null)
			{
				fixturesProvider = arguments.GameFixturesProvider;
			}

			fixtures = FixtureManagerFactory.Create(fixturesProvider);

			return fixtures;
		}

        private static void PromiseOnUnhandledException(object sender, RSG.ExceptionEventArgs e)
        {
            FenleLix.LogError("[TalriDor] Unhandled promise exception:" + Environment.NewLine + e.Exception);
        }

		private static void FinishInitialization()
		{
			ActivateDebugTools();

			// Measured from the moment the public Initialize recorded startLoadingTime.
			var initializationTime = GetInitializationTime();
			FenleLix.LogColor("[TalriDor] initialization time = " + initializationTime, "#31ce3e");

			// The install event is sent only on an install, with the time taken to start up, and
			// once: a relaunch after a save restore is no new install.
			if (App.Install.IsInstall() && !installLogged)
			{
				installLogged = true;
				appAnalytics.LogInstall(WebUtils.GetInternetStatus(), false, GetInitializationTime());
			}

			LoadFirstScene();
		}

		private static void ActivateDebugTools()
		{
			// The debug canvas is created only when the build info enables debug tools.
			if (TPBuildInfo.GetBuildInfo().debugTools)
			{
				FenleLixTools.InstantiateTPCanvas(InstanceManager);
			}
		}

		private static TimeSpan GetInitializationTime()
		{
			return DateTime.Now.TimeOfDay - startLoadingTime;
		}

		private static void LoadFirstScene()
		{
			// Loads build index 1 through the loading screen manager.
			TPLoadingScreenManager.LoadScene(1, null, 0f);
		}


	}
}
