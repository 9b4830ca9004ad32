/*
 * Reads optional override settings from an ini file in the tertiary application path. Each setting
 * has a getter that returns null when the setting is absent or does not parse. Every getter first
 * calls EnsureInitialized, which parses the file once and fills the private static fields. Later
 * calls only return the cached values, so edits to the file after the first read are not seen.
 * Each line is trimmed and lowercased, matched by key prefix, and the value after its equals sign
 * is turned into a bool, a string or a color.
 */
using System;
using System.IO;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.Common.Facade
{
    [NotifyPropertyChanged]
    internal static class SpecialSettingsHelper
    {
        #region constructor

        /// <summary>
        /// Set to true at the end of EnsureInitialized whether or not the file existed or could be
        /// read, so a failed read is never retried.
        /// </summary>
        static bool initialized = false;

        #endregion

        #region getters

        public static bool? GetRenderModeSoftwareOnly()
        {
            EnsureInitialized();
            return renderMode_softwareOnly;
        }
        public static bool? GetIntelTerrainWorkaround()
        {
            EnsureInitialized();
            return intelterrainworkaround;
        }
        public static bool? GetPointPrimitives()
        {
            EnsureInitialized();
            return pointprimitives;
        }
        public static bool? GetThreeDecimals()
        {
            EnsureInitialized();
            return threeDecimals;
        }
        /// <summary>
        /// The value comes back lowercased, because the whole line is lowercased before parsing. It
        /// is null when the key is absent or its line does not hold exactly one equals sign.
        /// </summary>
        public static string GetTempDirectoryOverride()
        {
            EnsureInitialized();
            return tempDirectoryOverride;
        }
        public static Color? GetCameraColor()
        {
            EnsureInitialized();
            return cameraColor;
        }
        public static Color? GetCameraMarkedColor()
        {
            EnsureInitialized();
            return cameraMarkedColor;
        }
        public static Color? GetCameraSuggestedColor()
        {
            EnsureInitialized();
            return cameraSuggestedColor;
        }
        public static Color? GetFlightLineColor()
        {
            EnsureInitialized();
            return flightLineColor;
        }
        public static Color? GetGcpColor()
        {
            EnsureInitialized();
            return gcpColor;
        }

        #endregion

        #region helper methods

        private static void EnsureInitialized()
        {
            if (initialized)
            {
                return;
            }

            // An error while locating or reading the file is swallowed, leaving every setting not
            // yet assigned at null.
            try
            {
                var fullFileName = SpecialSettingsFileNameFull;
                if (File.Exists(fullFileName))
                {
                    var allLines = File.ReadAllLines(fullFileName);
                    for (int i = 0; i < allLines.Length; i++)
                    {
                        // A failure on one line skips only that line, and the rest of the file is
                        // still read.
                        try
                        {
                            // Lowercasing both sides makes keys case-insensitive. For example,
                            // "CameraColor = #FF0000" becomes "cameracolor = #ff0000", matches the
                            // CameraColor branch, and passes "#ff0000" to ColorFacade.
                            var line = allLines[i].Trim().ToLowerInvariant();

                            // Prefix matching lets a key followed by extra text, such as
                            // "RenderMode_SoftwareOnlyX=true", match as well. The first matching
                            // branch wins, and a later line with the same key overwrites an
                            // earlier one, even with null when its value does not parse.
                            if (line.StartsWith("RenderMode_SoftwareOnly".ToLowerInvariant()))
                            {
                                renderMode_softwareOnly = GetBoolForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("IntelTerrainWorkaround".ToLowerInvariant()))
                            {
                                intelterrainworkaround = GetBoolForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("PointPrimitives".ToLowerInvariant()))
                            {
                                pointprimitives = GetBoolForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("Threedecimals".ToLowerInvariant()))
                            {
                                threeDecimals = GetBoolForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("TempDirectoryOverride".ToLowerInvariant()))
                            {
                                tempDirectoryOverride = GetStringValueForLine(line);
                            }
                            else if (line.StartsWith("CameraColor".ToLowerInvariant()))
                            {
                                cameraColor = GetColorForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("CameraMarkedColor".ToLowerInvariant()))
                            {
                                cameraMarkedColor = GetColorForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("CameraSuggestedColor".ToLowerInvariant()))
                            {
                                cameraSuggestedColor = GetColorForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("FlightLineColor".ToLowerInvariant()))
                            {
                                flightLineColor = GetColorForStringValue(GetStringValueForLine(line));
                            }
                            else if (line.StartsWith("GcpColor".ToLowerInvariant()))
                            {
                                gcpColor = GetColorForStringValue(GetStringValueForLine(line));
                            }
                        }
                        catch (Exception)
                        {
                            //ignore
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }

            initialized = true;
        }


        /// <summary>
        /// Each field stays null until the file supplies a parsable value for its key.
        /// </summary>
        private static bool? renderMode_softwareOnly = null;
        private static bool? intelterrainworkaround = null;
        private static bool? pointprimitives = null;
        private static bool? threeDecimals = null;
        private static string tempDirectoryOverride = null;
        private static Color? cameraColor = null;
        private static Color? cameraMarkedColor = null;
        private static Color? cameraSuggestedColor = null;
        private static Color? flightLineColor = null;
        private static Color? gcpColor = null;



        /// <summary>
        /// Recomputed on every read from AppPaths.GetTertiaryPath, although the parse uses it only
        /// once.
        /// </summary>
        public static string SpecialSettingsFileNameFull
        {
            get
            {
                return Path.Combine(AppPaths.GetTertiaryPath(), "TEMP_SPECIAL_FEATURES.ini");
            }
        }


        private static int? GetIntForStringValue(string stringIntValue)
        {
            int temp;
            if (int.TryParse(stringIntValue, out temp))
            {
                return temp;
            }
            return null;
        }
        /// <summary>
        /// Returns the trimmed text after the equals sign only when the line splits into exactly
        /// two parts. So "a=b=c", or a line with no "=", gives null.
        /// </summary>
        private static string GetStringValueForLine(string line)
        {
            var split = line.Split('=');
            if (split.Length == 2)
            {
                return split[1].Trim();
            }
            return null;
        }
        /// <summary>
        /// The input is already lowercased, so only the exact texts "true" and "false" count.
        /// Anything else, such as "yes", "1" or null, gives null.
        /// </summary>
        private static bool? GetBoolForStringValue(string stringBoolValue)
        {
            if (stringBoolValue == "true".ToLowerInvariant())
            {
                return true;
            }
            if (stringBoolValue == "false".ToLowerInvariant())
            {
                return false;
            }
            return null;
        }
        /// <summary>
        /// Any exception thrown while converting the hex text becomes null, so a bad color leaves
        /// that setting unset.
        /// </summary>
        private static Color? GetColorForStringValue(string stringColorValue)
        {
            try
            {
                return ColorFacade.ToColorFromHex(stringColorValue);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
