namespace ZenriZo.App.Resources {
    public partial class Strings {
        
        public static string BathKindTray {
            get {
                return ResourceManager.GetString("BathKindTray", resourceCulture);
            }
        }
        
        public static string BathNeutral {
            get {
                return ResourceManager.GetString("BathNeutral", resourceCulture);
            }
        }
        
        public static string BathNeutralVerified {
            get {
                return ResourceManager.GetString("BathNeutralVerified", resourceCulture);
            }
        }
        
        public static string BathOutlets {
            get {
                return ResourceManager.GetString("BathOutlets", resourceCulture);
            }
        }
        
        public static string BathPermanent {
            get {
                return ResourceManager.GetString("BathPermanent", resourceCulture);
            }
        }
        
        public static string BathPlanLegend {
            get {
                return ResourceManager.GetString("BathPlanLegend", resourceCulture);
            }
        }
        
        public static string BathPowerOutside {
            get {
                return ResourceManager.GetString("BathPowerOutside", resourceCulture);
            }
        }
        
        public static string BathRazorVerified {
            get {
                return ResourceManager.GetString("BathRazorVerified", resourceCulture);
            }
        }
        
        public static string BathRcd {
            get {
                return ResourceManager.GetString("BathRcd", resourceCulture);
            }
        }
        
        public static string BathRcdCompatibility {
            get {
                return ResourceManager.GetString("BathRcdCompatibility", resourceCulture);
            }
        }
        
        public static string BathRcdCompatibleVerified {
            get {
                return ResourceManager.GetString("BathRcdCompatibleVerified", resourceCulture);
            }
        }
        
        public static string BathRoleAuto {
            get {
                return ResourceManager.GetString("BathRoleAuto", resourceCulture);
            }
        }
        
        public static string BathRoleControl {
            get {
                return ResourceManager.GetString("BathRoleControl", resourceCulture);
            }
        }
        
        public static string BathRoleJunction {
            get {
                return ResourceManager.GetString("BathRoleJunction", resourceCulture);
            }
        }
        
        public static string BathRoleLoad {
            get {
                return ResourceManager.GetString("BathRoleLoad", resourceCulture);
            }
        }
        
        public static string BathRolePassive {
            get {
                return ResourceManager.GetString("BathRolePassive", resourceCulture);
            }
        }
        
        public static string BathRoleRazor {
            get {
                return ResourceManager.GetString("BathRoleRazor", resourceCulture);
            }
        }
        
        public static string BathRoleSocket {
            get {
                return ResourceManager.GetString("BathRoleSocket", resourceCulture);
            }
        }
        
        public static string BathRoomEnable {
            get {
                return ResourceManager.GetString("BathRoomEnable", resourceCulture);
            }
        }
        
        public static string BathRouteZero {
            get {
                return ResourceManager.GetString("BathRouteZero", resourceCulture);
            }
        }
        
        public static string BathSafety {
            get {
                return ResourceManager.GetString("BathSafety", resourceCulture);
            }
        }
        
        public static string BathSafetyEnable {
            get {
                return ResourceManager.GetString("BathSafetyEnable", resourceCulture);
            }
        }
        
        public static string BathSafetyMissing {
            get {
                return ResourceManager.GetString("BathSafetyMissing", resourceCulture);
            }
        }
        
        public static string BathScope {
            get {
                return ResourceManager.GetString("BathScope", resourceCulture);
            }
        }
        
        public static string BathSelv {
            get {
                return ResourceManager.GetString("BathSelv", resourceCulture);
            }
        }
        
        public static string BathSelvVoltage {
            get {
                return ResourceManager.GetString("BathSelvVoltage", resourceCulture);
            }
        }
        
        public static string BathSeparation {
            get {
                return ResourceManager.GetString("BathSeparation", resourceCulture);
            }
        }
        
        public static string BathSeparationMultiple {
            get {
                return ResourceManager.GetString("BathSeparationMultiple", resourceCulture);
            }
        }
        
        public static string BathSettings {
            get {
                return ResourceManager.GetString("BathSettings", resourceCulture);
            }
        }
        
        public static string BathSourceEnable {
            get {
                return ResourceManager.GetString("BathSourceEnable", resourceCulture);
            }
        }
        
