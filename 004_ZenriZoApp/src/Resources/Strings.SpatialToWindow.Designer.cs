namespace ZenriZo.App.Resources {
    public partial class Strings {
        
        public static string SpatialDefaultName {
            get {
                return ResourceManager.GetString("SpatialDefaultName", resourceCulture);
            }
        }
        
        public static string SpatialEnabled {
            get {
                return ResourceManager.GetString("SpatialEnabled", resourceCulture);
            }
        }
        
        public static string SpatialFirst {
            get {
                return ResourceManager.GetString("SpatialFirst", resourceCulture);
            }
        }
        
        public static string SpatialFrontDistance {
            get {
                return ResourceManager.GetString("SpatialFrontDistance", resourceCulture);
            }
        }
        
        public static string SpatialMaximum {
            get {
                return ResourceManager.GetString("SpatialMaximum", resourceCulture);
            }
        }
        
        public static string SpatialMillimetres {
            get {
                return ResourceManager.GetString("SpatialMillimetres", resourceCulture);
            }
        }
        
        public static string SpatialMinimum {
            get {
                return ResourceManager.GetString("SpatialMinimum", resourceCulture);
            }
        }
        
        public static string SpatialMountingHeight {
            get {
                return ResourceManager.GetString("SpatialMountingHeight", resourceCulture);
            }
        }
        
        public static string SpatialNew {
            get {
                return ResourceManager.GetString("SpatialNew", resourceCulture);
            }
        }
        
        public static string SpatialRemove {
            get {
                return ResourceManager.GetString("SpatialRemove", resourceCulture);
            }
        }
        
        public static string SpatialRuleIncomplete {
            get {
                return ResourceManager.GetString("SpatialRuleIncomplete", resourceCulture);
            }
        }
        
        public static string SpatialRuleOutside {
            get {
                return ResourceManager.GetString("SpatialRuleOutside", resourceCulture);
            }
        }
        
        public static string SpatialSecond {
            get {
                return ResourceManager.GetString("SpatialSecond", resourceCulture);
            }
        }
        
        public static string SpatialSource {
            get {
                return ResourceManager.GetString("SpatialSource", resourceCulture);
            }
        }
        
        public static string SpatialTitle {
            get {
                return ResourceManager.GetString("SpatialTitle", resourceCulture);
            }
        }
        
        public static string SpatialVerticalClearance {
            get {
                return ResourceManager.GetString("SpatialVerticalClearance", resourceCulture);
            }
        }
        
        public static string SpatialWatts {
            get {
                return ResourceManager.GetString("SpatialWatts", resourceCulture);
            }
        }
        
        public static string StageConstruction {
            get {
                return ResourceManager.GetString("StageConstruction", resourceCulture);
            }
        }
        
        public static string StageDemolition {
            get {
                return ResourceManager.GetString("StageDemolition", resourceCulture);
            }
        }
        
        public static string StageFinish {
            get {
                return ResourceManager.GetString("StageFinish", resourceCulture);
            }
        }
        
        public static string StageOther {
            get {
                return ResourceManager.GetString("StageOther", resourceCulture);
            }
        }
        
        public static string StageRough {
            get {
                return ResourceManager.GetString("StageRough", resourceCulture);
            }
        }
        
        public static string StartHint {
            get {
                return ResourceManager.GetString("StartHint", resourceCulture);
            }
        }
        
        public static string StartNew {
            get {
                return ResourceManager.GetString("StartNew", resourceCulture);
            }
        }
        
        public static string StartNoRecent {
            get {
                return ResourceManager.GetString("StartNoRecent", resourceCulture);
            }
        }
        
        public static string StartRecent {
            get {
                return ResourceManager.GetString("StartRecent", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string StatusDemolished {
            get {
                return ResourceManager.GetString("StatusDemolished", resourceCulture);
            }
        }
        
        public static string StatusEstimate {
            get {
                return ResourceManager.GetString("StatusEstimate", resourceCulture);
            }
        }
        
        public static string StatusEstimateNoPrices {
            get {
                return ResourceManager.GetString("StatusEstimateNoPrices", resourceCulture);
            }
        }
        
        public static string StatusExisting {
            get {
                return ResourceManager.GetString("StatusExisting", resourceCulture);
            }
        }
        
        public static string StatusNew {
            get {
                return ResourceManager.GetString("StatusNew", resourceCulture);
            }
        }
        
        public static string StatusWalls {
            get {
                return ResourceManager.GetString("StatusWalls", resourceCulture);
            }
        }
        
        public static string SurveyComplete {
            get {
                return ResourceManager.GetString("SurveyComplete", resourceCulture);
            }
        }
        
        public static string SurveyHint {
            get {
                return ResourceManager.GetString("SurveyHint", resourceCulture);
            }
        }
        
        public static string SurveyNoDeviation {
            get {
                return ResourceManager.GetString("SurveyNoDeviation", resourceCulture);
            }
        }
        
        public static string SurveyNoDimension {
            get {
                return ResourceManager.GetString("SurveyNoDimension", resourceCulture);
            }
        }
        
        public static string SurveyNoHeight {
            get {
                return ResourceManager.GetString("SurveyNoHeight", resourceCulture);
            }
        }
        
        public static string SurveyToMeasure {
            get {
                return ResourceManager.GetString("SurveyToMeasure", resourceCulture);
            }
        }
        
        public static string TemplateCreate {
            get {
                return ResourceManager.GetString("TemplateCreate", resourceCulture);
            }
        }
        
        public static string TemplateFailed {
            get {
                return ResourceManager.GetString("TemplateFailed", resourceCulture);
            }
        }
        
        public static string TemplateFileType {
            get {
                return ResourceManager.GetString("TemplateFileType", resourceCulture);
            }
        }
        
        public static string TemplateFolder {
            get {
                return ResourceManager.GetString("TemplateFolder", resourceCulture);
            }
        }
        
        public static string TemplateHeading {
            get {
                return ResourceManager.GetString("TemplateHeading", resourceCulture);
            }
        }
        
        public static string TemplateHint {
            get {
                return ResourceManager.GetString("TemplateHint", resourceCulture);
            }
        }
        
        public static string TemplateImport {
            get {
                return ResourceManager.GetString("TemplateImport", resourceCulture);
            }
        }
        
        public static string TemplateOneBedroom {
            get {
                return ResourceManager.GetString("TemplateOneBedroom", resourceCulture);
            }
        }
        
        public static string TemplateQuestion {
            get {
                return ResourceManager.GetString("TemplateQuestion", resourceCulture);
            }
        }
        
        public static string TemplateSave {
            get {
                return ResourceManager.GetString("TemplateSave", resourceCulture);
            }
        }
        
        public static string TemplateSaved {
            get {
                return ResourceManager.GetString("TemplateSaved", resourceCulture);
            }
        }
        
        public static string TemplateStudio {
            get {
                return ResourceManager.GetString("TemplateStudio", resourceCulture);
            }
        }
        
        public static string TemplateTwoBedrooms {
            get {
                return ResourceManager.GetString("TemplateTwoBedrooms", resourceCulture);
            }
        }
        
        public static string ThemeDark {
            get {
                return ResourceManager.GetString("ThemeDark", resourceCulture);
            }
        }
        
        public static string ThemeLight {
            get {
                return ResourceManager.GetString("ThemeLight", resourceCulture);
            }
        }
        
        public static string ThemeSystem {
            get {
                return ResourceManager.GetString("ThemeSystem", resourceCulture);
            }
        }
        
        public static string Thickness {
            get {
                return ResourceManager.GetString("Thickness", resourceCulture);
            }
        }
        
        public static string TilingClear {
            get {
                return ResourceManager.GetString("TilingClear", resourceCulture);
            }
        }
        
        public static string TilingDimensions {
            get {
                return ResourceManager.GetString("TilingDimensions", resourceCulture);
            }
        }
        
        public static string TilingDisabled {
            get {
                return ResourceManager.GetString("TilingDisabled", resourceCulture);
            }
        }
        
        public static string TilingFloor {
            get {
                return ResourceManager.GetString("TilingFloor", resourceCulture);
            }
        }
        
        public static string TilingGapAngle {
            get {
                return ResourceManager.GetString("TilingGapAngle", resourceCulture);
            }
        }
        
        public static string TilingHerringbone {
            get {
                return ResourceManager.GetString("TilingHerringbone", resourceCulture);
            }
        }
        
        public static string TilingInvalid {
            get {
                return ResourceManager.GetString("TilingInvalid", resourceCulture);
            }
        }
        
        public static string TilingMinimumCut {
            get {
                return ResourceManager.GetString("TilingMinimumCut", resourceCulture);
            }
        }
        
        public static string TilingNarrowCuts {
            get {
                return ResourceManager.GetString("TilingNarrowCuts", resourceCulture);
            }
        }
        
        public static string TilingOptimize {
            get {
                return ResourceManager.GetString("TilingOptimize", resourceCulture);
            }
        }
        
        public static string TilingOrigin {
            get {
                return ResourceManager.GetString("TilingOrigin", resourceCulture);
            }
        }
        
        public static string TilingPiecesOnPlan {
            get {
                return ResourceManager.GetString("TilingPiecesOnPlan", resourceCulture);
            }
        }
        
        public static string TilingReserveNote {
            get {
                return ResourceManager.GetString("TilingReserveNote", resourceCulture);
            }
        }
        
        public static string TilingReuse {
            get {
                return ResourceManager.GetString("TilingReuse", resourceCulture);
            }
        }
        
        public static string TilingRowOffset {
            get {
                return ResourceManager.GetString("TilingRowOffset", resourceCulture);
            }
        }
        
        public static string TilingSeparatePieces {
            get {
                return ResourceManager.GetString("TilingSeparatePieces", resourceCulture);
            }
        }
        
        public static string TilingStaggered {
            get {
                return ResourceManager.GetString("TilingStaggered", resourceCulture);
            }
        }
        
        public static string TilingStockCount {
            get {
                return ResourceManager.GetString("TilingStockCount", resourceCulture);
            }
        }
        
        public static string TilingStraight {
            get {
                return ResourceManager.GetString("TilingStraight", resourceCulture);
            }
        }
        
        public static string TilingSummary {
            get {
                return ResourceManager.GetString("TilingSummary", resourceCulture);
            }
        }
        
        public static string TilingWalls {
            get {
                return ResourceManager.GetString("TilingWalls", resourceCulture);
            }
        }
        
        public static string ToolAutoDimensions {
            get {
                return ResourceManager.GetString("ToolAutoDimensions", resourceCulture);
            }
        }
        
        public static string ToolDimension {
            get {
                return ResourceManager.GetString("ToolDimension", resourceCulture);
            }
        }
        
        public static string ToolDoor {
            get {
                return ResourceManager.GetString("ToolDoor", resourceCulture);
            }
        }
        
        public static string ToolDoorway {
            get {
                return ResourceManager.GetString("ToolDoorway", resourceCulture);
            }
        }
        
        public static string ToolHeightMark {
            get {
                return ResourceManager.GetString("ToolHeightMark", resourceCulture);
            }
        }
        
        public static string ToolNiche {
            get {
                return ResourceManager.GetString("ToolNiche", resourceCulture);
            }
        }
        
        public static string ToolNote {
            get {
                return ResourceManager.GetString("ToolNote", resourceCulture);
            }
        }
        
        public static string ToolPlaceFixture {
            get {
                return ResourceManager.GetString("ToolPlaceFixture", resourceCulture);
            }
        }
        
        public static string ToolPlaceObject {
            get {
                return ResourceManager.GetString("ToolPlaceObject", resourceCulture);
            }
        }
        
        public static string ToolRoom {
            get {
                return ResourceManager.GetString("ToolRoom", resourceCulture);
            }
        }
        
        public static string ToolSelect {
            get {
                return ResourceManager.GetString("ToolSelect", resourceCulture);
            }
        }
        
        public static string ToolWall {
            get {
                return ResourceManager.GetString("ToolWall", resourceCulture);
            }
        }
        
        public static string ToolWindow {
            get {
                return ResourceManager.GetString("ToolWindow", resourceCulture);
            }
        }
        
        public static string TrimBoth {
            get {
                return ResourceManager.GetString("TrimBoth", resourceCulture);
            }
        }
        
        public static string TrimNone {
            get {
                return ResourceManager.GetString("TrimNone", resourceCulture);
            }
        }
        
        public static string TrimOne {
            get {
                return ResourceManager.GetString("TrimOne", resourceCulture);
            }
        }
        
        public static string TutorialAction {
            get {
                return ResourceManager.GetString("TutorialAction", resourceCulture);
            }
        }
        
        public static string TutorialAlbum {
            get {
                return ResourceManager.GetString("TutorialAlbum", resourceCulture);
            }
        }
        
        public static string TutorialDone {
            get {
                return ResourceManager.GetString("TutorialDone", resourceCulture);
            }
        }
        
        public static string TutorialEstimate {
            get {
                return ResourceManager.GetString("TutorialEstimate", resourceCulture);
            }
        }
        
        public static string TutorialFinish {
            get {
                return ResourceManager.GetString("TutorialFinish", resourceCulture);
            }
        }
        
        public static string TutorialFurniture {
            get {
                return ResourceManager.GetString("TutorialFurniture", resourceCulture);
            }
        }
        
        public static string TutorialHeading {
            get {
                return ResourceManager.GetString("TutorialHeading", resourceCulture);
            }
        }
        
        public static string TutorialMenu {
            get {
                return ResourceManager.GetString("TutorialMenu", resourceCulture);
            }
        }
        
        public static string TutorialName {
            get {
                return ResourceManager.GetString("TutorialName", resourceCulture);
            }
        }
        
        public static string TutorialNext {
            get {
                return ResourceManager.GetString("TutorialNext", resourceCulture);
            }
        }
        
        public static string TutorialPrevious {
            get {
                return ResourceManager.GetString("TutorialPrevious", resourceCulture);
            }
        }
        
        public static string TutorialReady {
            get {
                return ResourceManager.GetString("TutorialReady", resourceCulture);
            }
        }
        
        public static string TutorialRoom {
            get {
                return ResourceManager.GetString("TutorialRoom", resourceCulture);
            }
        }
        
        public static string TutorialSave {
            get {
                return ResourceManager.GetString("TutorialSave", resourceCulture);
            }
        }
        
        public static string TutorialSkip {
            get {
                return ResourceManager.GetString("TutorialSkip", resourceCulture);
            }
        }
        
        public static string TutorialWaiting {
            get {
                return ResourceManager.GetString("TutorialWaiting", resourceCulture);
            }
        }
        
        public static string UnderlayCalibrate {
            get {
                return ResourceManager.GetString("UnderlayCalibrate", resourceCulture);
            }
        }
        
        public static string UnderlayDarker {
            get {
                return ResourceManager.GetString("UnderlayDarker", resourceCulture);
            }
        }
        
        public static string UnderlayLighter {
            get {
                return ResourceManager.GetString("UnderlayLighter", resourceCulture);
            }
        }
        
        public static string UnderlayLoad {
            get {
                return ResourceManager.GetString("UnderlayLoad", resourceCulture);
            }
        }
        
        public static string UnderlayRemove {
            get {
                return ResourceManager.GetString("UnderlayRemove", resourceCulture);
            }
        }
        
        public static string UnderlayToggle {
            get {
                return ResourceManager.GetString("UnderlayToggle", resourceCulture);
            }
        }
        
        public static string UnderlayUnreadable {
            get {
                return ResourceManager.GetString("UnderlayUnreadable", resourceCulture);
            }
        }
        
        public static string UndoAccess {
            get {
                return ResourceManager.GetString("UndoAccess", resourceCulture);
            }
        }
        
        public static string UndoAddFixture {
            get {
                return ResourceManager.GetString("UndoAddFixture", resourceCulture);
            }
        }
        
        public static string UndoAddFloor {
            get {
                return ResourceManager.GetString("UndoAddFloor", resourceCulture);
            }
        }
        
        public static string UndoAddHeightMark {
            get {
                return ResourceManager.GetString("UndoAddHeightMark", resourceCulture);
            }
        }
        
        public static string UndoAddNote {
            get {
                return ResourceManager.GetString("UndoAddNote", resourceCulture);
            }
        }
        
        public static string UndoAddObject {
            get {
                return ResourceManager.GetString("UndoAddObject", resourceCulture);
            }
        }
        
        public static string UndoAddOpening {
            get {
                return ResourceManager.GetString("UndoAddOpening", resourceCulture);
            }
        }
        
        public static string UndoAddSheet {
            get {
                return ResourceManager.GetString("UndoAddSheet", resourceCulture);
            }
        }
        
        public static string UndoAddWall {
            get {
                return ResourceManager.GetString("UndoAddWall", resourceCulture);
            }
        }
        
        public static string UndoAlbum {
            get {
                return ResourceManager.GetString("UndoAlbum", resourceCulture);
            }
        }
        
        public static string UndoAlignment {
            get {
                return ResourceManager.GetString("UndoAlignment", resourceCulture);
            }
        }
        
        public static string UndoAutoDimensions {
            get {
                return ResourceManager.GetString("UndoAutoDimensions", resourceCulture);
            }
        }
        
        public static string UndoBathroom {
            get {
                return ResourceManager.GetString("UndoBathroom", resourceCulture);
            }
        }
        
        public static string UndoBulge {
            get {
                return ResourceManager.GetString("UndoBulge", resourceCulture);
            }
        }
        
        public static string UndoCard {
            get {
                return ResourceManager.GetString("UndoCard", resourceCulture);
            }
        }
        
        public static string UndoCatalogUpdate {
            get {
                return ResourceManager.GetString("UndoCatalogUpdate", resourceCulture);
            }
        }
        
        public static string UndoCeilingZone {
            get {
                return ResourceManager.GetString("UndoCeilingZone", resourceCulture);
            }
        }
        
        public static string UndoCopyVariant {
            get {
                return ResourceManager.GetString("UndoCopyVariant", resourceCulture);
            }
        }
        
        public static string UndoDelete {
            get {
                return ResourceManager.GetString("UndoDelete", resourceCulture);
            }
        }
        
        public static string UndoDimension {
            get {
                return ResourceManager.GetString("UndoDimension", resourceCulture);
            }
        }
        
        public static string UndoElectrical {
            get {
                return ResourceManager.GetString("UndoElectrical", resourceCulture);
            }
        }
        
        public static string UndoFixture {
            get {
                return ResourceManager.GetString("UndoFixture", resourceCulture);
            }
        }
        
        public static string UndoFixtureCatalog {
            get {
                return ResourceManager.GetString("UndoFixtureCatalog", resourceCulture);
            }
        }
        
        public static string UndoFloorZone {
            get {
                return ResourceManager.GetString("UndoFloorZone", resourceCulture);
            }
        }
        
        public static string UndoHeight {
            get {
                return ResourceManager.GetString("UndoHeight", resourceCulture);
            }
        }
        
        public static string UndoHeightMark {
            get {
                return ResourceManager.GetString("UndoHeightMark", resourceCulture);
            }
        }
        
        public static string UndoKitchen {
            get {
                return ResourceManager.GetString("UndoKitchen", resourceCulture);
            }
        }
        
        public static string UndoLightingDesign {
            get {
                return ResourceManager.GetString("UndoLightingDesign", resourceCulture);
            }
        }
        
        public static string UndoLink {
            get {
                return ResourceManager.GetString("UndoLink", resourceCulture);
            }
        }
        
        public static string UndoLoadBearing {
            get {
                return ResourceManager.GetString("UndoLoadBearing", resourceCulture);
            }
        }
        
        public static string UndoMaterial {
            get {
                return ResourceManager.GetString("UndoMaterial", resourceCulture);
            }
        }
        
        public static string UndoMove {
            get {
                return ResourceManager.GetString("UndoMove", resourceCulture);
            }
        }
        
        public static string UndoMoveCorner {
            get {
                return ResourceManager.GetString("UndoMoveCorner", resourceCulture);
            }
        }
        
        public static string UndoNamed {
            get {
                return ResourceManager.GetString("UndoNamed", resourceCulture);
            }
        }
        
        public static string UndoneNotice {
            get {
                return ResourceManager.GetString("UndoneNotice", resourceCulture);
            }
        }
        
        public static string UndoNorm {
            get {
                return ResourceManager.GetString("UndoNorm", resourceCulture);
            }
        }
        
        public static string UndoNorth {
            get {
                return ResourceManager.GetString("UndoNorth", resourceCulture);
            }
        }
        
        public static string UndoNote {
            get {
                return ResourceManager.GetString("UndoNote", resourceCulture);
            }
        }
        
        public static string UndoObject {
            get {
                return ResourceManager.GetString("UndoObject", resourceCulture);
            }
        }
        
        public static string UndoOpening {
            get {
                return ResourceManager.GetString("UndoOpening", resourceCulture);
            }
        }
        
        public static string UndoOwn {
            get {
                return ResourceManager.GetString("UndoOwn", resourceCulture);
            }
        }
        
        public static string UndoPrice {
            get {
                return ResourceManager.GetString("UndoPrice", resourceCulture);
            }
        }
        
        public static string UndoPriceList {
            get {
                return ResourceManager.GetString("UndoPriceList", resourceCulture);
            }
        }
        
        public static string UndoQuantity {
            get {
                return ResourceManager.GetString("UndoQuantity", resourceCulture);
            }
        }
        
        public static string UndoRegion {
            get {
                return ResourceManager.GetString("UndoRegion", resourceCulture);
            }
        }
        
        public static string UndoRemoveSheet {
            get {
                return ResourceManager.GetString("UndoRemoveSheet", resourceCulture);
            }
        }
        
        public static string UndoRemoveVariant {
            get {
                return ResourceManager.GetString("UndoRemoveVariant", resourceCulture);
            }
        }
        
        public static string UndoRenameSheet {
            get {
                return ResourceManager.GetString("UndoRenameSheet", resourceCulture);
            }
        }
        
        public static string UndoRoom {
            get {
                return ResourceManager.GetString("UndoRoom", resourceCulture);
            }
        }
        
        public static string UndoRoomFinish {
            get {
                return ResourceManager.GetString("UndoRoomFinish", resourceCulture);
            }
        }
        
        public static string UndoRoomProperties {
            get {
                return ResourceManager.GetString("UndoRoomProperties", resourceCulture);
            }
        }
        
        public static string UndoRoomWorks {
            get {
                return ResourceManager.GetString("UndoRoomWorks", resourceCulture);
            }
        }
        
        public static string UndoRough {
            get {
                return ResourceManager.GetString("UndoRough", resourceCulture);
            }
        }
        
        public static string UndoStatus {
            get {
                return ResourceManager.GetString("UndoStatus", resourceCulture);
            }
        }
        
        public static string UndoSurvey {
            get {
                return ResourceManager.GetString("UndoSurvey", resourceCulture);
            }
        }
        
        public static string UndoSwitchVariant {
            get {
                return ResourceManager.GetString("UndoSwitchVariant", resourceCulture);
            }
        }
        
        public static string UndoTemplate {
            get {
                return ResourceManager.GetString("UndoTemplate", resourceCulture);
            }
        }
        
        public static string UndoThickness {
            get {
                return ResourceManager.GetString("UndoThickness", resourceCulture);
            }
        }
        
        public static string UndoTiling {
            get {
                return ResourceManager.GetString("UndoTiling", resourceCulture);
            }
        }
        
        public static string UndoUnderlay {
            get {
                return ResourceManager.GetString("UndoUnderlay", resourceCulture);
            }
        }
        
        public static string UndoUnits {
            get {
                return ResourceManager.GetString("UndoUnits", resourceCulture);
            }
        }
        
        public static string UnitCentimetres {
            get {
                return ResourceManager.GetString("UnitCentimetres", resourceCulture);
            }
        }
        
        public static string UnitFeet {
            get {
                return ResourceManager.GetString("UnitFeet", resourceCulture);
            }
        }
        
        public static string UnitInches {
            get {
                return ResourceManager.GetString("UnitInches", resourceCulture);
            }
        }
        
        public static string UnitMetres {
            get {
                return ResourceManager.GetString("UnitMetres", resourceCulture);
            }
        }
        
        public static string UnitMillimetre {
            get {
                return ResourceManager.GetString("UnitMillimetre", resourceCulture);
            }
        }
        
        public static string UnitMillimetres {
            get {
                return ResourceManager.GetString("UnitMillimetres", resourceCulture);
            }
        }
        
        public static string UnitNone {
            get {
                return ResourceManager.GetString("UnitNone", resourceCulture);
            }
        }
        
        public static string UnsavedQuestion {
            get {
                return ResourceManager.GetString("UnsavedQuestion", resourceCulture);
            }
        }
        
        public static string UnsavedTitle {
            get {
                return ResourceManager.GetString("UnsavedTitle", resourceCulture);
            }
        }
        
        public static string UpdateDownloading {
            get {
                return ResourceManager.GetString("UpdateDownloading", resourceCulture);
            }
        }
        
        public static string UpdateNotice {
            get {
                return ResourceManager.GetString("UpdateNotice", resourceCulture);
            }
        }
        
        public static string UpdateProgress {
            get {
                return ResourceManager.GetString("UpdateProgress", resourceCulture);
            }
        }
        
        public static string UpdatesAsk {
            get {
                return ResourceManager.GetString("UpdatesAsk", resourceCulture);
            }
        }
        
        public static string UpdatesDevBuild {
            get {
                return ResourceManager.GetString("UpdatesDevBuild", resourceCulture);
            }
        }
        
        public static string UpdatesFailed {
            get {
                return ResourceManager.GetString("UpdatesFailed", resourceCulture);
            }
        }
        
        public static string UpdatesNoConnection {
            get {
                return ResourceManager.GetString("UpdatesNoConnection", resourceCulture);
            }
        }
        
        public static string UpdatesNone {
            get {
                return ResourceManager.GetString("UpdatesNone", resourceCulture);
            }
        }
        
        public static string UpdatesNotCovered {
            get {
                return ResourceManager.GetString("UpdatesNotCovered", resourceCulture);
            }
        }
        
        public static string UpdatesNotTrusted {
            get {
                return ResourceManager.GetString("UpdatesNotTrusted", resourceCulture);
            }
        }
        
        public static string UpdatesTitle {
            get {
                return ResourceManager.GetString("UpdatesTitle", resourceCulture);
            }
        }
        
        public static string VariantLabel {
            get {
                return ResourceManager.GetString("VariantLabel", resourceCulture);
            }
        }
        
        public static string VariantName {
            get {
                return ResourceManager.GetString("VariantName", resourceCulture);
            }
        }
        
        public static string VentilationApartmentCondition {
            get {
                return ResourceManager.GetString("VentilationApartmentCondition", resourceCulture);
            }
        }
        
        public static string VentilationApartmentVolume {
            get {
                return ResourceManager.GetString("VentilationApartmentVolume", resourceCulture);
            }
        }
        
        public static string VentilationAreaCondition {
            get {
                return ResourceManager.GetString("VentilationAreaCondition", resourceCulture);
            }
        }
        
        public static string VentilationBathroom {
            get {
                return ResourceManager.GetString("VentilationBathroom", resourceCulture);
            }
        }
        
        public static string VentilationChoose {
            get {
                return ResourceManager.GetString("VentilationChoose", resourceCulture);
            }
        }
        
        public static string VentilationElectricKitchen {
            get {
                return ResourceManager.GetString("VentilationElectricKitchen", resourceCulture);
            }
        }
        
        public static string VentilationGasCondition {
            get {
                return ResourceManager.GetString("VentilationGasCondition", resourceCulture);
            }
        }
        
        public static string VentilationGasKitchen {
            get {
                return ResourceManager.GetString("VentilationGasKitchen", resourceCulture);
            }
        }
        
        public static string VentilationInputsReport {
            get {
                return ResourceManager.GetString("VentilationInputsReport", resourceCulture);
            }
        }
        
        public static string VentilationLivingArea {
            get {
                return ResourceManager.GetString("VentilationLivingArea", resourceCulture);
            }
        }
        
        public static string VentilationLivingMechanical {
            get {
                return ResourceManager.GetString("VentilationLivingMechanical", resourceCulture);
            }
        }
        
        public static string VentilationLivingNatural {
            get {
                return ResourceManager.GetString("VentilationLivingNatural", resourceCulture);
            }
        }
        
        public static string VentilationMechanicalCondition {
            get {
                return ResourceManager.GetString("VentilationMechanicalCondition", resourceCulture);
            }
        }
        
        public static string VentilationNaturalCondition {
            get {
                return ResourceManager.GetString("VentilationNaturalCondition", resourceCulture);
            }
        }
        
        public static string VentilationPeopleMissing {
            get {
                return ResourceManager.GetString("VentilationPeopleMissing", resourceCulture);
            }
        }
        
        public static string VentilationPerArea {
            get {
                return ResourceManager.GetString("VentilationPerArea", resourceCulture);
            }
        }
        
        public static string VentilationStorage {
            get {
                return ResourceManager.GetString("VentilationStorage", resourceCulture);
            }
        }
        
        public static string VentilationToilet {
            get {
                return ResourceManager.GetString("VentilationToilet", resourceCulture);
            }
        }
        
        public static string WallAddSection {
            get {
                return ResourceManager.GetString("WallAddSection", resourceCulture);
            }
        }
        
        public static string WallApply {
            get {
                return ResourceManager.GetString("WallApply", resourceCulture);
            }
        }
        
        public static string WallBottom {
            get {
                return ResourceManager.GetString("WallBottom", resourceCulture);
            }
        }
        
        public static string WallBulge {
            get {
                return ResourceManager.GetString("WallBulge", resourceCulture);
            }
        }
        
        public static string WallEndHeight {
            get {
                return ResourceManager.GetString("WallEndHeight", resourceCulture);
            }
        }
        
        public static string WallFaceLabel {
            get {
                return ResourceManager.GetString("WallFaceLabel", resourceCulture);
            }
        }
        
        public static string WallFaceMissing {
            get {
                return ResourceManager.GetString("WallFaceMissing", resourceCulture);
            }
        }
        
        public static string WallFinishQuantity {
            get {
                return ResourceManager.GetString("WallFinishQuantity", resourceCulture);
            }
        }
        
        public static string WallHeight {
            get {
                return ResourceManager.GetString("WallHeight", resourceCulture);
            }
        }
        
        public static string WallLoadBearing {
            get {
                return ResourceManager.GetString("WallLoadBearing", resourceCulture);
            }
        }
        
        public static string WallLowerFinish {
            get {
                return ResourceManager.GetString("WallLowerFinish", resourceCulture);
            }
        }
        
        public static string WallLowerHeight {
            get {
                return ResourceManager.GetString("WallLowerHeight", resourceCulture);
            }
        }
        
        public static string WallLowerNone {
            get {
                return ResourceManager.GetString("WallLowerNone", resourceCulture);
            }
        }
        
        public static string WallpaperInvalid {
            get {
                return ResourceManager.GetString("WallpaperInvalid", resourceCulture);
            }
        }
        
        public static string WallpaperNeedsJoin {
            get {
                return ResourceManager.GetString("WallpaperNeedsJoin", resourceCulture);
            }
        }
        
        public static string WallpaperParameters {
            get {
                return ResourceManager.GetString("WallpaperParameters", resourceCulture);
            }
        }
        
        public static string WallpaperRepeatShift {
            get {
                return ResourceManager.GetString("WallpaperRepeatShift", resourceCulture);
            }
        }
        
        public static string WallpaperTrim {
            get {
                return ResourceManager.GetString("WallpaperTrim", resourceCulture);
            }
        }
        
        public static string WallpaperWidthRoll {
            get {
                return ResourceManager.GetString("WallpaperWidthRoll", resourceCulture);
            }
        }
        
        public static string WallRemoveSection {
            get {
                return ResourceManager.GetString("WallRemoveSection", resourceCulture);
            }
        }
        
        public static string WallSectionHeight {
            get {
                return ResourceManager.GetString("WallSectionHeight", resourceCulture);
            }
        }
        
        public static string WallSectionInvalid {
            get {
                return ResourceManager.GetString("WallSectionInvalid", resourceCulture);
            }
        }
        
        public static string WallSectionLabel {
            get {
                return ResourceManager.GetString("WallSectionLabel", resourceCulture);
            }
        }
        
        public static string WallSectionOrder {
            get {
                return ResourceManager.GetString("WallSectionOrder", resourceCulture);
            }
        }
        
        public static string WallSectionRange {
            get {
                return ResourceManager.GetString("WallSectionRange", resourceCulture);
            }
        }
        
        public static string WallSections {
            get {
                return ResourceManager.GetString("WallSections", resourceCulture);
            }
        }
        
        public static string WallTileSectionClear {
            get {
                return ResourceManager.GetString("WallTileSectionClear", resourceCulture);
            }
        }
        
        public static string WallTileSectionHint {
            get {
                return ResourceManager.GetString("WallTileSectionHint", resourceCulture);
            }
        }
        
        public static string WallTileSectionSet {
            get {
                return ResourceManager.GetString("WallTileSectionSet", resourceCulture);
            }
        }
        
        public static string WallTop {
            get {
                return ResourceManager.GetString("WallTop", resourceCulture);
            }
        }
        
        public static string WindowDrip {
            get {
                return ResourceManager.GetString("WindowDrip", resourceCulture);
            }
        }
    }
}
