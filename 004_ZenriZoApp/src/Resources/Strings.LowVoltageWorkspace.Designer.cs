namespace ZenriZo.App.Resources {
    public partial class Strings {

        public static string WindowFacing {
            get {
                return ResourceManager.GetString("WindowFacing", resourceCulture);
            }
        }
        
        public static string WindowSillBoard {
            get {
                return ResourceManager.GetString("WindowSillBoard", resourceCulture);
            }
        }

        public static string WorkbookFileType {
            get {
                return ResourceManager.GetString("WorkbookFileType", resourceCulture);
            }
        }
        
        public static string WorkspaceCatalogManage {
            get {
                return ResourceManager.GetString("WorkspaceCatalogManage", resourceCulture);
            }
        }
        
        public static string WorkspaceConstruction {
            get {
                return ResourceManager.GetString("WorkspaceConstruction", resourceCulture);
            }
        }
        
        public static string WorkspaceFloorVariant {
            get {
                return ResourceManager.GetString("WorkspaceFloorVariant", resourceCulture);
            }
        }
        
        public static string WorkspaceInspectorHint {
            get {
                return ResourceManager.GetString("WorkspaceInspectorHint", resourceCulture);
            }
        }
        
        public static string WorkspaceMoreTools {
            get {
                return ResourceManager.GetString("WorkspaceMoreTools", resourceCulture);
            }
        }
        
        public static string WorkspaceProject {
            get {
                return ResourceManager.GetString("WorkspaceProject", resourceCulture);
            }
        }
        
        public static string WorkspaceProperties {
            get {
                return ResourceManager.GetString("WorkspaceProperties", resourceCulture);
            }
        }
        
        public static string WorkspaceSheets {
            get {
                return ResourceManager.GetString("WorkspaceSheets", resourceCulture);
            }
        }
        
        public static string WorkspaceSheetsHint {
            get {
                return ResourceManager.GetString("WorkspaceSheetsHint", resourceCulture);
            }
        }
        
        public static string WorkspaceSheetsToggle {
            get {
                return ResourceManager.GetString("WorkspaceSheetsToggle", resourceCulture);
            }
        }
        
        public static string WorkspaceSymbols {
            get {
                return ResourceManager.GetString("WorkspaceSymbols", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string FixtureGroupAll {
            get {
                return ResourceManager.GetString("FixtureGroupAll", resourceCulture);
            }
        }
        
        public static string FixtureGroupCeiling {
            get {
                return ResourceManager.GetString("FixtureGroupCeiling", resourceCulture);
            }
        }
        
        public static string FixtureGroupLinear {
            get {
                return ResourceManager.GetString("FixtureGroupLinear", resourceCulture);
            }
        }
        
        public static string FixtureGroupSpot {
            get {
                return ResourceManager.GetString("FixtureGroupSpot", resourceCulture);
            }
        }
        
        public static string FixtureGroupTrack {
            get {
                return ResourceManager.GetString("FixtureGroupTrack", resourceCulture);
            }
        }
        
        public static string FixtureGroupWall {
            get {
                return ResourceManager.GetString("FixtureGroupWall", resourceCulture);
            }
        }
        
        public static string FixtureGroupWet {
            get {
                return ResourceManager.GetString("FixtureGroupWet", resourceCulture);
            }
        }
        
        public static string FridgeLetter {
            get {
                return ResourceManager.GetString("FridgeLetter", resourceCulture);
            }
        }
        
        public static string ImportFailed {
            get {
                return ResourceManager.GetString("ImportFailed", resourceCulture);
            }
        }
        
        public static string ImportTitle {
            get {
                return ResourceManager.GetString("ImportTitle", resourceCulture);
            }
        }
        
        public static string LowVoltageAlarm {
            get {
                return ResourceManager.GetString("LowVoltageAlarm", resourceCulture);
            }
        }
        
        public static string LowVoltageAssign {
            get {
                return ResourceManager.GetString("LowVoltageAssign", resourceCulture);
            }
        }
        
        public static string LowVoltageCableNetwork {
            get {
                return ResourceManager.GetString("LowVoltageCableNetwork", resourceCulture);
            }
        }
        
        public static string LowVoltageCableSignal {
            get {
                return ResourceManager.GetString("LowVoltageCableSignal", resourceCulture);
            }
        }
        
        public static string LowVoltageCableTelevision {
            get {
                return ResourceManager.GetString("LowVoltageCableTelevision", resourceCulture);
            }
        }
        
        public static string LowVoltageCableVideo {
            get {
                return ResourceManager.GetString("LowVoltageCableVideo", resourceCulture);
            }
        }
        
        public static string LowVoltageIntercom {
            get {
                return ResourceManager.GetString("LowVoltageIntercom", resourceCulture);
            }
        }
        
        public static string LowVoltageLine {
            get {
                return ResourceManager.GetString("LowVoltageLine", resourceCulture);
            }
        }
        
        public static string LowVoltageLineName {
            get {
                return ResourceManager.GetString("LowVoltageLineName", resourceCulture);
            }
        }
        
        public static string LowVoltageNetwork {
            get {
                return ResourceManager.GetString("LowVoltageNetwork", resourceCulture);
            }
        }
        
        public static string LowVoltageOther {
            get {
                return ResourceManager.GetString("LowVoltageOther", resourceCulture);
            }
        }
        
        public static string LowVoltagePanelPoints {
            get {
                return ResourceManager.GetString("LowVoltagePanelPoints", resourceCulture);
            }
        }
        
        public static string LowVoltageRouteOpenEnd {
            get {
                return ResourceManager.GetString("LowVoltageRouteOpenEnd", resourceCulture);
            }
        }
        
        public static string LowVoltageRouteSummary {
            get {
                return ResourceManager.GetString("LowVoltageRouteSummary", resourceCulture);
            }
        }
        
        public static string LowVoltageSelectLine {
            get {
                return ResourceManager.GetString("LowVoltageSelectLine", resourceCulture);
            }
        }
        
        public static string LowVoltageSummary {
            get {
                return ResourceManager.GetString("LowVoltageSummary", resourceCulture);
            }
        }
        
        public static string LowVoltageTelevision {
            get {
                return ResourceManager.GetString("LowVoltageTelevision", resourceCulture);
            }
        }
        
        public static string LowVoltageUnassign {
            get {
                return ResourceManager.GetString("LowVoltageUnassign", resourceCulture);
            }
        }
        
        public static string LowVoltageVideo {
            get {
                return ResourceManager.GetString("LowVoltageVideo", resourceCulture);
            }
        }
        
        public static string ObjectLowVoltagePanel {
            get {
                return ResourceManager.GetString("ObjectLowVoltagePanel", resourceCulture);
            }
        }
        
        public static string UndoLowVoltage {
            get {
                return ResourceManager.GetString("UndoLowVoltage", resourceCulture);
            }
        }
        
        public static string UnitCentimetreSymbol {
            get {
                return ResourceManager.GetString("UnitCentimetreSymbol", resourceCulture);
            }
        }
        
        public static string VentilationUseReference {
            get {
                return ResourceManager.GetString("VentilationUseReference", resourceCulture);
            }
        }
    }
}