        public static string BathSourceMissing {
            get {
                return ResourceManager.GetString("BathSourceMissing", resourceCulture);
            }
        }
        
        public static string BathSourceOutside {
            get {
                return ResourceManager.GetString("BathSourceOutside", resourceCulture);
            }
        }
        
        public static string BathSpecialProtection {
            get {
                return ResourceManager.GetString("BathSpecialProtection", resourceCulture);
            }
        }
        
        public static string BathSpecialVerified {
            get {
                return ResourceManager.GetString("BathSpecialVerified", resourceCulture);
            }
        }
        
        public static string BathSplashPossible {
            get {
                return ResourceManager.GetString("BathSplashPossible", resourceCulture);
            }
        }
        
        public static string BathUnknownHint {
            get {
                return ResourceManager.GetString("BathUnknownHint", resourceCulture);
            }
        }
        
        public static string BathVoltage {
            get {
                return ResourceManager.GetString("BathVoltage", resourceCulture);
            }
        }
        
        public static string BathWaterSource {
            get {
                return ResourceManager.GetString("BathWaterSource", resourceCulture);
            }
        }
        
        public static string BathZoneColumn {
            get {
                return ResourceManager.GetString("BathZoneColumn", resourceCulture);
            }
        }
        
        public static string BathZoneLabel {
            get {
                return ResourceManager.GetString("BathZoneLabel", resourceCulture);
            }
        }
        
        public static string BathZonePrefix {
            get {
                return ResourceManager.GetString("BathZonePrefix", resourceCulture);
            }
        }
        
        public static string BathZoneProjection {
            get {
                return ResourceManager.GetString("BathZoneProjection", resourceCulture);
            }
        }
        
        public static string BathZoneSlice {
            get {
                return ResourceManager.GetString("BathZoneSlice", resourceCulture);
            }
        }
        
        public static string BathZoneSliceLabel {
            get {
                return ResourceManager.GetString("BathZoneSliceLabel", resourceCulture);
            }
        }
        
        public static string BulgeHint {
            get {
                return ResourceManager.GetString("BulgeHint", resourceCulture);
            }
        }
        
        public static string CableA2 {
            get {
                return ResourceManager.GetString("CableA2", resourceCulture);
            }
        }
        
        public static string CableB2 {
            get {
                return ResourceManager.GetString("CableB2", resourceCulture);
            }
        }
        
        public static string CableBoundaryWall {
            get {
                return ResourceManager.GetString("CableBoundaryWall", resourceCulture);
            }
        }
        
        public static string CableBreaking {
            get {
                return ResourceManager.GetString("CableBreaking", resourceCulture);
            }
        }
        
        public static string CableBreakingFailed {
            get {
                return ResourceManager.GetString("CableBreakingFailed", resourceCulture);
            }
        }
        
        public static string CableC {
            get {
                return ResourceManager.GetString("CableC", resourceCulture);
            }
        }
        
        public static string CableCalculation {
            get {
                return ResourceManager.GetString("CableCalculation", resourceCulture);
            }
        }
        
        public static string CableConcealed {
            get {
                return ResourceManager.GetString("CableConcealed", resourceCulture);
            }
        }
        
        public static string CableCoverInsufficient {
            get {
                return ResourceManager.GetString("CableCoverInsufficient", resourceCulture);
            }
        }
        
        public static string CableDesignTitle {
            get {
                return ResourceManager.GetString("CableDesignTitle", resourceCulture);
            }
        }
        
        public static string CableDropExceeded {
            get {
                return ResourceManager.GetString("CableDropExceeded", resourceCulture);
            }
        }
        
        public static string CableDropLimit {
            get {
                return ResourceManager.GetString("CableDropLimit", resourceCulture);
            }
        }
        
        public static string CableDropNotChecked {
            get {
                return ResourceManager.GetString("CableDropNotChecked", resourceCulture);
            }
        }
        
        public static string CableEnable {
            get {
                return ResourceManager.GetString("CableEnable", resourceCulture);
            }
        }
        
        public static string CableEntryNotVerified {
            get {
                return ResourceManager.GetString("CableEntryNotVerified", resourceCulture);
            }
        }
        
