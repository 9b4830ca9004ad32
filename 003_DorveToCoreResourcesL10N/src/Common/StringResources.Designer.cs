namespace DorveTo.Core.Resources.L10N.Common {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StringResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.L10N.Common.StringResources", typeof(StringResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AddDropbox {
            get {
                return ResourceManager.GetString("AddDropbox", resourceCulture);
            }
        }

        public static string AddTerrainState {
            get {
                return ResourceManager.GetString("AddTerrainState", resourceCulture);
            }
        }

        public static string Arc {
            get {
                return ResourceManager.GetString("Arc", resourceCulture);
            }
        }

        public static string Author {
            get {
                return ResourceManager.GetString("Author", resourceCulture);
            }
        }

        public static string Autosaved {
            get {
                return ResourceManager.GetString("Autosaved", resourceCulture);
            }
        }

        public static string AverageError {
            get {
                return ResourceManager.GetString("AverageError", resourceCulture);
            }
        }

        public static string Azimuth {
            get {
                return ResourceManager.GetString("Azimuth", resourceCulture);
            }
        }

        public static string Blank {
            get {
                return ResourceManager.GetString("Blank", resourceCulture);
            }
        }

        public static string Boundary {
            get {
                return ResourceManager.GetString("Boundary", resourceCulture);
            }
        }

        public static string Browse {
            get {
                return ResourceManager.GetString("Browse", resourceCulture);
            }
        }

        public static string CalculatingDots {
            get {
                return ResourceManager.GetString("CalculatingDots", resourceCulture);
            }
        }

        public static string CalculatingIntersectionDots {
            get {
                return ResourceManager.GetString("CalculatingIntersectionDots", resourceCulture);
            }
        }

        public static string CanEdit {
            get {
                return ResourceManager.GetString("CanEdit", resourceCulture);
            }
        }

        public static string CanView {
            get {
                return ResourceManager.GetString("CanView", resourceCulture);
            }
        }

        public static string CancelingDots {
            get {
                return ResourceManager.GetString("CancelingDots", resourceCulture);
            }
        }

        public static string Check {
            get {
                return ResourceManager.GetString("Check", resourceCulture);
            }
        }

        public static string CheckPointStatistics {
            get {
                return ResourceManager.GetString("CheckPointStatistics", resourceCulture);
            }
        }

        public static string Circle {
            get {
                return ResourceManager.GetString("Circle", resourceCulture);
            }
        }

        public static string Class {
            get {
                return ResourceManager.GetString("Class", resourceCulture);
            }
        }

        public static string Clip {
            get {
                return ResourceManager.GetString("Clip", resourceCulture);
            }
        }

        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }

        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }

        public static string Contours {
            get {
                return ResourceManager.GetString("Contours", resourceCulture);
            }
        }

        public static string ControlPointStatistics {
            get {
                return ResourceManager.GetString("ControlPointStatistics", resourceCulture);
            }
        }

        public static string CutFill {
            get {
                return ResourceManager.GetString("CutFill", resourceCulture);
            }
        }

        public static string CutFillMap {
            get {
                return ResourceManager.GetString("CutFillMap", resourceCulture);
            }
        }

        public static string Cut_VolumeContext {
            get {
                return ResourceManager.GetString("Cut_VolumeContext", resourceCulture);
            }
        }

        public static string DeleteLayer {
            get {
                return ResourceManager.GetString("DeleteLayer", resourceCulture);
            }
        }

        public static string Density {
            get {
                return ResourceManager.GetString("Density", resourceCulture);
            }
        }

        public static string Descriptor {
            get {
                return ResourceManager.GetString("Descriptor", resourceCulture);
            }
        }

        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }

        public static string DownloadingFiles {
            get {
                return ResourceManager.GetString("DownloadingFiles", resourceCulture);
            }
        }

        public static string Elevation {
            get {
                return ResourceManager.GetString("Elevation", resourceCulture);
            }
        }

        public static string ElevationTerrain_FirstUpperCase {
            get {
                return ResourceManager.GetString("ElevationTerrain_FirstUpperCase", resourceCulture);
            }
        }

        public static string EllipsoidalHeight {
            get {
                return ResourceManager.GetString("EllipsoidalHeight", resourceCulture);
            }
        }

        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }

        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        public static string ExtractingCutFillArea {
            get {
                return ResourceManager.GetString("ExtractingCutFillArea", resourceCulture);
            }
        }

        public static string Fill_VolumeContext {
            get {
                return ResourceManager.GetString("Fill_VolumeContext", resourceCulture);
            }
        }

        public static string Flat {
            get {
                return ResourceManager.GetString("Flat", resourceCulture);
            }
        }

        public static string FlatMinimum {
            get {
                return ResourceManager.GetString("FlatMinimum", resourceCulture);
            }
        }

        public static string GridPoints {
            get {
                return ResourceManager.GetString("GridPoints", resourceCulture);
            }
        }

        public static string HasOpenninDensity {
            get {
                return ResourceManager.GetString("HasOpenninDensity", resourceCulture);
            }
        }

        public static string HasOpenninPrice {
            get {
                return ResourceManager.GetString("HasOpenninPrice", resourceCulture);
            }
        }

        public static string HeightColor_Boundary_Format {
            get {
                return ResourceManager.GetString("HeightColor_Boundary_Format", resourceCulture);
            }
        }

        public static string HeightColor_ContourLine_Format {
            get {
                return ResourceManager.GetString("HeightColor_ContourLine_Format", resourceCulture);
            }
        }

        public static string HeightColor_DemTilePart_Format {
            get {
                return ResourceManager.GetString("HeightColor_DemTilePart_Format", resourceCulture);
            }
        }

        public static string HeightColor_DemTileVertex_Format {
            get {
                return ResourceManager.GetString("HeightColor_DemTileVertex_Format", resourceCulture);
            }
        }

        public static string HeightColor_OrthophotoTilePart_Format {
            get {
                return ResourceManager.GetString("HeightColor_OrthophotoTilePart_Format", resourceCulture);
            }
        }

        public static string HeightColor_TerrainModelPart_Format {
            get {
                return ResourceManager.GetString("HeightColor_TerrainModelPart_Format", resourceCulture);
            }
        }

        public static string IgnoredGround {
            get {
                return ResourceManager.GetString("IgnoredGround", resourceCulture);
            }
        }

        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }

        public static string ImageTerrain_FirstUpperCase {
            get {
                return ResourceManager.GetString("ImageTerrain_FirstUpperCase", resourceCulture);
            }
        }

        public static string ImportPointCloud {
            get {
                return ResourceManager.GetString("ImportPointCloud", resourceCulture);
            }
        }

        public static string ImportTerrain {
            get {
                return ResourceManager.GetString("ImportTerrain", resourceCulture);
            }
        }

        public static string InputRequired {
            get {
                return ResourceManager.GetString("InputRequired", resourceCulture);
            }
        }

        public static string Layer {
            get {
                return ResourceManager.GetString("Layer", resourceCulture);
            }
        }

        public static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }

        public static string Local {
            get {
                return ResourceManager.GetString("Local", resourceCulture);
            }
        }

        public static string LockedBy {
            get {
                return ResourceManager.GetString("LockedBy", resourceCulture);
            }
        }

        public static string Material {
            get {
                return ResourceManager.GetString("Material", resourceCulture);
            }
        }

        public static string MaterialTable {
            get {
                return ResourceManager.GetString("MaterialTable", resourceCulture);
            }
        }

        public static string MaximumError {
            get {
                return ResourceManager.GetString("MaximumError", resourceCulture);
            }
        }

        public static string Measurement {
            get {
                return ResourceManager.GetString("Measurement", resourceCulture);
            }
        }

        public static string MinimumError {
            get {
                return ResourceManager.GetString("MinimumError", resourceCulture);
            }
        }

        public static string MoveTo {
            get {
                return ResourceManager.GetString("MoveTo", resourceCulture);
            }
        }

        public static string Multipoint {
            get {
                return ResourceManager.GetString("Multipoint", resourceCulture);
            }
        }

        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        public static string NetCut {
            get {
                return ResourceManager.GetString("NetCut", resourceCulture);
            }
        }

        public static string Net_Fill {
            get {
                return ResourceManager.GetString("Net_Fill", resourceCulture);
            }
        }

        public static string NetworkDrive {
            get {
                return ResourceManager.GetString("NetworkDrive", resourceCulture);
            }
        }

        public static string NewLayer {
            get {
                return ResourceManager.GetString("NewLayer", resourceCulture);
            }
        }

        public static string NewMaterial {
            get {
                return ResourceManager.GetString("NewMaterial", resourceCulture);
            }
        }

        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        public static string NoLayer {
            get {
                return ResourceManager.GetString("NoLayer", resourceCulture);
            }
        }

        public static string NoPermission {
            get {
                return ResourceManager.GetString("NoPermission", resourceCulture);
            }
        }

        public static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }

        public static string NumberOfPoints {
            get {
                return ResourceManager.GetString("NumberOfPoints", resourceCulture);
            }
        }

        public static string Offset {
            get {
                return ResourceManager.GetString("Offset", resourceCulture);
            }
        }

        public static string OffsetZ {
            get {
                return ResourceManager.GetString("OffsetZ", resourceCulture);
            }
        }

        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }

        public static string Original {
            get {
                return ResourceManager.GetString("Original", resourceCulture);
            }
        }

        public static string OtherLocations {
            get {
                return ResourceManager.GetString("OtherLocations", resourceCulture);
            }
        }

        public static string OverheadStructure {
            get {
                return ResourceManager.GetString("OverheadStructure", resourceCulture);
            }
        }

        public static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }

        public static string Personal {
            get {
                return ResourceManager.GetString("Personal", resourceCulture);
            }
        }

        public static string PileDetails {
            get {
                return ResourceManager.GetString("PileDetails", resourceCulture);
            }
        }

        public static string PileTable {
            get {
                return ResourceManager.GetString("PileTable", resourceCulture);
            }
        }

        public static string Point {
            get {
                return ResourceManager.GetString("Point", resourceCulture);
            }
        }

        public static string Polyline {
            get {
                return ResourceManager.GetString("Polyline", resourceCulture);
            }
        }

        public static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }

        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }

        public static string QPoints {
            get {
                return ResourceManager.GetString("QPoints", resourceCulture);
            }
        }

        public static string ReadyToInsert {
            get {
                return ResourceManager.GetString("ReadyToInsert", resourceCulture);
            }
        }

        public static string RecentProjects {
            get {
                return ResourceManager.GetString("RecentProjects", resourceCulture);
            }
        }

        public static string Rectangle {
            get {
                return ResourceManager.GetString("Rectangle", resourceCulture);
            }
        }

        public static string Reference {
            get {
                return ResourceManager.GetString("Reference", resourceCulture);
            }
        }

        public static string RemoveLogo {
            get {
                return ResourceManager.GetString("RemoveLogo", resourceCulture);
            }
        }

        public static string SectionLines {
            get {
                return ResourceManager.GetString("SectionLines", resourceCulture);
            }
        }

        public static string SectionProfile {
            get {
                return ResourceManager.GetString("SectionProfile", resourceCulture);
            }
        }

        public static string SectionProfiles {
            get {
                return ResourceManager.GetString("SectionProfiles", resourceCulture);
            }
        }

        public static string SetDataCoordinateSystem {
            get {
                return ResourceManager.GetString("SetDataCoordinateSystem", resourceCulture);
            }
        }

        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        public static string SharedWithMe {
            get {
                return ResourceManager.GetString("SharedWithMe", resourceCulture);
            }
        }

        public static string SiteOverview {
            get {
                return ResourceManager.GetString("SiteOverview", resourceCulture);
            }
        }

        public static string Slope {
            get {
                return ResourceManager.GetString("Slope", resourceCulture);
            }
        }

        public static string Snow {
            get {
                return ResourceManager.GetString("Snow", resourceCulture);
            }
        }

        public static string Stockpile {
            get {
                return ResourceManager.GetString("Stockpile", resourceCulture);
            }
        }

        public static string Surface {
            get {
                return ResourceManager.GetString("Surface", resourceCulture);
            }
        }

        public static string TemporalExclusion {
            get {
                return ResourceManager.GetString("TemporalExclusion", resourceCulture);
            }
        }

        public static string Terrain {
            get {
                return ResourceManager.GetString("Terrain", resourceCulture);
            }
        }

        public static string TerrainCreatorProject {
            get {
                return ResourceManager.GetString("TerrainCreatorProject", resourceCulture);
            }
        }

        public static string TerrainModifier {
            get {
                return ResourceManager.GetString("TerrainModifier", resourceCulture);
            }
        }

        public static string TerrainModifier_FirstUpperCase {
            get {
                return ResourceManager.GetString("TerrainModifier_FirstUpperCase", resourceCulture);
            }
        }

        public static string TerrainOffset_FirstUpperCase {
            get {
                return ResourceManager.GetString("TerrainOffset_FirstUpperCase", resourceCulture);
            }
        }

        public static string TerrainState {
            get {
                return ResourceManager.GetString("TerrainState", resourceCulture);
            }
        }

        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }

        public static string ThisPC {
            get {
                return ResourceManager.GetString("ThisPC", resourceCulture);
            }
        }

        public static string Tonnage {
            get {
                return ResourceManager.GetString("Tonnage", resourceCulture);
            }
        }

        public static string Unclip {
            get {
                return ResourceManager.GetString("Unclip", resourceCulture);
            }
        }

        public static string Undefined {
            get {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }

        public static string UndefinedKeyValuePair {
            get {
                return ResourceManager.GetString("UndefinedKeyValuePair", resourceCulture);
            }
        }

        public static string UpdatingAnnotations {
            get {
                return ResourceManager.GetString("UpdatingAnnotations", resourceCulture);
            }
        }

        public static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }

        public static string ValuePerTon {
            get {
                return ResourceManager.GetString("ValuePerTon", resourceCulture);
            }
        }

        public static string ViewOnly {
            get {
                return ResourceManager.GetString("ViewOnly", resourceCulture);
            }
        }

        public static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }

        public static string VolumeReport {
            get {
                return ResourceManager.GetString("VolumeReport", resourceCulture);
            }
        }

        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        public static string Water {
            get {
                return ResourceManager.GetString("Water", resourceCulture);
            }
        }

        public static string WaterLevel {
            get {
                return ResourceManager.GetString("WaterLevel", resourceCulture);
            }
        }

        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        public static string _3DSurface {
            get {
                return ResourceManager.GetString("_3DSurface", resourceCulture);
            }
        }
    }
}
