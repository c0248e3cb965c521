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
    }
}