        public static string CableFactor {
            get {
                return ResourceManager.GetString("CableFactor", resourceCulture);
            }
        }
        
        public static string CableFault {
            get {
                return ResourceManager.GetString("CableFault", resourceCulture);
            }
        }
        
        public static string CableFaultFactor {
            get {
                return ResourceManager.GetString("CableFaultFactor", resourceCulture);
            }
        }
        
        public static string CableFaultNotChecked {
            get {
                return ResourceManager.GetString("CableFaultNotChecked", resourceCulture);
            }
        }
        
        public static string CableFaultTitle {
            get {
                return ResourceManager.GetString("CableFaultTitle", resourceCulture);
            }
        }
        
        public static string CableFaultTripFailed {
            get {
                return ResourceManager.GetString("CableFaultTripFailed", resourceCulture);
            }
        }
        
        public static string CableGrouped {
            get {
                return ResourceManager.GetString("CableGrouped", resourceCulture);
            }
        }
        
        public static string CableInstallationDescription {
            get {
                return ResourceManager.GetString("CableInstallationDescription", resourceCulture);
            }
        }
        
        public static string CableInstallationInvalid {
            get {
                return ResourceManager.GetString("CableInstallationInvalid", resourceCulture);
            }
        }
        
        public static string CableInstallationMissing {
            get {
                return ResourceManager.GetString("CableInstallationMissing", resourceCulture);
            }
        }
        
        public static string CableInstallationRemove {
            get {
                return ResourceManager.GetString("CableInstallationRemove", resourceCulture);
            }
        }
        
        public static string CableInstallationScope {
            get {
                return ResourceManager.GetString("CableInstallationScope", resourceCulture);
            }
        }
        
        public static string CableInstallationTitle {
            get {
                return ResourceManager.GetString("CableInstallationTitle", resourceCulture);
            }
        }
        
        public static string CableInvalid {
            get {
                return ResourceManager.GetString("CableInvalid", resourceCulture);
            }
        }
        
        public static string CableLabelMismatch {
            get {
                return ResourceManager.GetString("CableLabelMismatch", resourceCulture);
            }
        }
        
        public static string CableLength {
            get {
                return ResourceManager.GetString("CableLength", resourceCulture);
            }
        }
        
        public static string CableLoaded {
            get {
                return ResourceManager.GetString("CableLoaded", resourceCulture);
            }
        }
        
        public static string CableLoop {
            get {
                return ResourceManager.GetString("CableLoop", resourceCulture);
            }
        }
        
        public static string CableMinimumCover {
            get {
                return ResourceManager.GetString("CableMinimumCover", resourceCulture);
            }
        }
        
        public static string CableNoSuggestion {
            get {
                return ResourceManager.GetString("CableNoSuggestion", resourceCulture);
            }
        }
        
        public static string CableNotChecked {
            get {
                return ResourceManager.GetString("CableNotChecked", resourceCulture);
            }
        }
        
        public static string CableNotConfigured {
            get {
                return ResourceManager.GetString("CableNotConfigured", resourceCulture);
            }
        }
        
        public static string CableProtectivePath {
            get {
                return ResourceManager.GetString("CableProtectivePath", resourceCulture);
            }
        }
        
        public static string CableProtectivePathNotVerified {
            get {
                return ResourceManager.GetString("CableProtectivePathNotVerified", resourceCulture);
            }
        }
        
        public static string CableScope {
            get {
                return ResourceManager.GetString("CableScope", resourceCulture);
            }
        }
        
        public static string CableSection {
            get {
                return ResourceManager.GetString("CableSection", resourceCulture);
            }
        }
        
        public static string CableSuggest {
            get {
                return ResourceManager.GetString("CableSuggest", resourceCulture);
            }
        }
        
        public static string CableSupplyEntry {
            get {
                return ResourceManager.GetString("CableSupplyEntry", resourceCulture);
            }
        }
        
        public static string CableSurface {
            get {
                return ResourceManager.GetString("CableSurface", resourceCulture);
            }
        }
        
        public static string CableTemperature {
            get {
                return ResourceManager.GetString("CableTemperature", resourceCulture);
            }
        }
        
        public static string CableTrip {
            get {
                return ResourceManager.GetString("CableTrip", resourceCulture);
            }
        }
        
