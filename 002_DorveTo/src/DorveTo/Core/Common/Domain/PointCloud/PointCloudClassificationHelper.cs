/*
 * Maps a point cloud classification byte to a localized display name. The constants name codes 0
 * to 22. GetPointCloudClassificationName switches on them, taking codes 0 to 18 from the enum
 * description resources and 19 to 22 from the common string resources. Every other byte, 23
 * through 255, gets a fallback text formatted from a generic class label and the number itself.
 */
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.Resources.L10N.Enum;

namespace DorveTo.Core.Common.Domain.PointCloud {
    internal static class PointCloudClassificationHelper {
        /// <summary>
        /// Codes 0 to 22 follow the ASPRS LAS point classification numbering. Since the parameter
        /// is a byte, inputs range from 0 to 255 and never go negative.
        /// </summary>
        public const byte CreatedNeverClassified = 0;
        public const byte Unclassified = 1;
        public const byte Ground = 2;
        public const byte LowVegetation = 3;
        public const byte MediumVegetation = 4;
        public const byte HighVegetation = 5;
        public const byte Building = 6;
        public const byte LowNoise = 7;
        public const byte ModelKey = 8;
        public const byte Water = 9;
        public const byte Rail = 10;
        public const byte RoadSurface = 11;
        public const byte Overlap = 12;
        public const byte WireGuard = 13;
        public const byte WireConductor = 14;
        public const byte TransmissionTower = 15;
        public const byte WireConnector = 16;
        public const byte BridgeDeck = 17;
        public const byte HighNoise = 18;
        public const byte OverheadStructure = 19;
        public const byte IgnoredGround = 20;
        public const byte Snow = 21;
        public const byte TemporalExclusion = 22;
        
        /// <summary>
        /// Each named constant has its own case. A switch case needs a constant expression, which
        /// is why these are declared const byte rather than static readonly fields.
        /// </summary>
        public static string GetPointCloudClassificationName(byte classNumber) {
            switch (classNumber) {
                case CreatedNeverClassified:
                    return EnumDescriptionResources.PointCloudClassification_CreatedNeverClassified;
                case Unclassified:
                    return EnumDescriptionResources.PointCloudClassification_Unclassified;
                case Ground:
                    return EnumDescriptionResources.PointCloudClassification_Ground;
                case LowVegetation:
                    return EnumDescriptionResources.PointCloudClassification_LowVegetation;
                case MediumVegetation:
                    return EnumDescriptionResources.PointCloudClassification_MediumVegetation;
                case HighVegetation:
                    return EnumDescriptionResources.PointCloudClassification_HighVegetation;
                case Building:
                    return EnumDescriptionResources.PointCloudClassification_Building;
                case LowNoise:
                    return EnumDescriptionResources.PointCloudClassification_LowNoise;
                case ModelKey:
                    return EnumDescriptionResources.PointCloudClassification_ModelKey;
                case Water:
                    return EnumDescriptionResources.PointCloudClassification_Water;
                case Rail:
                    return EnumDescriptionResources.PointCloudClassification_Rail;
                case RoadSurface:
                    return EnumDescriptionResources.PointCloudClassification_RoadSurface;
                case Overlap:
                    return EnumDescriptionResources.PointCloudClassification_Overlap;
                case WireGuard:
                    return EnumDescriptionResources.PointCloudClassification_WireGuard;
                case WireConductor:
                    return EnumDescriptionResources.PointCloudClassification_WireConductor;
                case TransmissionTower:
                    return EnumDescriptionResources.PointCloudClassification_TransmissionTower;
                case WireConnector:
                    return EnumDescriptionResources.PointCloudClassification_WireConnector;
                case BridgeDeck:
                    return EnumDescriptionResources.PointCloudClassification_BridgeDeck;
                case HighNoise:
                    return EnumDescriptionResources.PointCloudClassification_HighNoise;
                case OverheadStructure:
                    // Codes 19 to 22 read from the common StringResources rather than
                    // EnumDescriptionResources. The fully qualified name here and the short name
                    // on the next cases resolve to the same class through the using directive.
                    return Core.Resources.L10N.Common.StringResources.OverheadStructure;
                case IgnoredGround:
                    return StringResources.IgnoredGround;
                case Snow:
                    return StringResources.Snow;
                case TemporalExclusion:
                    return StringResources.TemporalExclusion;
                // An unknown code is not an error. For example, 64 is formatted through the
                // UndefinedKeyValuePair pattern, with the localized class label and 64 as its two
                // arguments.
                default:
                    return string.Format(
                        StringResources.UndefinedKeyValuePair,
                        Core.Resources.L10N.Common.StringResources.Class, 
                        classNumber);
            }
        }
    }
}
