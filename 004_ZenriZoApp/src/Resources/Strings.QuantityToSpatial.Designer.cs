namespace ZenriZo.App.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Strings {

        /// <summary>
        ///   Looks up a localized string similar to {0}/{1} total.
        /// </summary>
        public static string QuantityLine {
            get {
                return ResourceManager.GetString("QuantityLine", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} known total.
        /// </summary>
        public static string QuantityTotal {
            get {
                return ResourceManager.GetString("QuantityTotal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Draft {0} is open read-only because another ZenriZo instance owns it.
        /// </summary>
        public static string ReadOnlyOpen {
            get {
                return ResourceManager.GetString("ReadOnlyOpen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Offline draft read-only.
        /// </summary>
        public static string ReadOnlyTitle {
            get {
                return ResourceManager.GetString("ReadOnlyTitle", resourceCulture);
            }
        }

        public static string RecentMissing {
            get {
                return ResourceManager.GetString("RecentMissing", resourceCulture);
            }
        }

        public static string RecoveredErrorReport {
            get {
                return ResourceManager.GetString("RecoveredErrorReport", resourceCulture);
            }
        }

        public static string RecoveryQuestion {
            get {
                return ResourceManager.GetString("RecoveryQuestion", resourceCulture);
            }
        }

        public static string RecoveryTitle {
            get {
                return ResourceManager.GetString("RecoveryTitle", resourceCulture);
            }
        }

        public static string RedoNamed {
            get {
                return ResourceManager.GetString("RedoNamed", resourceCulture);
            }
        }

        public static string RedoneNotice {
            get {
                return ResourceManager.GetString("RedoneNotice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Returned draft {0} is not saved at full resolution. Saving here might downsample the original. Use the preview until you pick any move, resize, or drag point again.
        /// </summary>
        public static string ReferenceUseDraft {
            get {
                return ResourceManager.GetString("ReferenceUseDraft", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete
        /// </summary>
        public static string RemoveVariant {
            get {
                return ResourceManager.GetString("RemoveVariant", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Allow anonymous technical crash summary for product improvement
        /// </summary>
        public static string ReportAfterCrash {
            get {
                return ResourceManager.GetString("ReportAfterCrash", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The sanitized technical report was copied to the clipboard.
        /// </summary>
        public static string ReportCopied {
            get {
                return ResourceManager.GetString("ReportCopied", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy report
        /// </summary>
        public static string ReportCopy {
            get {
                return ResourceManager.GetString("ReportCopy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The report contains technical diagnostics without drawing names, file paths, or measurements.
        /// </summary>
        public static string ReportExplanation {
            get {
                return ResourceManager.GetString("ReportExplanation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plain text
        /// </summary>
        public static string ReportFileType {
            get {
                return ResourceManager.GetString("ReportFileType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last recovered crash
        /// </summary>
        public static string ReportHeading {
            get {
                return ResourceManager.GetString("ReportHeading", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open support
        /// </summary>
        public static string ReportOpenSupport {
            get {
                return ResourceManager.GetString("ReportOpenSupport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save report
        /// </summary>
        public static string ReportSave {
            get {
                return ResourceManager.GetString("ReportSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The sanitized technical report was saved.
        /// </summary>
        public static string ReportSaved {
            get {
                return ResourceManager.GetString("ReportSaved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Crash report
        /// </summary>
        public static string ReportTitle {
            get {
                return ResourceManager.GetString("ReportTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Restore
        /// </summary>
        public static string Restore {
            get {
                return ResourceManager.GetString("Restore", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to a survey face
        /// </summary>
        public static string RightFaceSurvey {
            get {
                return ResourceManager.GetString("RightFaceSurvey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Angular: {0}.
        /// </summary>
        public static string RoomAngles {
            get {
                return ResourceManager.GetString("RoomAngles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Balcony
        /// </summary>
        public static string RoomBalcony {
            get {
                return ResourceManager.GetString("RoomBalcony", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bathroom
        /// </summary>
        public static string RoomBathroom {
            get {
                return ResourceManager.GetString("RoomBathroom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bedroom
        /// </summary>
        public static string RoomBedroom {
            get {
                return ResourceManager.GetString("RoomBedroom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ceiling coat
        /// </summary>
        public static string RoomCeiling {
            get {
                return ResourceManager.GetString("RoomCeiling", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Complete the closed contour before calculating area.
        /// </summary>
        public static string RoomCloseContour {
            get {
                return ResourceManager.GetString("RoomCloseContour", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Corridor
        /// </summary>
        public static string RoomCorridor {
            get {
                return ResourceManager.GetString("RoomCorridor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create room area
        /// </summary>
        public static string RoomCreate {
            get {
                return ResourceManager.GetString("RoomCreate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Diagonals: —.
        /// </summary>
        public static string RoomDiagonals {
            get {
                return ResourceManager.GetString("RoomDiagonals", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Measurements: {0}; {1}.
        /// </summary>
        public static string RoomDiagonalsCount {
            get {
                return ResourceManager.GetString("RoomDiagonalsCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Input two diagonals of apartment: diagonal and/or internal diagonal. Compass and external edges may be saved separately.
        /// </summary>
        public static string RoomDiagonalsHint {
            get {
                return ResourceManager.GetString("RoomDiagonalsHint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create from finish
        /// </summary>
        public static string RoomFinishByType {
            get {
                return ResourceManager.GetString("RoomFinishByType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create from {0}
        /// </summary>
        public static string RoomFinishByTypeOf {
            get {
                return ResourceManager.GetString("RoomFinishByTypeOf", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ceiling coat
        /// </summary>
        public static string RoomFinishCeiling {
            get {
                return ResourceManager.GetString("RoomFinishCeiling", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cornice coat
        /// </summary>
        public static string RoomFinishCornice {
            get {
                return ResourceManager.GetString("RoomFinishCornice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Finish coats
        /// </summary>
        public static string RoomFinishes {
            get {
                return ResourceManager.GetString("RoomFinishes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Finished floor
        /// </summary>
        public static string RoomFinishFloor {
            get {
                return ResourceManager.GetString("RoomFinishFloor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Skirting/plinth coat
        /// </summary>
        public static string RoomFinishSkirting {
            get {
                return ResourceManager.GetString("RoomFinishSkirting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wall coat
        /// </summary>
        public static string RoomFinishWalls {
            get {
                return ResourceManager.GetString("RoomFinishWalls", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hall
        /// </summary>
        public static string RoomHall {
            get {
                return ResourceManager.GetString("RoomHall", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Draw the approximate area contour by clicking corners on the canvas and double-click/Enter to finish, or press Middle mouse to close automatically; press Esc to cancel. Asterisk contours are calculated by Shoelace formula and displayed in m². Right-click a drawing operator row to add it to the selected contour.
        /// </summary>
        public static string RoomHint {
            get {
                return ResourceManager.GetString("RoomHint", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select a room contour to edit.
        /// </summary>
        public static string RoomInvalid {
            get {
                return ResourceManager.GetString("RoomInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kitchen
        /// </summary>
        public static string RoomKitchen {
            get {
                return ResourceManager.GetString("RoomKitchen", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Living
        /// </summary>
        public static string RoomLiving {
            get {
                return ResourceManager.GetString("RoomLiving", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loggia
        /// </summary>
        public static string RoomLoggia {
            get {
                return ResourceManager.GetString("RoomLoggia", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Measurements: not measured.
        /// </summary>
        public static string RoomMeasurements {
            get {
                return ResourceManager.GetString("RoomMeasurements", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Area name
        /// </summary>
        public static string RoomName {
            get {
                return ResourceManager.GetString("RoomName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The polygon must not contain a zero-area three-point line.
        /// </summary>
        public static string RoomNoTriangle {
            get {
                return ResourceManager.GetString("RoomNoTriangle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Other area
        /// </summary>
        public static string RoomOther {
            get {
                return ResourceManager.GetString("RoomOther", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Storage
        /// </summary>
        public static string RoomStorage {
            get {
                return ResourceManager.GetString("RoomStorage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rooms: {0}; total floor area {1} m².
        /// </summary>
        public static string RoomSummary {
            get {
                return ResourceManager.GetString("RoomSummary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apartment areas
        /// </summary>
        public static string RoomTitle {
            get {
                return ResourceManager.GetString("RoomTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to WC
        /// </summary>
        public static string RoomToilet {
            get {
                return ResourceManager.GetString("RoomToilet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type
        /// </summary>
        public static string RoomTypeLabel {
            get {
                return ResourceManager.GetString("RoomTypeLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unspecified
        /// </summary>
        public static string RoomUnspecified {
            get {
                return ResourceManager.GetString("RoomUnspecified", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total surface work: walls {0}; ceiling {1}; floor & skirting {2}; corners {3}.
        /// </summary>
        public static string RoomWorks {
            get {
                return ResourceManager.GetString("RoomWorks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Acoustic
        /// </summary>
        public static string RoughAcoustic {
            get {
                return ResourceManager.GetString("RoughAcoustic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Additional material
        /// </summary>
        public static string RoughAdditional {
            get {
                return ResourceManager.GetString("RoughAdditional", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Align floor to Z level
        /// </summary>
        public static string RoughAlignFloor {
            get {
                return ResourceManager.GetString("RoughAlignFloor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Assumed finish level
        /// </summary>
        public static string RoughAssumed {
            get {
                return ResourceManager.GetString("RoughAssumed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Final skim plaster over base, mm
        /// </summary>
        public static string RoughAssumedPlaster {
            get {
                return ResourceManager.GetString("RoughAssumedPlaster", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Assumptions
        /// </summary>
        public static string RoughAssumptions {
            get {
                return ResourceManager.GetString("RoughAssumptions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Average
        /// </summary>
        public static string RoughAverage {
            get {
                return ResourceManager.GetString("RoughAverage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Base
        /// </summary>
        public static string RoughBase {
            get {
                return ResourceManager.GetString("RoughBase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Basis
        /// </summary>
        public static string RoughBasisLabel {
            get {
                return ResourceManager.GetString("RoughBasisLabel", resourceCulture);
            }
        }

        public static string RoughBeaconPitch {
            get {
                return ResourceManager.GetString("RoughBeaconPitch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Beacon pitch, mm
        /// </summary>
        public static string RoughBeacons {
            get {
                return ResourceManager.GetString("RoughBeacons", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bottom
        /// </summary>
        public static string RoughBottom {
            get {
                return ResourceManager.GetString("RoughBottom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Covering
        /// </summary>
        public static string RoughCovering {
            get {
                return ResourceManager.GetString("RoughCovering", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Draw level
        /// </summary>
        public static string RoughDraw {
            get {
                return ResourceManager.GetString("RoughDraw", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty
        /// </summary>
        public static string RoughEmptyZone {
            get {
                return ResourceManager.GetString("RoughEmptyZone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End
        /// </summary>
        public static string RoughEnd {
            get {
                return ResourceManager.GetString("RoughEnd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Finished held level
        /// </summary>
        public static string RoughFinishedLevel {
            get {
                return ResourceManager.GetString("RoughFinishedLevel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tie corners to one Z and return zero floor slope
        /// </summary>
        public static string RoughFloorApproximation {
            get {
                return ResourceManager.GetString("RoughFloorApproximation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} target; source: {1}
        /// </summary>
        public static string RoughFromWallSurvey {
            get {
                return ResourceManager.GetString("RoughFromWallSurvey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insufficient
        /// </summary>
        public static string RoughInsufficient {
            get {
                return ResourceManager.GetString("RoughInsufficient", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rough level is not set.
        /// </summary>
        public static string RoughInvalid {
            get {
                return ResourceManager.GetString("RoughInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layer thicknesses must not be negative.
        /// </summary>
        public static string RoughLayerRange {
            get {
                return ResourceManager.GetString("RoughLayerRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Level mode
        /// </summary>
        public static string RoughLevelMode {
            get {
                return ResourceManager.GetString("RoughLevelMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to level
        /// </summary>
        public static string RoughMesh {
            get {
                return ResourceManager.GetString("RoughMesh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum plaster, mm
        /// </summary>
        public static string RoughMinimumPlaster {
            get {
                return ResourceManager.GetString("RoughMinimumPlaster", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select a wall to calculate its plane.
        /// </summary>
        public static string RoughMissingWall {
            get {
                return ResourceManager.GetString("RoughMissingWall", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing dry layer.
        /// </summary>
        public static string RoughMissingWork {
            get {
                return ResourceManager.GetString("RoughMissingWork", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create one of wall room faces by tilt survey; other faces may be selected later.
        /// </summary>
        public static string RoughNoWallSurvey {
            get {
                return ResourceManager.GetString("RoughNoWallSurvey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wall level
        /// </summary>
        public static string RoughPlane {
            get {
                return ResourceManager.GetString("RoughPlane", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plaster
        /// </summary>
        public static string RoughPlaster {
            get {
                return ResourceManager.GetString("RoughPlaster", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Product checks
        /// </summary>
        public static string RoughProductChecks {
            get {
                return ResourceManager.GetString("RoughProductChecks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Product limit: {0}. ZenriZo calculates, but does not guarantee product selection; read the package and other active project materials.
        /// </summary>
        public static string RoughProductWarning {
            get {
                return ResourceManager.GetString("RoughProductWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redraw level
        /// </summary>
        public static string RoughRedraw {
            get {
                return ResourceManager.GetString("RoughRedraw", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Equalizing layer
        /// </summary>
        public static string RoughScreed {
            get {
                return ResourceManager.GetString("RoughScreed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Equalizing minimum/generated average, mm
        /// </summary>
        public static string RoughScreedThickness {
            get {
                return ResourceManager.GetString("RoughScreedThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start
        /// </summary>
        public static string RoughStart {
            get {
                return ResourceManager.GetString("RoughStart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insulation
        /// </summary>
        public static string RoughThermal {
            get {
                return ResourceManager.GetString("RoughThermal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Thickness, mm
        /// </summary>
        public static string RoughThickness {
            get {
                return ResourceManager.GetString("RoughThickness", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Top
        /// </summary>
        public static string RoughTop {
            get {
                return ResourceManager.GetString("RoughTop", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update level
        /// </summary>
        public static string RoughUpdate {
            get {
                return ResourceManager.GetString("RoughUpdate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Perimeter uplift height, mm
        /// </summary>
        public static string RoughUpturn {
            get {
                return ResourceManager.GetString("RoughUpturn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Volume
        /// </summary>
        public static string RoughVolume {
            get {
                return ResourceManager.GetString("RoughVolume", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add wall
        /// </summary>
        public static string RoughWallAdd {
            get {
                return ResourceManager.GetString("RoughWallAdd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Waterproofing
        /// </summary>
        public static string RoughWaterproofing {
            get {
                return ResourceManager.GetString("RoughWaterproofing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Zone
        /// </summary>
        public static string RoughZone {
            get {
                return ResourceManager.GetString("RoughZone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Applies to
        /// </summary>
        public static string RulesApply {
            get {
                return ResourceManager.GetString("RulesApply", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} center height must be a positive bathroom mounting height.
        /// </summary>
        public static string RulesBathroomBasis {
            get {
                return ResourceManager.GetString("RulesBathroomBasis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Vertical clearance must additionally be positive.
        /// </summary>
        public static string RulesClimateBasis {
            get {
                return ResourceManager.GetString("RulesClimateBasis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disabled
        /// </summary>
        public static string RulesDisabled {
            get {
                return ResourceManager.GetString("RulesDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disabled rules
        /// </summary>
        public static string RulesDisabledHeading {
            get {
                return ResourceManager.GetString("RulesDisabledHeading", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} center height must be positive.
        /// </summary>
        public static string RulesElectricalBasis {
            get {
                return ResourceManager.GetString("RulesElectricalBasis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enabled
        /// </summary>
        public static string RulesEnabled {
            get {
                return ResourceManager.GetString("RulesEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Place at least one fixture in this space to evaluate its published criterion.
        /// </summary>
        public static string RulesFixtureMissing {
            get {
                return ResourceManager.GetString("RulesFixtureMissing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} needs a comparable dimension above zero; bedroom depth may instead use a non-zero frontal distance.
        /// </summary>
        public static string RulesGeometryBasis {
            get {
                return ResourceManager.GetString("RulesGeometryBasis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rule values contain an invalid number; disabled rules were ignored.
        /// </summary>
        public static string RulesInvalid {
            get {
                return ResourceManager.GetString("RulesInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} center height must be positive.
        /// </summary>
        public static string RulesLightingBasis {
            get {
                return ResourceManager.GetString("RulesLightingBasis", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select rule
        /// </summary>
        public static string RulesSelect {
            get {
                return ResourceManager.GetString("RulesSelect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} {1} {2}
        /// </summary>
        public static string RulesSourceNote {
            get {
                return ResourceManager.GetString("RulesSourceNote", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}, {1}
        /// </summary>
        public static string RulesSourceNumber {
            get {
                return ResourceManager.GetString("RulesSourceNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}; {1}
        /// </summary>
        public static string RulesSourceScope {
            get {
                return ResourceManager.GetString("RulesSourceScope", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apply published minimum
        /// </summary>
        public static string RulesTitle {
            get {
                return ResourceManager.GetString("RulesTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setting change
        /// </summary>
        public static string RulesUndo {
            get {
                return ResourceManager.GetString("RulesUndo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Could not save the draft.
        /// </summary>
        public static string SaveFailed {
            get {
                return ResourceManager.GetString("SaveFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} fixtures.
        /// </summary>
        public static string SelectedFixtures {
            get {
                return ResourceManager.GetString("SelectedFixtures", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} height marks.
        /// </summary>
        public static string SelectedHeightMarks {
            get {
                return ResourceManager.GetString("SelectedHeightMarks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} notes.
        /// </summary>
        public static string SelectedNotes {
            get {
                return ResourceManager.GetString("SelectedNotes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} objects.
        /// </summary>
        public static string SelectedObjects {
            get {
                return ResourceManager.GetString("SelectedObjects", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} openings.
        /// </summary>
        public static string SelectedOpenings {
            get {
                return ResourceManager.GetString("SelectedOpenings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} area contours.
        /// </summary>
        public static string SelectedRooms {
            get {
                return ResourceManager.GetString("SelectedRooms", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} walls.
        /// </summary>
        public static string SelectedWalls {
            get {
                return ResourceManager.GetString("SelectedWalls", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} accessible.
        /// </summary>
        public static string ServiceAccessible {
            get {
                return ResourceManager.GetString("ServiceAccessible", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Album.
        /// </summary>
        public static string ServiceAlbum {
            get {
                return ResourceManager.GetString("ServiceAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Service box {0}×{1}×{2} mm from {3}.
        /// </summary>
        public static string ServiceBox {
            get {
                return ResourceManager.GetString("ServiceBox", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Chase.
        /// </summary>
        public static string ServiceChase {
            get {
                return ResourceManager.GetString("ServiceChase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cold.
        /// </summary>
        public static string ServiceCold {
            get {
                return ResourceManager.GetString("ServiceCold", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Collapsed.
        /// </summary>
        public static string ServiceCollapsed {
            get {
                return ResourceManager.GetString("ServiceCollapsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Collector.
        /// </summary>
        public static string ServiceCollector {
            get {
                return ResourceManager.GetString("ServiceCollector", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to component.
        /// </summary>
        public static string ServiceComponent {
            get {
                return ResourceManager.GetString("ServiceComponent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} components.
        /// </summary>
        public static string ServiceComponents {
            get {
                return ResourceManager.GetString("ServiceComponents", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Finished Z {0} mm.
        /// </summary>
        public static string ServiceComponentZ {
            get {
                return ResourceManager.GetString("ServiceComponentZ", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Condensate.
        /// </summary>
        public static string ServiceCondensate {
            get {
                return ResourceManager.GetString("ServiceCondensate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} routes.
        /// </summary>
        public static string ServiceCount {
            get {
                return ResourceManager.GetString("ServiceCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Coupling.
        /// </summary>
        public static string ServiceCoupling {
            get {
                return ResourceManager.GetString("ServiceCoupling", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to State {0} mm, {1} degrees, uphill {2}.
        /// </summary>
        public static string ServiceCriterionMissing {
            get {
                return ResourceManager.GetString("ServiceCriterionMissing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Depth {0} mm.
        /// </summary>
        public static string ServiceDepth {
            get {
                return ResourceManager.GetString("ServiceDepth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Diameter {0} mm.
        /// </summary>
        public static string ServiceDiameter {
            get {
                return ResourceManager.GetString("ServiceDiameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Draw
        /// </summary>
        public static string ServiceDraw {
            get {
                return ResourceManager.GetString("ServiceDraw", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Double-click finishes the visual path; Esc cancels. Saving stores schematic points only and does not calculate pipe sizing. Choose a new trade route separately; the current one is not changed.
        /// </summary>
        public static string ServiceDrawPrompt {
            get {
                return ResourceManager.GetString("ServiceDrawPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Elbow right {0}, left {1} mm; into vertical {2} mm.
        /// </summary>
        public static string ServiceElbow {
            get {
                return ResourceManager.GetString("ServiceElbow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End across {0} mm.
        /// </summary>
        public static string ServiceEndAcross {
            get {
                return ResourceManager.GetString("ServiceEndAcross", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End along {0} mm.
        /// </summary>
        public static string ServiceEndAlong {
            get {
                return ResourceManager.GetString("ServiceEndAlong", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End finished Z {0} mm.
        /// </summary>
        public static string ServiceEndHeight {
            get {
                return ResourceManager.GetString("ServiceEndHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to End {0}.
        /// </summary>
        public static string ServiceEndOwner {
            get {
                return ResourceManager.GetString("ServiceEndOwner", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Points {0}: {1}→{2}.
        /// </summary>
        public static string ServiceEndpointPair {
            get {
                return ResourceManager.GetString("ServiceEndpointPair", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Endpoints {0}↔{1}, {2}; long {3} mm, including {4} bends.
        /// </summary>
        public static string ServiceEndpoints {
            get {
                return ResourceManager.GetString("ServiceEndpoints", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fan.
        /// </summary>
        public static string ServiceFan {
            get {
                return ResourceManager.GetString("ServiceFan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        public static string ServiceFilter {
            get {
                return ResourceManager.GetString("ServiceFilter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flow.
        /// </summary>
        public static string ServiceFlow {
            get {
                return ResourceManager.GetString("ServiceFlow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not available — add finish, invert, or target.
        /// </summary>
        public static string ServiceGeometryEnough {
            get {
                return ResourceManager.GetString("ServiceGeometryEnough", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hatch {0}×{1} mm from {2}.
        /// </summary>
        public static string ServiceHatch {
            get {
                return ResourceManager.GetString("ServiceHatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} height {1}/{2} mm — {3}.
        /// </summary>
        public static string ServiceHeight {
            get {
                return ResourceManager.GetString("ServiceHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hot.
        /// </summary>
        public static string ServiceHot {
            get {
                return ResourceManager.GetString("ServiceHot", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} inaccessible.
        /// </summary>
        public static string ServiceInaccessible {
            get {
                return ResourceManager.GetString("ServiceInaccessible", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inspection.
        /// </summary>
        public static string ServiceInspection {
            get {
                return ResourceManager.GetString("ServiceInspection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The component length and a matching start/end elevation define a vertical inclination.
        /// </summary>
        public static string ServiceInvalid {
            get {
                return ResourceManager.GetString("ServiceInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Length {0} mm.
        /// </summary>
        public static string ServiceLength {
            get {
                return ResourceManager.GetString("ServiceLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Long run.
        /// </summary>
        public static string ServiceLongRun {
            get {
                return ResourceManager.GetString("ServiceLongRun", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Material {0}.
        /// </summary>
        public static string ServiceMaterial {
            get {
                return ResourceManager.GetString("ServiceMaterial", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum run {0}.
        /// </summary>
        public static string ServiceMaximumRun {
            get {
                return ResourceManager.GetString("ServiceMaximumRun", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} m.
        /// </summary>
        public static string ServiceMeter {
            get {
                return ResourceManager.GetString("ServiceMeter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimum slope {0}.
        /// </summary>
        public static string ServiceMinimumSlope {
            get {
                return ResourceManager.GetString("ServiceMinimumSlope", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select an explicit architecture anchor before calculation. A wall is stored reliably; an opening or room cannot be guessed from wall selection.
        /// </summary>
        public static string ServiceMissingAnchor {
            get {
                return ResourceManager.GetString("ServiceMissingAnchor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Component
        /// </summary>
        public static string ServiceNewComponent {
            get {
                return ResourceManager.GetString("ServiceNewComponent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New route
        /// </summary>
        public static string ServiceNewRoute {
            get {
                return ResourceManager.GetString("ServiceNewRoute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cold or source-capable hot route.
        /// </summary>
        public static string ServiceNoDrainTarget {
            get {
                return ResourceManager.GetString("ServiceNoDrainTarget", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No owner — finish is wall + distance.
        /// </summary>
        public static string ServiceNoOwner {
            get {
                return ResourceManager.GetString("ServiceNoOwner", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} offsets {1}/{2} mm.
        /// </summary>
        public static string ServiceOffsets {
            get {
                return ResourceManager.GetString("ServiceOffsets", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parts album.
        /// </summary>
        public static string ServicePartsAlbum {
            get {
                return ResourceManager.GetString("ServicePartsAlbum", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One service component is one unit; scope is counted once per component.
        /// </summary>
        public static string ServicePieceUnit {
            get {
                return ResourceManager.GetString("ServicePieceUnit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pipe.
        /// </summary>
        public static string ServicePipe {
            get {
                return ResourceManager.GetString("ServicePipe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Place
        /// </summary>
        public static string ServicePlace {
            get {
                return ResourceManager.GetString("ServicePlace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Click the registered part, pick a connection, then finish the measurement.
        /// </summary>
        public static string ServicePlacePrompt {
            get {
                return ResourceManager.GetString("ServicePlacePrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plan legend: thicker strokes mean higher relative Z; a horizontal measurement is a distance, while vertical deltas are signed.
        /// </summary>
        public static string ServicePlanLegend {
            get {
                return ResourceManager.GetString("ServicePlanLegend", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} points.
        /// </summary>
        public static string ServicePointCount {
            get {
                return ResourceManager.GetString("ServicePointCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to —.
        /// </summary>
        public static string ServicePoints {
            get {
                return ResourceManager.GetString("ServicePoints", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Position along {0} mm, across {1} mm, finish {2} mm.
        /// </summary>
        public static string ServicePosition {
            get {
                return ResourceManager.GetString("ServicePosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Price.
        /// </summary>
        public static string ServicePrice {
            get {
                return ResourceManager.GetString("ServicePrice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} {1}.
        /// </summary>
        public static string ServiceProduct {
            get {
                return ResourceManager.GetString("ServiceProduct", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: {1}.
        /// </summary>
        public static string ServicePurchaseSummary {
            get {
                return ResourceManager.GetString("ServicePurchaseSummary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Refrigerant.
        /// </summary>
        public static string ServiceRefrigerant {
            get {
                return ResourceManager.GetString("ServiceRefrigerant", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove
        /// </summary>
        public static string ServiceRemoveComponent {
            get {
                return ResourceManager.GetString("ServiceRemoveComponent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete
        /// </summary>
        public static string ServiceRemoveRoute {
            get {
                return ResourceManager.GetString("ServiceRemoveRoute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reserve.
        /// </summary>
        public static string ServiceReserve {
            get {
                return ResourceManager.GetString("ServiceReserve", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Return.
        /// </summary>
        public static string ServiceReturn {
            get {
                return ResourceManager.GetString("ServiceReturn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Riser.
        /// </summary>
        public static string ServiceRiser {
            get {
                return ResourceManager.GetString("ServiceRiser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Routes
        /// </summary>
        public static string ServiceRoutes {
            get {
                return ResourceManager.GetString("ServiceRoutes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drainage c. 40 mm, plumbing/hot ~16 mm, sampling ≤150 mm.
        /// </summary>
        public static string ServiceRouteSummary {
            get {
                return ResourceManager.GetString("ServiceRouteSummary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save
        /// </summary>
        public static string ServiceSaveComponent {
            get {
                return ResourceManager.GetString("ServiceSaveComponent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save points
        /// </summary>
        public static string ServiceSavePoints {
            get {
                return ResourceManager.GetString("ServiceSavePoints", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scope.
        /// </summary>
        public static string ServiceScope {
            get {
                return ResourceManager.GetString("ServiceScope", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sewer.
        /// </summary>
        public static string ServiceSewer {
            get {
                return ResourceManager.GetString("ServiceSewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to slope.
        /// </summary>
        public static string ServiceSlopeGeneric {
            get {
                return ResourceManager.GetString("ServiceSlopeGeneric", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Uphill.
        /// </summary>
        public static string ServiceSlopeProblem {
            get {
                return ResourceManager.GetString("ServiceSlopeProblem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Source.
        /// </summary>
        public static string ServiceSource {
            get {
                return ResourceManager.GetString("ServiceSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start across {0} mm.
        /// </summary>
        public static string ServiceStartAcross {
            get {
                return ResourceManager.GetString("ServiceStartAcross", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start along {0} mm.
        /// </summary>
        public static string ServiceStartAlong {
            get {
                return ResourceManager.GetString("ServiceStartAlong", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start finished Z {0} mm.
        /// </summary>
        public static string ServiceStartHeight {
            get {
                return ResourceManager.GetString("ServiceStartHeight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Start {0}.
        /// </summary>
        public static string ServiceStartOwner {
            get {
                return ResourceManager.GetString("ServiceStartOwner", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Supply.
        /// </summary>
        public static string ServiceSupply {
            get {
                return ResourceManager.GetString("ServiceSupply", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Supply vent.
        /// </summary>
        public static string ServiceSupplyVent {
            get {
                return ResourceManager.GetString("ServiceSupplyVent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tee plan {0}→{1} {2}→{3} mm.
        /// </summary>
        public static string ServiceTee {
            get {
                return ResourceManager.GetString("ServiceTee", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Services, plumbing, and climate.
        /// </summary>
        public static string ServiceTitle {
            get {
                return ResourceManager.GetString("ServiceTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change
        /// </summary>
        public static string ServiceUndo {
            get {
                return ResourceManager.GetString("ServiceUndo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Uphill drain segment.
        /// </summary>
        public static string ServiceUphill {
            get {
                return ResourceManager.GetString("ServiceUphill", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Valve.
        /// </summary>
        public static string ServiceValve {
            get {
                return ResourceManager.GetString("ServiceValve", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ventilation.
        /// </summary>
        public static string ServiceVentilation {
            get {
                return ResourceManager.GetString("ServiceVentilation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Width {0} mm.
        /// </summary>
        public static string ServiceWidth {
            get {
                return ResourceManager.GetString("ServiceWidth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm
        /// </summary>
        public static string SettingsConfirm {
            get {
                return ResourceManager.GetString("SettingsConfirm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export
        /// </summary>
        public static string SettingsExport {
            get {
                return ResourceManager.GetString("SettingsExport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setting preset exported.
        /// </summary>
        public static string SettingsExported {
            get {
                return ResourceManager.GetString("SettingsExported", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected setting file is not readable.
        /// </summary>
        public static string SettingsFailed {
            get {
                return ResourceManager.GetString("SettingsFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ZenriZo setting preset
        /// </summary>
        public static string SettingsFileType {
            get {
                return ResourceManager.GetString("SettingsFileType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import
        /// </summary>
        public static string SettingsImport {
            get {
                return ResourceManager.GetString("SettingsImport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change setting preset
        /// </summary>
        public static string SettingsUndo {
            get {
                return ResourceManager.GetString("SettingsUndo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New sheet title
        /// </summary>
        public static string SheetAddTitle {
            get {
                return ResourceManager.GetString("SheetAddTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ceilings
        /// </summary>
        public static string SheetCeilings {
            get {
                return ResourceManager.GetString("SheetCeilings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} is reserved for a later ZenriZo trade release. Ceilings, electrics, plumbing, flooring, wall finishes, and lighting are implemented; furniture, demolition, and estimating remain later.
        /// </summary>
        public static string SheetComingSoon {
            get {
                return ResourceManager.GetString("SheetComingSoon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Demolition
        /// </summary>
        public static string SheetDemolition {
            get {
                return ResourceManager.GetString("SheetDemolition", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Electrics
        /// </summary>
        public static string SheetElectrics {
            get {
                return ResourceManager.GetString("SheetElectrics", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Estimate
        /// </summary>
        public static string SheetEstimate {
            get {
                return ResourceManager.GetString("SheetEstimate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Flooring
        /// </summary>
        public static string SheetFlooring {
            get {
                return ResourceManager.GetString("SheetFlooring", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Furniture
        /// </summary>
        public static string SheetFurniture {
            get {
                return ResourceManager.GetString("SheetFurniture", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lighting
        /// </summary>
        public static string SheetLighting {
            get {
                return ResourceManager.GetString("SheetLighting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sheet name
        /// </summary>
        public static string SheetNameQuestion {
            get {
                return ResourceManager.GetString("SheetNameQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Partitions
        /// </summary>
        public static string SheetPartitions {
            get {
                return ResourceManager.GetString("SheetPartitions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Plumbing
        /// </summary>
        public static string SheetPlumbing {
            get {
                return ResourceManager.GetString("SheetPlumbing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename sheet
        /// </summary>
        public static string SheetRenameTitle {
            get {
                return ResourceManager.GetString("SheetRenameTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rooms
        /// </summary>
        public static string SheetRooms {
            get {
                return ResourceManager.GetString("SheetRooms", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rough
        /// </summary>
        public static string SheetRough {
            get {
                return ResourceManager.GetString("SheetRough", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Survey
        /// </summary>
        public static string SheetSurvey {
            get {
                return ResourceManager.GetString("SheetSurvey", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wall finish
        /// </summary>
        public static string SheetWallFinish {
            get {
                return ResourceManager.GetString("SheetWallFinish", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Apply
        /// </summary>
        public static string SpatialApply {
            get {
                return ResourceManager.GetString("SpatialApply", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Centre {0} mm.
        /// </summary>
        public static string SpatialCentreDistance {
            get {
                return ResourceManager.GetString("SpatialCentreDistance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear {0} mm, {1}.
        /// </summary>
        public static string SpatialClearance {
            get {
                return ResourceManager.GetString("SpatialClearance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spatial criteria report exported.
        /// </summary>
        public static string SpatialCriteriaReport {
            get {
                return ResourceManager.GetString("SpatialCriteriaReport", resourceCulture);
            }
        }
    }
}
