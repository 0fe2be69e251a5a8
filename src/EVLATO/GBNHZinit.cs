/*
 * Loads ad timing settings and remote configuration at startup, and serves them to the rest of the
 * game through static getters. Awake seeds the static dataAds table from the inspector array
 * adFields, records per-scene interval flags in PlayerPrefs, then requests one or two cloud books.
 * MainParamsLoaded and AdsDataLoaded each end by calling CheckAllLoaded, which counts down
 * loadCount and notifies listeners once every requested book has answered. The ads book may
 * overwrite ad entries and feeds several other managers from its named sheets. The main book sets
 * the crosspromo and YouTube flags for the running bundle and starts Heyzap.
 */
using EVLATO.LANRIDORCloud;
using BraroLia;
using BraroLia.Localization;
using BraroLia.LANRIDORShop;
using Heyzap;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EVLATO
{
    /// <summary>
    /// Most state is static, so a second instance's Awake clears and reseeds the shared table and
    /// restarts loading.
    /// </summary>
    public class GBNHZinit : MonoBehaviour
    {

        /// <summary>
        /// One ad event's settings, looked up by name in dataAds and read as rows of the cloud
        /// sheet "ads"; delayBetweenLastAd is left at zero in every default entry.
        /// </summary>
        [Serializable]
        private struct FieldAds
        {
            public string name;
            public int rate;
            public float delay;
            public float delayBetweenLastAd;
        }

        /// <summary>
        /// One row of the "mainparams" sheet: id is compared with the app's bundle identifier, and
        /// a nonzero youtube or crosspromo turns the matching flag on.
        /// </summary>
        [Serializable]
        private struct MainParams
        {
            public string id;
            public int youtube;
            public int crosspromo;
        }

        /// <summary>
        /// Per-scene flags; the position in the array is used as the scene index in the PlayerPrefs
        /// keys written in Awake.
        /// </summary>
        [Serializable]
        struct ScenesInterval
        {
            public bool haveInterval;
            public bool haveUniqueIntervalTime;
        }

        [SerializeField]
        ScenesInterval[] sceneIndexesWithInterval;

        /// <summary>
        /// Static defaults that mirror adFields, so the getters can answer before any Awake runs;
        /// Awake clears and refills it from adFields, and the ads sheet can overwrite entries after
        /// that.
        /// </summary>
        static Dictionary<string, FieldAds> dataAds = new Dictionary<string, FieldAds>
    {
        {"interval", new FieldAds { name = "interval", rate = 0, delay = 180 }},
        {"startgame", new FieldAds { name = "startgame", rate = 0, delay = 0 }},
        {"pause", new FieldAds { name = "pause", rate = 3, delay = 0 }},
        {"lose", new FieldAds { name = "lose", rate = 0, delay = 0 }},
        {"win", new FieldAds { name = "win", rate = 0, delay = 0 }},
        {"shop", new FieldAds { name = "shop", rate = 0, delay = 0 }},
        {"reward1", new FieldAds { name = "reward1", rate = 1, delay = 0 }},
        {"upgrade", new FieldAds { name = "upgrade", rate = 3, delay = 3.5f }},
        {"buyloc", new FieldAds { name = "buyloc", rate = 0, delay = 0 }},
        {"buyitem", new FieldAds { name = "buyitem", rate = 0, delay = 0 }},
        {"reward2", new FieldAds { name = "reward2", rate = 0, delay = 0 }},
        {"reward3", new FieldAds { name = "reward3", rate = 0, delay = 0 }},
        {"entermap", new FieldAds { name = "entermap", rate = 0, delay = 0 }},
        {"levelup", new FieldAds { name = "levelup", rate = 0, delay = 0 }},
        {"missiontrigger1", new FieldAds { name = "missiontrigger1", rate = 0, delay = 0 }},
        {"missiontrigger2", new FieldAds { name = "missiontrigger2", rate = 0, delay = 0 }},
        {"missiontrigger3", new FieldAds { name = "missiontrigger3", rate = 0, delay = 0 }}
    };

        /// <summary>
        /// Set only from a matching mainparams row; they stay false when the bundle is not listed
        /// or the fetch fails.
        /// </summary>
        static bool hasYoutube = false;
        static bool hasCrosspromo = false;
        /// <summary>
        /// _isLoaded turns true when the main book answers, even if the ads book is still pending,
        /// and isSuccess holds only the main book's result.
        /// </summary>
        static bool _isLoaded = false;
        static bool isSuccess = false;
        /// <summary>
        /// Number of cloud books still awaited: 1 for the main book alone, 2 when the ads book is
        /// also requested.
        /// </summary>
        static int loadCount = 0;

        /// <summary>
        /// Inspector copy of the ad table; Awake loads dataAds from it, and UpdateAdsData writes
        /// cloud rows back into it.
        /// </summary>
        [SerializeField]
        FieldAds[] adFields =
        {
        new FieldAds       { name = "interval"     , rate = 0  , delay = 180 },
        new FieldAds       { name = "startgame"    , rate = 0  , delay = 0   },
        new FieldAds       { name = "pause"        , rate = 3  , delay = 0   },
        new FieldAds       { name = "lose"         , rate = 0  , delay = 0   },
        new FieldAds       { name = "win"          , rate = 0  , delay = 0   },
        new FieldAds       { name = "shop"         , rate = 0  , delay = 0   },
        new FieldAds       { name = "reward1"      , rate = 1  , delay = 0   },
        new FieldAds       { name = "upgrade"      , rate = 3  , delay = 3.5f   },
        new FieldAds       { name = "buyloc"       , rate = 0  , delay = 0   },
        new FieldAds       { name = "buyitem"      , rate = 0  , delay = 0   },
        new FieldAds       { name = "reward2"      , rate = 0  , delay = 0   },
        new FieldAds       { name = "reward3"      , rate = 0  , delay = 0   },
        new FieldAds       { name = "entermap"     , rate = 0  , delay = 0   },
        new FieldAds       { name = "levelup"      , rate = 0  , delay = 0   },
        new FieldAds       { name = "missiontrigger1"   , rate = 0  , delay = 0     },
        new FieldAds       { name = "missiontrigger2"   , rate = 0  , delay = 0     },
        new FieldAds       { name = "missiontrigger3"   , rate = 0  , delay = 0     }
        };

        string cloudId = "YOUR_CLOUD_SHEET_ID";

        [SerializeField]
        bool testAds;

        [SerializeField]
        bool useCloudAds;

        [SerializeField]
        private string cloudAdsId = string.Empty;

        /// <summary>
        /// Shared across instances; OnDestroy clears it entirely, which drops listeners added by
        /// any caller.
        /// </summary>
        static Action<bool> cbOnLoad;

        [SerializeField]
        public GameObject globalManagerPrefab;

        public static bool isLoaded
        {
            get { return _isLoaded; }
        }

        /// <summary>
        /// When loading has already finished, the callback runs at once with isSuccess and is still
        /// subscribed. It then runs again on a later CheckAllLoaded, for example when the ads book
        /// arrives after the main one, or when a new instance reloads.
        /// </summary>
        public static void AddOnLoadListener(Action<bool> callback)
        {
            if (_isLoaded)
            {
                callback(isSuccess);
            }
            cbOnLoad += callback;
        }

        public static void RemoveOnLoadListener(Action<bool> callback)
        {
            cbOnLoad -= callback;
        }

        /// <summary>
        /// Logs unknown names as an error and returns false, so the getters below return 0 instead
        /// of throwing KeyNotFoundException.
        /// </summary>
        static bool CheckValid(string name)
        {
            if (!dataAds.ContainsKey(name))
            {
                Debug.LogError("В таблице рекламы НЕТ события с именем \"" + name + "\"");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Merges cloud rows into both tables by name. Example: a row named pause with rate 5
        /// replaces the pause entry in dataAds and at its existing position in adFields, while a
        /// row with a new name is added to dataAds and appended to adFields. A null array leaves
        /// both tables unchanged, and with duplicate names in data the last row wins.
        /// </summary>
        void UpdateAdsData(FieldAds[] data)
        {
            List<FieldAds> currentList = adFields.ToList();
            if (data != null)
            {
                foreach (FieldAds ad in data)
                {
                    dataAds[ad.name] = ad;
                    int index = currentList.FindIndex(x => x.name == ad.name);
                    if (index >= 0)
                    {
                        currentList[index] = ad;
                    }
                    else
                    {
                        currentList.Add(ad);
                    }
                }
                adFields = currentList.ToArray();
            }
        }

        void Awake()
        {
            InitGlobalManager();

            // Clearing first drops the static defaults, so names absent from adFields become
            // unknown to the getters.
            dataAds.Clear();
            for (int i = 0; i < adFields.Length; i++)
            {
                dataAds[adFields[i].name] = adFields[i];
            }

            // Example: with three entries where only entry 1 has haveInterval and no unique time,
            // this writes sceneInterval0=0, sceneInterval1=1, sceneOwnInterval1=0 and
            // sceneInterval2=0. The sceneOwnInterval keys for scenes without an interval keep
            // whatever value they had before.
            for(int i = 0; i < sceneIndexesWithInterval.Length; i++)
            {
                if(sceneIndexesWithInterval[i].haveInterval == true)
                {
                    PlayerPrefs.SetInt("sceneInterval" + i, 1);

                    if (sceneIndexesWithInterval[i].haveUniqueIntervalTime == true)
                    {
                        PlayerPrefs.SetInt("sceneOwnInterval" + i, 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("sceneOwnInterval" + i, 0);
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("sceneInterval" + i, 0);
                }
            }

            // Reset before fetching so isLoaded reports false until the main book answers again.
            _isLoaded = false;
            LANRIDORCloud.LANRIDORCloud.Init();
            loadCount = 1;
            LANRIDORCloud.LANRIDORCloud.FetchBook(cloudId, MainParamsLoaded);
            // The ads book is requested only when useCloudAds is on and cloudAdsId is not empty;
            // otherwise the main book alone completes loading.
            if (useCloudAds && cloudAdsId.Length > 0)
            {
                loadCount = 2;
                LANRIDORCloud.LANRIDORCloud.FetchBook(cloudAdsId, AdsDataLoaded);
            }
        }

        /// <summary>
        /// Looks up an object by the exact name LANRIDORGlobalManager and instantiates
        /// globalManagerPrefab only when none is found.
        /// </summary>
        private void InitGlobalManager()
        {
            GameObject globalManager = GameObject.Find("LANRIDORGlobalManager");
            
            if (globalManager == null)
            {
                globalManager = Instantiate(globalManagerPrefab);
            }
        }

        /// <summary>
        /// Uninitialises the cloud service and drops every load listener, including ones registered
        /// by other objects.
        /// </summary>
        void OnDestroy()
        {
            LANRIDORCloud.LANRIDORCloud.Uninit();
            cbOnLoad = null;
        }

        /// <summary>
        /// Called once for each answered book, whether it succeeded or not. Listeners and the
        /// CLOUD_LOADED event fire when the count reaches zero: with two books that happens on the
        /// second answer, in either order, and the value passed is always the main book's result.
        /// </summary>
        void CheckAllLoaded()
        {
            loadCount--;
            if (loadCount <= 0 && cbOnLoad != null)
            {
                cbOnLoad(isSuccess);
            }
            if (loadCount <= 0)
            {
                LANRIDOREventManager.TriggerEvent(LANRIDOREvent.CLOUD_LOADED);
            }
        }

        /// <summary>
        /// Skips the sheets when the fetch failed or the id is not cloudAdsId, but still counts the
        /// answer so that loading can finish.
        /// </summary>
        void AdsDataLoaded(string id, bool success)
        {
            if (success == true && id == cloudAdsId)
            {
                // Each sheet is handled on its own: a missing one is logged and its consumer
                // skipped, and the remaining sheets are still read. Sheets from ads through
                // shop_characters only warn; the later game-data sheets log errors.
                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "ads"))
                {
                    FieldAds[] adsData = LANRIDORCloud.LANRIDORCloud.ReadSheet<FieldAds>(cloudAdsId, "ads");
                    UpdateAdsData(adsData);
                    Debug.Log("<b><color=blue>Таблица рекламы загружена</color></b>");
                }
                else
                {
                    Debug.LogWarning("Лист \"ads\" не найден. Использованы локальные переметры");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "localization"))
                {
                    // id equals cloudAdsId here because of the check above, so reading by id or by
                    // cloudAdsId picks the same book.
                    LANRIDORLocalization.Instance.Init(LANRIDORCloud.LANRIDORCloud.ReadSheetTable<string>(id, "localization", string.Empty));
                }
                else
                {
                    Debug.LogWarning("Лист \"localization\" не найден. LANRIDORLocalization не инициализирован");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "vars"))
                {
                    LANRIDORVariables.Instance.SetVariables(LANRIDORCloud.LANRIDORCloud.ReadSheet<CustomVariables>(id, "vars"));
                }
                else
                {
                    Debug.LogWarning("Лист \"vars\" не найден. LANRIDORVariables не инициализирован");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "shop_items"))
                {
                    LANRIDORShopBalance.Instance.InitItemsBalance(LANRIDORCloud.LANRIDORCloud.ReadSheet<ItemBalanceSerialized>(id, "shop_items"));
                }
                else
                {
                    Debug.LogWarning("Лист \"shop_items\" не найден. Items Shop не инициализирован");
                }

                // Skills and characters are set up only when both sheets exist; if either is
                // missing, neither is read.
                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "shop_skills") && LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "shop_characters"))
                {
                    LANRIDORShopBalance.Instance.InitSkillsBalance(LANRIDORCloud.LANRIDORCloud.ReadSheetTable<int>(id, "shop_skills", 0));
                    LANRIDORShopBalance.Instance.InitCharactersBalance(LANRIDORCloud.LANRIDORCloud.ReadSheetTable<int>(id, "shop_characters", 0));
                }
                else
                {
                    Debug.LogWarning("Лист \"shop_skills\" или \"shop_characters\" не найден. Skills Shop не инициализирован");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "resource_setup"))
                {
                    ResourceSetup[] resourceSetupData = LANRIDORCloud.LANRIDORCloud.ReadSheet<ResourceSetup>(id, "resource_setup");
                    ResourcesManager.Instance.ParseResourceSetup(resourceSetupData);
                }
                else
                {
                    Debug.LogError("Лист \"resource_setup\" не найден.");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "stats_price"))
                {
                    StatsPriceSetup[] statsPriceData = LANRIDORCloud.LANRIDORCloud.ReadSheet<StatsPriceSetup>(id, "stats_price");
                    FightersManager.Instance.ParseStatsPriceSetup(statsPriceData);
                }
                else
                {
                    Debug.LogError("Лист \"stats_price\" не найден.");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "locations_price"))
                {
                    LocationsPriceSetup[] locationPriceData = LANRIDORCloud.LANRIDORCloud.ReadSheet<LocationsPriceSetup>(id, "locations_price");
                    LocationsManager.Instance.ParseLocationsPriceSetup(locationPriceData);
                }
                else
                {
                    Debug.LogError("Лист \"locations_price\" не найден.");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "fighters_price"))
                {
                    FightersPriceSetup[] fightersPriceData = LANRIDORCloud.LANRIDORCloud.ReadSheet<FightersPriceSetup>(id, "fighters_price");
                    FightersManager.Instance.ParseFightersPriceSetup(fightersPriceData);
                }
                else
                {
                    Debug.LogError("Лист \"fighters_price\" не найден.");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "fighters_desc"))
                {
                    FightersDescriptionSetup[] fightersDescData = LANRIDORCloud.LANRIDORCloud.ReadSheet<FightersDescriptionSetup>(id, "fighters_desc");
                    FightersManager.Instance.ParseFightersDescriptionSetup(fightersDescData);
                }
                else
                {
                    Debug.LogError("Лист \"fighters_desc\" не найден.");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "money_setup"))
                {
                    MoneySetup[] moneySetupData = LANRIDORCloud.LANRIDORCloud.ReadSheet<MoneySetup>(id, "money_setup");
                    MainManager.Instance.ParseMoneySetup(moneySetupData);
                }
                else
                {
                    Debug.LogError("Лист \"money_setup\" не найден.");
                }

                if (LANRIDORCloud.LANRIDORCloud.HasSheet(cloudAdsId, "ai_setup"))
                {
                    AiTableSetup[] aiSetupData = LANRIDORCloud.LANRIDORCloud.ReadSheet<AiTableSetup>(id, "ai_setup");
                    AiSetupSelector.Instance.OverrideSetupsFromTable(aiSetupData);
                }
                else
                {
                    Debug.LogError("Лист \"ai_setup\" не найден.");
                }
            }
            CheckAllLoaded();
        }

        void MainParamsLoaded(string id, bool success)
        {
            if (success == true)
            {
                bool bundleFound = false;
                // Only the first row whose id equals Application.bundleIdentifier is used; with no
                // match the flags keep their earlier values and an error is logged.
                MainParams[] data = LANRIDORCloud.LANRIDORCloud.ReadSheet<MainParams>(cloudId, "mainparams");
                if (data != null)
                {
                    foreach (MainParams main in data)
                    {
                        if (string.Compare(main.id, Application.bundleIdentifier) == 0)
                        {
                            hasYoutube = main.youtube != 0;
                            hasCrosspromo = main.crosspromo != 0;
                            Debug.Log("<b><color=blue>Таблица кнопок Crosspromo и Youtube загружена</color></b>");
                            bundleFound = true;
                            break;
                        }
                    }
                }

                if (!bundleFound)
                {
                    Debug.LogError("Bundle " + Application.bundleIdentifier + " не найден в таблице");
                }
            }
            else
            {
                Debug.LogError("Не удалось загрузить данные о кнопках Crosspromo и Youtube");
            }

            // isSuccess records whether the fetch succeeded, not whether the bundle was found, so
            // a book without this app still reports success. Button state is refreshed only after
            // the flags are set and listeners have been told.
            isSuccess = success;
            _isLoaded = true;
            CheckAllLoaded();
            GBNHZshow.Instance.UpdateButtonsState();

            //Init ADS service
            if (IsAdsEnabled() == true)
            {
                // IsAdsEnabled returns true unconditionally, so Heyzap starts on every main-book
                // answer, including failed fetches; with testAds on, the mediation test suite
                // opens as well.
                HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
                Debug.Log("Init Heyzap");
                if (testAds == true)
                {
                    HeyzapAds.ShowMediationTestSuite();
                }
            }
        }

        public static bool IsAdsEnabled()
        {
            return true;
        }

        /// <summary>
        /// Crosspromo needs both the sheet flag and ads being enabled, while YouTube depends on its
        /// flag alone.
        /// </summary>
        public static bool IsCrosspromoEnabled()
        {
            return hasCrosspromo && IsAdsEnabled();
        }

        public static bool IsYoutubeEnabled()
        {
            return hasYoutube;
        }

        /// <summary>
        /// Unknown names yield 0 after CheckValid logs them; GetDelay and GetDelayBetweenLastAd
        /// behave the same way.
        /// </summary>
        public static int GetRate(string name)
        {
            return (!CheckValid(name)) ? 0 : dataAds[name].rate;
        }

        public static float GetDelay(string name)
        {
            return (!CheckValid(name)) ? 0 : dataAds[name].delay;
        }

        public static float GetDelayBetweenLastAd(string name)
        {
            return (!CheckValid(name)) ? 0 : dataAds[name].delayBetweenLastAd;
        }
    }
}
