/*
 * Sends one game event to several analytics backends. LogEvent writes an optional debug line, then
 * hands the event in turn to the Google Analytics, Firebase and Unity Analytics methods. Each
 * backend method maps the AnalyticsEvents value to its own shape: a category and action for Google
 * Analytics, and an event name with a parameter dictionary for Unity Analytics. LogScreen messages
 * get the GetGameMode suffix before any backend sees them. LevelComplete messages are parsed into
 * typed Unity parameters.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

namespace FenveFen
{
    public static class AnalyticsManager
    {
        const int event_name_limit = 40;

        /// <summary>
        /// The suffix is appended before the backends are called, so all of them log the same
        /// screen name.
        /// </summary>
        public static void LogEvent(AnalyticsEvents _event, string _message = "")
        {
            if (_event == AnalyticsEvents.LogScreen)
            {
                _message += GetGameMode();
            }

            // Printed only when the project setting analytics_manager_debug is on; see LogMessage.
            LogMessage("LogEvent ( " + _event + ", " + _message + " )");

            LogGoogleAnalyticsEvent(_event, _message);
            LogFirebaseEvent(_event, _message);
            LogUnityEvent(_event, _message);
        }

        /// <summary>
        /// Does nothing while GoogleAnalytics.Instance is null. LogScreen is sent as a screen view
        /// and leaves the category null, so no event follows it. Enum values without a case also
        /// leave the category null and send nothing.
        /// </summary>
        static void LogGoogleAnalyticsEvent(AnalyticsEvents _event, string _message)
        {
            if (GoogleAnalytics.Instance != null)
            {
                string event_category = null;
                string event_action = null;

                // Every Google Analytics event is sent with an empty label and a value of 0.
                string event_label = String.Empty;
                int event_val = 0;
                switch (_event)
                {
                    //screens
                    case AnalyticsEvents.LogScreen:
                        {
                            GoogleAnalytics.Instance.LogScreen(_message);
                        }
                        break;
                    // events
                    case AnalyticsEvents.Custom:
                        {
                            // The action is the message itself, so a Custom event with an empty
                            // message fails the check further down and is not sent to Google
                            // Analytics.
                            event_category = _event.ToString();
                            event_action = _message;
                        }
                        break;
                    // game
                    case AnalyticsEvents.StartApplication:
                    case AnalyticsEvents.CloseApplication:
                        {
                            event_category = _event.ToString();
                            event_action = _event.ToString();
                        }
                        break;
                    case AnalyticsEvents.BannerClicked:
                        {
                            event_category = "AdMob Clicks";
                            event_action = "Banner clicked";
                        }
                        break;
                    case AnalyticsEvents.InterstitialClicked:
                        {
                            event_category = "AdMob Clicks";
                            event_action = "Interstitial clicked";
                        }
                        break;
                    //promo
                    case AnalyticsEvents.OpenPub:
                        {
                            event_category = "Promo";
                            // Produces, for example, the action "OpenURL <platform name from
                            // PromoPlugin>: MoreGames", and ignores _message.
                            event_action = "OpenURL " + PromoPlugin.ServiceUtils.GetPlatformName(-1) + ": " + "MoreGames";
                        }
                        break;
                    case AnalyticsEvents.OpenPromo:
                        {
                            event_category = "Promo";
                            event_action = "OpenURL " + PromoPlugin.ServiceUtils.GetPlatformName(-1) + ": " + _message;
                        }
                        break;

                    // neatempro
                    case AnalyticsEvents.NeatPlugError:
                        {
                            event_category = "Ads";
                            event_action = "NeatPlugError: " + _message;
                        }
                        break;

                    // homeads
                    case AnalyticsEvents.HomeAdsError:
                        {
                            event_category = "Ads";
                            event_action = "HomeAdsError: " + _message;
                        }
                        break;
                    //level
                    case AnalyticsEvents.LevelComplete:
                        {
                            event_category = _event.ToString();
                            event_action = _message;
                        }
                        break;
                }

                // Both parts must be non-empty. A LevelComplete event with an empty message is
                // skipped here but still reaches Unity Analytics with no parameters.
                if (!String.IsNullOrEmpty(event_category) && !String.IsNullOrEmpty(event_action))
                {
                    GoogleAnalytics.Instance.LogEvent(event_category, event_action, event_label, event_val);
                }
            }
        }

        static void LogFirebaseEvent(AnalyticsEvents _event, string _message)
        {
        }

        /// <summary>
        /// Builds an event name and a parameter dictionary for each case, then sends them through
        /// Analytics.CustomEvent. For example, LogScreen with "Menu" is sent as "LogScreen" with
        /// {screen: "Menu"}.
        /// </summary>
        static void LogUnityEvent(AnalyticsEvents _event, string _message)
        {
            Dictionary<string,object> event_parameters = new Dictionary<string,object>();
            string event_category = null;
            switch (_event)
            {
                //screens
                case AnalyticsEvents.LogScreen:
                    {
                        event_category = AnalyticsEvents.LogScreen.ToString();
                        event_parameters.Add("screen", _message);
                    }
                    break;
                // events
                case AnalyticsEvents.Custom:
                    {
                        event_category = _event.ToString();
                        event_parameters.Add("message", _message);
                    }
                    break;
                //app
                case AnalyticsEvents.StartApplication:
                case AnalyticsEvents.CloseApplication:
                    {
                        event_category = _event.ToString();
                    }
                    break;
                // banner/interstitial
                case AnalyticsEvents.BannerClicked:
                case AnalyticsEvents.InterstitialClicked:
                    {
                        event_category = _event.ToString();
                    }
                    break;
                //promo
                case AnalyticsEvents.OpenPub:
                    {
                        event_category = "Promo";
                        // The parameter key includes the platform name and the value is the
                        // caller's message.
                        event_parameters.Add("MoreGames " + PromoPlugin.ServiceUtils.GetPlatformName(-1), _message); 
                    }
                    break;
                case AnalyticsEvents.OpenPromo:
                    {
                        event_category = "Promo";
                        event_parameters.Add("OpenURL " + PromoPlugin.ServiceUtils.GetPlatformName(-1), _message); 
                    }
                    break;

                // neatempro
                case AnalyticsEvents.NeatPlugError:
                    {
                        event_category = "Ads";
                        event_parameters.Add("NeatPlugError", _message);
                    }
                    break;

                // homeads
                case AnalyticsEvents.HomeAdsError:
                    {
                        event_category = "Ads";
                        event_parameters.Add("HomeAdsError", _message);
                    }
                    break;
                //level
                case AnalyticsEvents.LevelComplete:
                    {
                        event_category = _event.ToString();

                        //message contains a list of event parameters
                        string[] split = _message.Split(new char[]{';'});
                        // Empty pieces from doubled or trailing ';' are skipped.
                        foreach(var split_parameter in split)
                        {
                            if(!String.IsNullOrEmpty(split_parameter))
                            {
                                int colon = split_parameter.IndexOf(':');
                                // colon > 0 rejects an empty key such as ":5", and colon < Length
                                // - 1 rejects an empty value such as "score:". Pieces with no
                                // colon at all are dropped.
                                if(colon > 0 && colon < split_parameter.Length - 1)
                                {
                                    string event_parameter_key = split_parameter.Substring(0, colon);
                                    // Takes everything after the first colon, so "t:1:2" gives key
                                    // "t" with the string value "1:2".
                                    string event_parameter_val = split_parameter.Substring(colon + 1);

                                    object event_parameter = null;

                                    float val_float = 0f;
                                    int val_int = 0;

                                    // Float is tried first, so a whole number such as "3" is
                                    // stored as the float 3f.
                                    if(float.TryParse(event_parameter_val, out val_float))
                                    {
                                        event_parameter = val_float;

                                        LogMessage(event_category + " param " + event_parameter_key + " is float");
                                    }
                                    else if(int.TryParse(event_parameter_val, out val_int))
                                    {
                                        event_parameter = val_int;

                                        LogMessage(event_category + " param " + event_parameter_key + " is int");
                                    }
                                    else
                                    {
                                        event_parameter = event_parameter_val;

                                        LogMessage(event_category + " param " + event_parameter_key + " is string");
                                    }

                                    // Add throws on a repeated key, so a message such as "a:1;a:2"
                                    // ends in an exception before any event is sent.
                                    event_parameters.Add(event_parameter_key, event_parameter);
                                }
                            }
                        }
                    }
                    break;
            }

            // The category stays null only for enum values without a case, and those are not sent.
            if (!String.IsNullOrEmpty(event_category))
            {
                Analytics.CustomEvent(event_category, event_parameters);
            }
        }

        /// <summary>
        /// Returns "_" followed by the mode number when game_mode is positive. Here game_mode is a
        /// local set to 0, so the result is the empty string.
        /// </summary>
        public static string GetGameMode()
        {
            string mode = string.Empty;
            int game_mode = 0;
            if (game_mode > 0)
            {
                mode = "_" + game_mode;
            }

            return mode;
        }

        /// <summary>
        /// Errors are always printed; other messages are printed only when the analytics debug
        /// setting is enabled.
        /// </summary>
        static void LogMessage(string message, bool error = false)
        {
            message = "AnalyticsManager :: " + message;
            if(error)
            {
                Debug.LogError(message);
            }
            else if(ProjectSettingsManager.settings.analytics_manager_debug)
            {
                Debug.Log(message);
            }
        }
    }
}