        public static string CableUndersized {
            get {
                return ResourceManager.GetString("CableUndersized", resourceCulture);
            }
        }
        
        public static string CableUnsupported {
            get {
                return ResourceManager.GetString("CableUnsupported", resourceCulture);
            }
        }
        
        public static string CableUpstreamDrop {
            get {
                return ResourceManager.GetString("CableUpstreamDrop", resourceCulture);
            }
        }
        
        public static string CadApply {
            get {
                return ResourceManager.GetString("CadApply", resourceCulture);
            }
        }
        
        public static string CadApproximateCurves {
            get {
                return ResourceManager.GetString("CadApproximateCurves", resourceCulture);
            }
        }
        
        public static string CadCentimetres {
            get {
                return ResourceManager.GetString("CadCentimetres", resourceCulture);
            }
        }
        
        public static string CadConvertWalls {
            get {
                return ResourceManager.GetString("CadConvertWalls", resourceCulture);
            }
        }
        
        public static string CadCurvesNeedChoice {
            get {
                return ResourceManager.GetString("CadCurvesNeedChoice", resourceCulture);
            }
        }
        
        public static string CadDetails {
            get {
                return ResourceManager.GetString("CadDetails", resourceCulture);
            }
        }
        
        public static string CadExport {
            get {
                return ResourceManager.GetString("CadExport", resourceCulture);
            }
        }
        
        public static string CadFeet {
            get {
                return ResourceManager.GetString("CadFeet", resourceCulture);
            }
        }
        
        public static string CadFileType {
            get {
                return ResourceManager.GetString("CadFileType", resourceCulture);
            }
        }
        
        public static string CadInches {
            get {
                return ResourceManager.GetString("CadInches", resourceCulture);
            }
        }
        
        public static string CadInvalid {
            get {
                return ResourceManager.GetString("CadInvalid", resourceCulture);
            }
        }
        
        public static string CadLayers {
            get {
                return ResourceManager.GetString("CadLayers", resourceCulture);
            }
        }
        
        public static string CadLoad {
            get {
                return ResourceManager.GetString("CadLoad", resourceCulture);
            }
        }
        
        public static string CadLoadFailed {
            get {
                return ResourceManager.GetString("CadLoadFailed", resourceCulture);
            }
        }
        
        public static string CadMetres {
            get {
                return ResourceManager.GetString("CadMetres", resourceCulture);
            }
        }
        
        public static string CadMillimetres {
            get {
                return ResourceManager.GetString("CadMillimetres", resourceCulture);
            }
        }
        
        public static string CadNoDrawing {
            get {
                return ResourceManager.GetString("CadNoDrawing", resourceCulture);
            }
        }
        
        public static string CadOpacity {
            get {
                return ResourceManager.GetString("CadOpacity", resourceCulture);
            }
        }
        
        public static string CadOriginX {
            get {
                return ResourceManager.GetString("CadOriginX", resourceCulture);
            }
        }
        
        public static string CadOriginY {
            get {
                return ResourceManager.GetString("CadOriginY", resourceCulture);
            }
        }
        
        public static string CadProjection {
            get {
                return ResourceManager.GetString("CadProjection", resourceCulture);
            }
        }
        
        public static string CadProjectionRequired {
            get {
                return ResourceManager.GetString("CadProjectionRequired", resourceCulture);
            }
        }
        
        public static string CadRemove {
            get {
                return ResourceManager.GetString("CadRemove", resourceCulture);
            }
        }
        
        public static string CadScale {
            get {
                return ResourceManager.GetString("CadScale", resourceCulture);
            }
        }
        
        public static string CadScope {
            get {
                return ResourceManager.GetString("CadScope", resourceCulture);
            }
        }
        
        public static string CadSummary {
            get {
                return ResourceManager.GetString("CadSummary", resourceCulture);
            }
        }
        
        public static string CadThickness {
            get {
                return ResourceManager.GetString("CadThickness", resourceCulture);
            }
        }
        
        public static string CadTitle {
            get {
                return ResourceManager.GetString("CadTitle", resourceCulture);
            }
        }
        
        public static string CadTooManyWalls {
            get {
                return ResourceManager.GetString("CadTooManyWalls", resourceCulture);
            }
        }
        
