using UnityEngine;
using MelveLor;

/// <summary>
/// Static bridge from game analytics events to the native tracker. A TYPE_DEVICE of 1 routes to
/// HookPlugin and 0 routes to BrarolinAndroidPlugin. Any other value sends nothing and logs no
/// failure. Plugin exceptions are caught and logged, so callers never see a tracking failure.
/// </summary>
public class BraroLinAnalytics {
    /// <summary>
    /// Tracks whether a session start has been sent since the last session end, so
    /// endSessionTracking can skip an unmatched end. It is static and shared by every caller in the
    /// process.
    /// </summary>
    private static bool m_bInSession = false;

    public static void StartGoPlayTracker(string currency) {
        Debug.Log("StartGoPlayTracker - currency: "  + currency);
        // Each call reads TYPE_DEVICE again, so the device type must be set before the first
        // tracking call.
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                // iOS needs the game and app identifiers from MelveLor.Instance plus a fixed true
                // flag, while Android takes only the currency.
                HookPlugin.initGoPayHooBridge(MelveLor.MelveLor.Instance.Game_ID, MelveLor.MelveLor.Instance.AppId_iOS, MelveLor.MelveLor.Instance.App_ID, MelveLor.MelveLor.Instance.App_Name, currency, true, MelveLor.MelveLor.Instance.VersionIOS);
            } catch (System.Exception) {
                Debug.Log("fail - StartGoPlayTracker: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if(MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.startGoPlayUnityBridgeWithTracker(currency);
            } catch (System.Exception) {
                Debug.Log("fail - StartGoPlayTracker: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Ikona Login slouží pro trackování přihlášení uživatele v mobilním prohlížeči/aplikaci.
    /// Označuje dokončení procesu přihlášení uživatele do mobilného prohlížeče/aplikace.
    /// </summary>
    public static void loginTracking(string username) {
        // A null username returns before logging, so nothing is sent or logged. An empty string is
        // still forwarded.
        if (username == null) { return; }
        Debug.Log("loginTracking: " + username);
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackLogin(username);
            } catch (System.Exception) {
                Debug.Log("fail - loginTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.loginTracking(username);
            } catch (System.Exception) {
                Debug.Log("fail - loginTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }
    
    public static void registrationTracking(string username, string countryCode) {
        // There is no null guard here, unlike loginTracking. Concatenating null is allowed in C#,
        // so nulls reach the plugins unchanged.
        Debug.Log("registrationTracking" + username + " - " + countryCode);
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackRegistrationCompletes(username, countryCode);
            } catch (System.Exception) {
                Debug.Log("fail - registrationTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.registrationTracking(username, countryCode);
            } catch (System.Exception) {
                Debug.Log("fail - registrationTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Tracking dobou od startu do dokončení výukového bloku/procesu.
    ///
    /// TUTORIAL_COMPLETES - Ikona Tutorial Complete (dokončení výukového bloku/procesu) slouží pro tracking doby od startu do dokončení výukového bloku/procesu.
	/// Tracking se iniciuje ikonou Tutorial Starts.
    /// </summary>
    public static void startTutorialCompleteTracking() {
        Debug.Log("startTutorialCompleteTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                // On iOS this maps to trackTutorialStarts. Pair it with
                // endTutorialCompleteTracking so the plugins can measure the interval.
                HookPlugin.trackTutorialStarts();
            } catch (System.Exception) {
                Debug.Log("fail - startTutorialCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.startTutorialCompleteTracking();
            } catch (System.Exception) {
                Debug.Log("fail - startTutorialCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Tracking dobou od startu do dokončení výukového bloku/procesu.
    ///
    /// TUTORIAL_COMPLETES - Ikona Tutorial Complete (dokončení výukového bloku/procesu) slouží pro tracking doby od startu do dokončení výukového bloku/procesu.
    /// Tracking se iniciuje ikonou Tutorial Starts.
    /// </summary>
    public static void endTutorialCompleteTracking() {
        Debug.Log("endTutorialCompleteTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackTutorialCompletes();
            } catch (System.Exception) {
                Debug.Log("fail - endTutorialCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.endTutorialCompleteTracking();
            } catch (System.Exception) {
                Debug.Log("fail - endTutorialCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Ikona Pause Game slouží pro trackování pauzy hry.
    /// PAUSE_GAME - Označuje událost pozastavení hry/přerušení hry uživatelem.
    /// </summary>
    public static void pauseGameTracking() {
        Debug.Log("pauseGameTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackPauseGame();
            } catch (System.Exception) {
                Debug.Log("fail - pauseGameTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.pauseGameTracking();
            } catch (System.Exception) {
                Debug.Log("fail - pauseGameTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }
    
    /// <summary>
    /// Tracking doby od startu levelu do konce levelu.
    /// Prvně je nutné uživateli nastartovat level, poté teprve lze úspěšně ukončit aktuálně rozehraný level.
    ///
    /// LEVEL_STARTS - Vyvolá se v momentě, kdy uživatel startuje daný level. Používá se s parametrem LEVEL_COMPLETES.
    /// </summary>
    /// <param name="levelName">Nazev hry nebo levelu</param>
    /// <param name="levelNumber">Číslo hry nebo levelu</param>
    public static void levelStartTracking(string levelName, int levelNumber) {
        // The log line omits levelName and levelNumber, so they appear only in the plugin call.
        Debug.Log("levelStartTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackLevelStarts(levelName, levelNumber);
            } catch (System.Exception) {
                Debug.Log("fail - levelStartTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.levelStartTracking(levelName, levelNumber);
            } catch (System.Exception) {
                Debug.Log("fail - levelStartTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Tracking doby od startu levelu do konce levelu.
    /// Prvně je nutné uživateli nastartovat level, poté teprve lze úspěšně ukončit aktuálně rozehraný level.
    ///
    /// LEVEL_COMPLETES - Vyvolá se v momentě, kdy uživatel ukončí daný level. Používá se s parametrem LEVEL_STARTS.
    /// </summary>
    public static void levelCompleteTracking() {
        Debug.Log("levelCompleteTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                // This event carries no level data. Only levelStartTracking sends the name and
                // number.
                HookPlugin.trackLevelCompletes();
            } catch (System.Exception) {
                Debug.Log("fail - levelCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.levelCompleteTracking();
            } catch (System.Exception) {
                Debug.Log("fail - levelCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Volat při dosažení achievementu
    ///
    /// ACHIEVEMENTS_COMPLETES - Ikona Achievements Complete slouží pro trakcing plnění cílů v rámci hry a slouží jako log, kdy uživatel splnil daný cíl v rámci hry.
    /// </summary>
    public static void achievementCompleteTracking(string achievementName, string achievementReward) {
        Debug.Log("achievementCompleteTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackAchievementCompletes(achievementName, achievementReward);
            } catch (System.Exception) {
                Debug.Log("fail - achievementCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.achievementCompleteTracking(achievementName, achievementReward);
            } catch (System.Exception) {
                Debug.Log("fail - achievementCompleteTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Ikona Session Started slouží pro tracking začátku mobilní hry prohlížeči/aplikaci.
    /// Da se volat při startu SCR nebo logovaní 
    /// </summary>
    public static void startSessionTracking() {
        Debug.Log("startSessionTracking");
        // The flag is set before the plugin call and stays set even if the plugin throws. An end
        // can then still be sent. Repeated starts are not guarded and each one is forwarded.
        m_bInSession = true;
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackSessionStarts();
            } catch (System.Exception) {
                Debug.Log("fail - startSessionTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.startSessionTracking();
            } catch (System.Exception) {
                Debug.Log("fail - startSessionTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Ikona Session Ended slouží pro tracking ukončení mobilní hry v mobilním prohlížeči/aplikaci.
    /// Da se volat při KEY END nebo logout
    /// </summary>
    public static void endSessionTracking() {
        // An end with no start, or a second end, returns silently without logging.
        if (!m_bInSession) { return; }
        // The flag is cleared before the plugin call, so a failed end is not retried by calling
        // again.
        m_bInSession = false;
        Debug.Log("endSessionTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                HookPlugin.trackSessionEnds();
            } catch (System.Exception) {
                Debug.Log("fail - endSessionTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                BrarolinAndroidPlugin.endSessionTracking();
            } catch (System.Exception) {
                Debug.Log("fail - endSessionTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    /// <summary>
    /// Při nákupu zavolat pro tracking
    /// </summary>
    public static void purchaseTracking(Exchange ex)
    {
        purchaseTracking(
            ex.TransactionId.ToString(),
            ex.ExchangeType.ToString(),
            ex.ExchangeOptionIdentifier.ToString(),
            System.Convert.ToDouble(ex.GoPlayTokenValue),
            ex.Quantity,
            ex.IsFree,
            string.Empty
          );
    }

    /// <summary>
    /// Volat při nákupu
    ///
    /// Ikona In-app Purchase (nákup předmětu pro mobil hru) slouží jako log předmětu koupeného v rámci mobilní hry v mobilním prohlížeči/mobilní aplikaci.
    /// </summary>
    /// <param name="transaction_id">Transaction ID z ukázky vratit ExchangeID</param>
    /// <param name="exchange_option_type">Typ směnné možnosti.</param>
    /// <param name="exchange_option_identifier">Identifikátor směnné možnosti.</param>
    /// <param name="goplay_token_value">Výše peněžního obnosu - GoPlay token / JSON RecieptPackageBrarolin</param>
    /// <param name="quantity">Počet nakoupených/zakoupených GoPlay tokenů.</param>
    /// <param name="is_free">Určuje zda uživatel daný GoPlay token zakoupil v aplikaci nebo jej obdržel zdarma/z jiného vlastního zdroje. false Zakoupil. true Obdržel zdarma v aplikaci/Získal zdarma/Z jiného vlastního zdroje.</param>
    public static void purchaseTracking(string transaction_id, string exchange_option_type, string exchange_option_identifier, double goplay_token_value, int quantity, bool is_free, string segregation) {
        Debug.Log("purchaseTracking");
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                // iOS takes segregation as the fourth argument, before the token value. Keep this
                // order in step with the HookPlugin signature.
                HookPlugin.purchaseTracking(transaction_id, exchange_option_type, exchange_option_identifier, segregation, goplay_token_value, quantity, is_free);
            } catch (System.Exception) {
                Debug.Log("fail - purchaseTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                // Android takes segregation last. Keep this order in step with the
                // BrarolinAndroidPlugin signature.
                BrarolinAndroidPlugin.purchaseTracking(transaction_id, exchange_option_type, exchange_option_identifier, goplay_token_value, quantity, is_free, segregation);
            } catch (System.Exception) {
                Debug.Log("fail - purchaseTracking: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
    }

    public static void trackEnterScreen(string screenName) {
    }

    public static string getCurrentCountryCode() {
        Debug.Log("getCurrentCountryCode");
        // The default is the empty string, returned for an unknown device type or a plugin
        // failure.
        string _countryCode = string.Empty;
        if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1) {
            try {
                _countryCode = HookPlugin.getCurrentCountryCode();
            } catch (System.Exception) {
                Debug.Log("fail - getCurrentCountryCode: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        } else if (MelveLor.MelveLor.Instance.TYPE_DEVICE == 0) {
            try {
                _countryCode = BrarolinAndroidPlugin.getCurrentCountryCode();
            } catch (System.Exception) {
                Debug.Log("fail - getCurrentCountryCode: " + (MelveLor.MelveLor.Instance.TYPE_DEVICE == 1 ? "IOS" : "Android"));
            }
        }
        // Callers cannot tell a failed lookup from an empty code returned by a plugin, so treat an
        // empty result as unknown.
        return _countryCode;
    }
}
