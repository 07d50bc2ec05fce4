/*
 * Holds the registry locations the program uses, plus string extension methods that write or read
 * a DWORD under a full key name while logging and swallowing registry errors.
 */
using Microsoft.Win32;
using System;

namespace Thunderbolt.Model
{
    public static class RegistryPaths
    {
        public static string ProductRegPath32 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public static string ProductRegPath64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// the registry path to the tbt service settings location
        /// </summary>
        public static string TbtSettingsRegPath = @"SYSTEM\CurrentControlSet\Services\ThunderboltService\TbtServiceSettings";

        /// <summary>
        /// A RegistryKey's string form is its name, so this builds a full path starting at the
        /// current-user root, as Registry.SetValue and Registry.GetValue expect.
        /// </summary>
        public static string TbtUserSettings = Microsoft.Win32.Registry.CurrentUser + @"\Software\Intel\Thunderbolt";

        public static void SetValue(this string keyName, string valueName, int value)
        {
            try
            {
                Microsoft.Win32.Registry.SetValue(keyName, valueName, value,RegistryValueKind.DWord);
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
            }

        }

        public static int GetValue(this string keyName, string valueName, int defaultValue)
        {
            try
            {
                // If the key is missing, GetValue returns null and the cast throws; a non-integer
                // value also fails the cast. Both cases end up returning defaultValue.
                return (int)Microsoft.Win32.Registry.GetValue(keyName, valueName,defaultValue);
            }
            catch(Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
            }

            return defaultValue;
        }

    }
}