        public static string CadUndo {
            get {
                return ResourceManager.GetString("CadUndo", resourceCulture);
            }
        }
        
        public static string CadVisible {
            get {
                return ResourceManager.GetString("CadVisible", resourceCulture);
            }
        }
        
        public static string CadWallsUndo {
            get {
                return ResourceManager.GetString("CadWallsUndo", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CardAddress {
            get {
                return ResourceManager.GetString("CardAddress", resourceCulture);
            }
        }
        
        public static string CardFloor {
            get {
                return ResourceManager.GetString("CardFloor", resourceCulture);
            }
        }
        
        public static string CardHouseType {
            get {
                return ResourceManager.GetString("CardHouseType", resourceCulture);
            }
        }
        
        public static string CardName {
            get {
                return ResourceManager.GetString("CardName", resourceCulture);
            }
        }
        
        public static string CardNotes {
            get {
                return ResourceManager.GetString("CardNotes", resourceCulture);
            }
        }
        
        public static string CardStoreys {
            get {
                return ResourceManager.GetString("CardStoreys", resourceCulture);
            }
        }
        
        public static string CardTitle {
            get {
                return ResourceManager.GetString("CardTitle", resourceCulture);
            }
        }
        
        public static string CardYear {
            get {
                return ResourceManager.GetString("CardYear", resourceCulture);
            }
        }
        
        public static string CatalogFinishesAdded {
            get {
                return ResourceManager.GetString("CatalogFinishesAdded", resourceCulture);
            }
        }
        
        public static string CatalogMaterialsAdded {
            get {
                return ResourceManager.GetString("CatalogMaterialsAdded", resourceCulture);
            }
        }
        
        public static string CatalogMaterialsRemoved {
            get {
                return ResourceManager.GetString("CatalogMaterialsRemoved", resourceCulture);
            }
        }
        
        public static string CatalogNormsChanged {
            get {
                return ResourceManager.GetString("CatalogNormsChanged", resourceCulture);
            }
        }
        
        public static string CatalogSameWorks {
            get {
                return ResourceManager.GetString("CatalogSameWorks", resourceCulture);
            }
        }
        
        public static string CatalogUpdateAvailable {
            get {
                return ResourceManager.GetString("CatalogUpdateAvailable", resourceCulture);
            }
        }
        
        public static string CatalogUpdateButton {
            get {
                return ResourceManager.GetString("CatalogUpdateButton", resourceCulture);
            }
        }
        
        public static string CatalogWorksAdded {
            get {
                return ResourceManager.GetString("CatalogWorksAdded", resourceCulture);
            }
        }
        
        public static string CatalogWorksRemoved {
            get {
                return ResourceManager.GetString("CatalogWorksRemoved", resourceCulture);
            }
        }
        
        public static string CeilingAboveSurvey {
            get {
                return ResourceManager.GetString("CeilingAboveSurvey", resourceCulture);
            }
        }
        
        public static string CeilingAtMark {
            get {
                return ResourceManager.GetString("CeilingAtMark", resourceCulture);
            }
        }
        
        public static string CeilingBase {
            get {
                return ResourceManager.GetString("CeilingBase", resourceCulture);
            }
        }
        
        public static string CeilingEdgeFinish {
            get {
                return ResourceManager.GetString("CeilingEdgeFinish", resourceCulture);
            }
        }
        
        public static string CeilingEmptyZone {
            get {
                return ResourceManager.GetString("CeilingEmptyZone", resourceCulture);
            }
        }
        
        public static string CeilingFixtureConflict {
            get {
                return ResourceManager.GetString("CeilingFixtureConflict", resourceCulture);
            }
        }
        
        public static string CeilingHeight {
            get {
                return ResourceManager.GetString("CeilingHeight", resourceCulture);
            }
        }
        
        public static string CeilingHint {
            get {
                return ResourceManager.GetString("CeilingHint", resourceCulture);
            }
        }
        
        public static string CeilingInvalid {
            get {
                return ResourceManager.GetString("CeilingInvalid", resourceCulture);
            }
        }
        
        public static string CeilingLevelOrStep {
            get {
                return ResourceManager.GetString("CeilingLevelOrStep", resourceCulture);
            }
        }
        
        public static string CeilingOpeningConflict {
            get {
                return ResourceManager.GetString("CeilingOpeningConflict", resourceCulture);
            }
        }
        
        public static string CeilingPlaneFinish {
            get {
                return ResourceManager.GetString("CeilingPlaneFinish", resourceCulture);
            }
        }
        
        public static string CeilingSeeSchedule {
            get {
                return ResourceManager.GetString("CeilingSeeSchedule", resourceCulture);
            }
        }
        
        public static string CeilingStep {
            get {
                return ResourceManager.GetString("CeilingStep", resourceCulture);
            }
        }
        
        public static string CeilingSurveyHeight {
            get {
                return ResourceManager.GetString("CeilingSurveyHeight", resourceCulture);
            }
        }
        
        public static string CeilingUnknownFinish {
            get {
                return ResourceManager.GetString("CeilingUnknownFinish", resourceCulture);
            }
        }
        
        public static string CeilingZones {
            get {
                return ResourceManager.GetString("CeilingZones", resourceCulture);
            }
        }
        
        public static string CheckMaterialNotUsed {
            get {
                return ResourceManager.GetString("CheckMaterialNotUsed", resourceCulture);
            }
        }
        
        public static string CheckMaterialWithoutPrice {
            get {
                return ResourceManager.GetString("CheckMaterialWithoutPrice", resourceCulture);
            }
        }
        
        public static string CheckWorkWithoutMaterials {
            get {
                return ResourceManager.GetString("CheckWorkWithoutMaterials", resourceCulture);
            }
        }
        
        public static string CheckWorkWithoutPrice {
            get {
                return ResourceManager.GetString("CheckWorkWithoutPrice", resourceCulture);
            }
        }
        
        public static string ClimateAdjacentTemperature {
            get {
                return ResourceManager.GetString("ClimateAdjacentTemperature", resourceCulture);
            }
        }
        
        public static string ClimateAirChanges {
            get {
                return ResourceManager.GetString("ClimateAirChanges", resourceCulture);
            }
        }
        
        public static string ClimateAirDensity {
            get {
                return ResourceManager.GetString("ClimateAirDensity", resourceCulture);
            }
        }
        
        public static string ClimateAirflowInsufficient {
            get {
                return ResourceManager.GetString("ClimateAirflowInsufficient", resourceCulture);
            }
        }
        
        public static string ClimateAirflowPerPerson {
            get {
                return ResourceManager.GetString("ClimateAirflowPerPerson", resourceCulture);
            }
        }
        
        public static string ClimateAirHeatCapacity {
            get {
                return ResourceManager.GetString("ClimateAirHeatCapacity", resourceCulture);
            }
        }
        
        public static string ClimateAlbum {
            get {
                return ResourceManager.GetString("ClimateAlbum", resourceCulture);
            }
        }
        
        public static string ClimateAreaManual {
            get {
                return ResourceManager.GetString("ClimateAreaManual", resourceCulture);
            }
        }
        
        public static string ClimateArithmetic {
            get {
                return ResourceManager.GetString("ClimateArithmetic", resourceCulture);
            }
        }
        
        public static string ClimateCeiling {
            get {
                return ResourceManager.GetString("ClimateCeiling", resourceCulture);
            }
        }
        
        public static string ClimateCoolingEnabled {
            get {
                return ResourceManager.GetString("ClimateCoolingEnabled", resourceCulture);
            }
        }
        
        public static string ClimateCoolingInsufficient {
            get {
                return ResourceManager.GetString("ClimateCoolingInsufficient", resourceCulture);
            }
        }
        
        public static string ClimateCoolingMissing {
            get {
                return ResourceManager.GetString("ClimateCoolingMissing", resourceCulture);
            }
        }
        
        public static string ClimateCoolingReservePercent {
            get {
                return ResourceManager.GetString("ClimateCoolingReservePercent", resourceCulture);
            }
        }
        
        public static string ClimateCoolingSection {
            get {
                return ResourceManager.GetString("ClimateCoolingSection", resourceCulture);
            }
        }
        
        public static string ClimateCoolingSource {
            get {
                return ResourceManager.GetString("ClimateCoolingSource", resourceCulture);
            }
        }
        
        public static string ClimateCoolingWattsPerSquareMetre {
            get {
                return ResourceManager.GetString("ClimateCoolingWattsPerSquareMetre", resourceCulture);
            }
        }
        
        public static string ClimateDirectionFactor {
            get {
                return ResourceManager.GetString("ClimateDirectionFactor", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeArea {
            get {
                return ResourceManager.GetString("ClimateEnvelopeArea", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeGeometryMissing {
            get {
                return ResourceManager.GetString("ClimateEnvelopeGeometryMissing", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeNew {
            get {
                return ResourceManager.GetString("ClimateEnvelopeNew", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeRemove {
            get {
                return ResourceManager.GetString("ClimateEnvelopeRemove", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeSave {
            get {
                return ResourceManager.GetString("ClimateEnvelopeSave", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeSection {
            get {
                return ResourceManager.GetString("ClimateEnvelopeSection", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeSource {
            get {
                return ResourceManager.GetString("ClimateEnvelopeSource", resourceCulture);
            }
        }
        
        public static string ClimateEnvelopeSourceMissing {
            get {
                return ResourceManager.GetString("ClimateEnvelopeSourceMissing", resourceCulture);
            }
        }
        
        public static string ClimateEquipmentWatts {
            get {
                return ResourceManager.GetString("ClimateEquipmentWatts", resourceCulture);
            }
        }
        
        public static string ClimateExponent {
            get {
                return ResourceManager.GetString("ClimateExponent", resourceCulture);
            }
        }
        
        public static string ClimateFloor {
            get {
                return ResourceManager.GetString("ClimateFloor", resourceCulture);
            }
        }
        
        public static string ClimateGeometryMissing {
            get {
                return ResourceManager.GetString("ClimateGeometryMissing", resourceCulture);
            }
        }
        
        public static string ClimateGlazing {
            get {
                return ResourceManager.GetString("ClimateGlazing", resourceCulture);
            }
        }
        
        public static string ClimateGlazingSolarTransmittance {
            get {
                return ResourceManager.GetString("ClimateGlazingSolarTransmittance", resourceCulture);
            }
        }
        
        public static string ClimateHeaterRatingMissing {
            get {
                return ResourceManager.GetString("ClimateHeaterRatingMissing", resourceCulture);
            }
        }
        
        public static string ClimateHeatingAirMissing {
            get {
                return ResourceManager.GetString("ClimateHeatingAirMissing", resourceCulture);
            }
        }
        
        public static string ClimateHeatingEnabled {
            get {
                return ResourceManager.GetString("ClimateHeatingEnabled", resourceCulture);
            }
        }
        
        public static string ClimateHeatingInputMissing {
            get {
                return ResourceManager.GetString("ClimateHeatingInputMissing", resourceCulture);
            }
        }
        
        public static string ClimateHeatingInsufficient {
            get {
                return ResourceManager.GetString("ClimateHeatingInsufficient", resourceCulture);
            }
        }
        
        public static string ClimateHeatingReservePercent {
            get {
                return ResourceManager.GetString("ClimateHeatingReservePercent", resourceCulture);
            }
        }
        
        public static string ClimateHeatingSection {
            get {
                return ResourceManager.GetString("ClimateHeatingSection", resourceCulture);
            }
        }
        
        public static string ClimateHeatingSource {
            get {
                return ResourceManager.GetString("ClimateHeatingSource", resourceCulture);
            }
        }
        
        public static string ClimateInputsMissing {
            get {
                return ResourceManager.GetString("ClimateInputsMissing", resourceCulture);
            }
        }
        
        public static string ClimateInsideTemperature {
            get {
                return ResourceManager.GetString("ClimateInsideTemperature", resourceCulture);
            }
        }
        
        public static string ClimateInstalledHeaterPower {
            get {
                return ResourceManager.GetString("ClimateInstalledHeaterPower", resourceCulture);
            }
        }
        
        public static string ClimateInvalid {
            get {
                return ResourceManager.GetString("ClimateInvalid", resourceCulture);
            }
        }
        
        public static string ClimateLogarithmic {
            get {
                return ResourceManager.GetString("ClimateLogarithmic", resourceCulture);
            }
        }
        
        public static string ClimateManual {
            get {
                return ResourceManager.GetString("ClimateManual", resourceCulture);
            }
        }
        
        public static string ClimateMinimumAirflow {
            get {
                return ResourceManager.GetString("ClimateMinimumAirflow", resourceCulture);
            }
        }
        
        public static string ClimateNotCalculated {
            get {
                return ResourceManager.GetString("ClimateNotCalculated", resourceCulture);
            }
        }
        
        public static string ClimateOutsideTemperature {
            get {
                return ResourceManager.GetString("ClimateOutsideTemperature", resourceCulture);
            }
        }
        
        public static string ClimatePeople {
            get {
                return ResourceManager.GetString("ClimatePeople", resourceCulture);
            }
        }
        
        public static string ClimatePowerColumn {
            get {
                return ResourceManager.GetString("ClimatePowerColumn", resourceCulture);
            }
        }
        
        public static string ClimateRadiatorMissing {
            get {
                return ResourceManager.GetString("ClimateRadiatorMissing", resourceCulture);
            }
        }
        
        public static string ClimateRadiatorSection {
            get {
                return ResourceManager.GetString("ClimateRadiatorSection", resourceCulture);
            }
        }
        
        public static string ClimateRadiatorSource {
            get {
                return ResourceManager.GetString("ClimateRadiatorSource", resourceCulture);
            }
        }
        
        public static string ClimateRatedDelta {
            get {
                return ResourceManager.GetString("ClimateRatedDelta", resourceCulture);
            }
        }
        
        public static string ClimateRequiredAirChanges {
            get {
                return ResourceManager.GetString("ClimateRequiredAirChanges", resourceCulture);
            }
        }
        
        public static string ClimateReturnTemperature {
            get {
                return ResourceManager.GetString("ClimateReturnTemperature", resourceCulture);
            }
        }
        
        public static string ClimateScope {
            get {
                return ResourceManager.GetString("ClimateScope", resourceCulture);
            }
        }
        
        public static string ClimateSectionWatts {
            get {
                return ResourceManager.GetString("ClimateSectionWatts", resourceCulture);
            }
        }
        
        public static string ClimateSelectedAirflow {
            get {
                return ResourceManager.GetString("ClimateSelectedAirflow", resourceCulture);
            }
        }
        
        public static string ClimateSelectedCoolingWatts {
            get {
                return ResourceManager.GetString("ClimateSelectedCoolingWatts", resourceCulture);
            }
        }
        
        public static string ClimateSelectedSummary {
            get {
                return ResourceManager.GetString("ClimateSelectedSummary", resourceCulture);
            }
        }
        
        public static string ClimateSolarFactor {
            get {
                return ResourceManager.GetString("ClimateSolarFactor", resourceCulture);
            }
        }
        
        public static string ClimateSolarIrradiance {
            get {
                return ResourceManager.GetString("ClimateSolarIrradiance", resourceCulture);
            }
        }
        
        public static string ClimateSourcesColumn {
            get {
                return ResourceManager.GetString("ClimateSourcesColumn", resourceCulture);
            }
        }
        
        public static string ClimateSummary {
            get {
                return ResourceManager.GetString("ClimateSummary", resourceCulture);
            }
        }
        
        public static string ClimateSupplyTemperature {
            get {
                return ResourceManager.GetString("ClimateSupplyTemperature", resourceCulture);
            }
        }
        
        public static string ClimateTemperatureMissing {
            get {
                return ResourceManager.GetString("ClimateTemperatureMissing", resourceCulture);
            }
        }
        
        public static string ClimateTitle {
            get {
                return ResourceManager.GetString("ClimateTitle", resourceCulture);
            }
        }
        
        public static string ClimateTransmittance {
            get {
                return ResourceManager.GetString("ClimateTransmittance", resourceCulture);
            }
        }
        
        public static string ClimateUndo {
            get {
                return ResourceManager.GetString("ClimateUndo", resourceCulture);
            }
        }
        
        public static string ClimateVentilationEnabled {
            get {
                return ResourceManager.GetString("ClimateVentilationEnabled", resourceCulture);
            }
        }
        
        public static string ClimateVentilationMissing {
            get {
                return ResourceManager.GetString("ClimateVentilationMissing", resourceCulture);
            }
        }
    }
}
