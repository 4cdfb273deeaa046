/*
 * Holds process-wide settings as mutable static fields: the API base address and Basic-auth
 * credentials that ServiceHelper reads on every request, platform and option label strings,
 * storage key names, option lists, and colour and size constants expressed as enums. None of these
 * fields is read-only, so any assignment changes what later requests and readers see.
 */
using System;
using System.Collections.Generic;

namespace SydeNex
{
    public class ConfigEntity
    {
        /// <summary>
        /// ServiceHelper appends method names directly onto this value, so it needs its trailing
        /// slash. When the environment variable is set, it replaces the default entirely.
        /// </summary>
        public static string strApiUrl = Environment.GetEnvironmentVariable("SYDENEX_API_URL") ?? "https://tools.example/lru/";
        /// <summary>
        /// ServiceHelper joins this with the password as "username:password" and Base64-encodes it
        /// for the Authorization header.
        /// </summary>
        public static string username = "YOUR_API_USERNAME";
        public static string password = "YOUR_API_PASSWORD";


        public static string app_type_android = "Android";
        public static string app_type_android_Enterprise = "Android Enterprise";
        public static string app_type_iOS = "iOS";
        public static string app_type_iOS_Enterprise = "iOS Enterprise";
        public static string appCenter_iOS_Key = "YOUR_APPCENTER_IOS_KEY";
        public static string scan_options_standard_qr = "standard_qr";

        public static string SharedPreferences_EPMode = "APIResponseEntity_EPMode";
        public static string SharedPreferences_Show_Name = "APIResponseEntity_Show_Name";
        public static string SharedPreferences_SessionID = "APIResponseEntity_SessionID";
        public static string SharedPreferences_AccessSessionID = "APIResponseEntity_AccessSessionID";

        public static IList<string> LstEvMode = new List<string>
        {
            "Lead Retrieval",
            "Session Tracking",
            "Access Control"
        };
        public static IList<string> UISwitchValues = new List<string>
        {
        "ON",
        "OFF"
        };
        public static IList<string> SessionSingleOrMultiple = new List<string>
        {
            "Single",
            "Multiple"
        };

        internal static Type[] app_center_iOS_Key;

        /// <summary>
        /// Each colour enum stores one RGB channel per member, each within 0–255, so a channel
        /// value is obtained by casting the member to int.
        /// </summary>
        public enum EPColorHeader
        {
            Red = 28, Green = 90, Blue = 125
        }

        public enum EPColorStatusBar
        {
            Red = 17, Green = 54, Blue = 75
        }

        public enum EPDarkButtonBG
        {
            /// <summary>
            /// All three members share the value 0, so converting 0 back to this enum cannot tell
            /// the channels apart.
            /// </summary>
            Red = 0, Green = 0, Blue = 0
        }

        public enum EPLightButtonBG
        {
            Red = 255, Green = 128, Blue = 0
        }

        public enum EPButtonTextColor
        {
            Red = 255, Green = 255, Blue = 255
        }

        public enum EPNotificationBG
        {
            Red = 255, Green = 99, Blue = 71
        }

        public static float amountToScroll = 0;

        public static int zeroValue = 0;

        public enum DeviceScreenSize
        {
            IPadPro = 1024, IPad = 768, ISixPlus = 414, ISix = 375, IFive = 320
        }
    }
    
}
