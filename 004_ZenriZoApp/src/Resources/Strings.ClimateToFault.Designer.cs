namespace ZenriZo.App.Resources {
    public partial class Strings {
        
        public static string ClimateVentilationSection {
            get {
                return ResourceManager.GetString("ClimateVentilationSection", resourceCulture);
            }
        }
        
        public static string ClimateVentilationSource {
            get {
                return ResourceManager.GetString("ClimateVentilationSource", resourceCulture);
            }
        }
        
        public static string ClimateWall {
            get {
                return ResourceManager.GetString("ClimateWall", resourceCulture);
            }
        }
        
        public static string ClimateWattsPerPerson {
            get {
                return ResourceManager.GetString("ClimateWattsPerPerson", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string CompassEast {
            get {
                return ResourceManager.GetString("CompassEast", resourceCulture);
            }
        }
        
        public static string CompassNorth {
            get {
                return ResourceManager.GetString("CompassNorth", resourceCulture);
            }
        }
        
        public static string CompassNorthEast {
            get {
                return ResourceManager.GetString("CompassNorthEast", resourceCulture);
            }
        }
        
        public static string CompassNorthWest {
            get {
                return ResourceManager.GetString("CompassNorthWest", resourceCulture);
            }
        }
        
        public static string CompassSouth {
            get {
                return ResourceManager.GetString("CompassSouth", resourceCulture);
            }
        }
        
        public static string CompassSouthEast {
            get {
                return ResourceManager.GetString("CompassSouthEast", resourceCulture);
            }
        }
        
        public static string CompassSouthWest {
            get {
                return ResourceManager.GetString("CompassSouthWest", resourceCulture);
            }
        }
        
        public static string CompassWest {
            get {
                return ResourceManager.GetString("CompassWest", resourceCulture);
            }
        }
        
        public static string ControlAcceptance {
            get {
                return ResourceManager.GetString("ControlAcceptance", resourceCulture);
            }
        }
        
        public static string ControlAcceptanceRow {
            get {
                return ResourceManager.GetString("ControlAcceptanceRow", resourceCulture);
            }
        }
        
        public static string ControlAcceptanceScope {
            get {
                return ResourceManager.GetString("ControlAcceptanceScope", resourceCulture);
            }
        }
        
        public static string ControlAcceptanceWarning {
            get {
                return ResourceManager.GetString("ControlAcceptanceWarning", resourceCulture);
            }
        }
        
        public static string ControlAccepted {
            get {
                return ResourceManager.GetString("ControlAccepted", resourceCulture);
            }
        }
        
        public static string ControlActualDependencyWarning {
            get {
                return ResourceManager.GetString("ControlActualDependencyWarning", resourceCulture);
            }
        }
        
        public static string ControlActualFinish {
            get {
                return ResourceManager.GetString("ControlActualFinish", resourceCulture);
            }
        }
        
        public static string ControlActualStart {
            get {
                return ResourceManager.GetString("ControlActualStart", resourceCulture);
            }
        }
        
        public static string ControlAddDependency {
            get {
                return ResourceManager.GetString("ControlAddDependency", resourceCulture);
            }
        }
        
        public static string ControlAddImage {
            get {
                return ResourceManager.GetString("ControlAddImage", resourceCulture);
            }
        }
        
        public static string ControlAddRow {
            get {
                return ResourceManager.GetString("ControlAddRow", resourceCulture);
            }
        }
        
        public static string ControlAddSequence {
            get {
                return ResourceManager.GetString("ControlAddSequence", resourceCulture);
            }
        }
        
        public static string ControlAlignDates {
            get {
                return ResourceManager.GetString("ControlAlignDates", resourceCulture);
            }
        }
        
        public static string ControlAmount {
            get {
                return ResourceManager.GetString("ControlAmount", resourceCulture);
            }
        }
        
        public static string ControlApply {
            get {
                return ResourceManager.GetString("ControlApply", resourceCulture);
            }
        }
        
        public static string ControlArea {
            get {
                return ResourceManager.GetString("ControlArea", resourceCulture);
            }
        }
        
        public static string ControlAssignee {
            get {
                return ResourceManager.GetString("ControlAssignee", resourceCulture);
            }
        }
        
        public static string ControlBefore {
            get {
                return ResourceManager.GetString("ControlBefore", resourceCulture);
            }
        }
        
        public static string ControlBudget {
            get {
                return ResourceManager.GetString("ControlBudget", resourceCulture);
            }
        }
        
        public static string ControlBudgetLink {
            get {
                return ResourceManager.GetString("ControlBudgetLink", resourceCulture);
            }
        }
        
        public static string ControlBudgetRow {
            get {
                return ResourceManager.GetString("ControlBudgetRow", resourceCulture);
            }
        }
        
        public static string ControlCategory {
            get {
                return ResourceManager.GetString("ControlCategory", resourceCulture);
            }
        }
        
        public static string ControlClearDependencies {
            get {
                return ResourceManager.GetString("ControlClearDependencies", resourceCulture);
            }
        }
        
        public static string ControlComparison {
            get {
                return ResourceManager.GetString("ControlComparison", resourceCulture);
            }
        }
        
        public static string ControlComparisonReport {
            get {
                return ResourceManager.GetString("ControlComparisonReport", resourceCulture);
            }
        }
        
        public static string ControlComparisonScope {
            get {
                return ResourceManager.GetString("ControlComparisonScope", resourceCulture);
            }
        }
        
        public static string ControlCompleted {
            get {
                return ResourceManager.GetString("ControlCompleted", resourceCulture);
            }
        }
        
        public static string ControlCompletionWarning {
            get {
                return ResourceManager.GetString("ControlCompletionWarning", resourceCulture);
            }
        }
        
        public static string ControlContractorName {
            get {
                return ResourceManager.GetString("ControlContractorName", resourceCulture);
            }
        }
        
        public static string ControlCost {
            get {
                return ResourceManager.GetString("ControlCost", resourceCulture);
            }
        }
        
        public static string ControlDate {
            get {
                return ResourceManager.GetString("ControlDate", resourceCulture);
            }
        }
        
        public static string ControlDays {
            get {
                return ResourceManager.GetString("ControlDays", resourceCulture);
            }
        }
        
        public static string ControlDelivery {
            get {
                return ResourceManager.GetString("ControlDelivery", resourceCulture);
            }
        }
        
        public static string ControlDependency {
            get {
                return ResourceManager.GetString("ControlDependency", resourceCulture);
            }
        }
        
        public static string ControlDependencyWarning {
            get {
                return ResourceManager.GetString("ControlDependencyWarning", resourceCulture);
            }
        }
        
        public static string ControlEquipment {
            get {
                return ResourceManager.GetString("ControlEquipment", resourceCulture);
            }
        }
        
        public static string ControlEstimateAlreadyImported {
            get {
                return ResourceManager.GetString("ControlEstimateAlreadyImported", resourceCulture);
            }
        }
        
        public static string ControlExpenses {
            get {
                return ResourceManager.GetString("ControlExpenses", resourceCulture);
            }
        }
        
        public static string ControlExpenseWarning {
            get {
                return ResourceManager.GetString("ControlExpenseWarning", resourceCulture);
            }
        }
        
        public static string ControlFixtures {
            get {
                return ResourceManager.GetString("ControlFixtures", resourceCulture);
            }
        }
        
        public static string ControlGantt {
            get {
                return ResourceManager.GetString("ControlGantt", resourceCulture);
            }
        }
        
        public static string ControlHidden {
            get {
                return ResourceManager.GetString("ControlHidden", resourceCulture);
            }
        }
        
        public static string ControlImageFailed {
            get {
                return ResourceManager.GetString("ControlImageFailed", resourceCulture);
            }
        }
        
        public static string ControlImportEstimate {
            get {
                return ResourceManager.GetString("ControlImportEstimate", resourceCulture);
            }
        }
        
        public static string ControlIncludesMaterials {
            get {
                return ResourceManager.GetString("ControlIncludesMaterials", resourceCulture);
            }
        }
        
        public static string ControlInProgress {
            get {
                return ResourceManager.GetString("ControlInProgress", resourceCulture);
            }
        }
        
        public static string ControlInvalid {
            get {
                return ResourceManager.GetString("ControlInvalid", resourceCulture);
            }
        }
        
        public static string ControlJournal {
            get {
                return ResourceManager.GetString("ControlJournal", resourceCulture);
            }
        }
        
        public static string ControlJournalRow {
            get {
                return ResourceManager.GetString("ControlJournalRow", resourceCulture);
            }
        }
        
        public static string ControlLabour {
            get {
                return ResourceManager.GetString("ControlLabour", resourceCulture);
            }
        }
        
        public static string ControlLabourOnly {
            get {
                return ResourceManager.GetString("ControlLabourOnly", resourceCulture);
            }
        }
        
        public static string ControlLink {
            get {
                return ResourceManager.GetString("ControlLink", resourceCulture);
            }
        }
        
        public static string ControlLocationUnavailable {
            get {
                return ResourceManager.GetString("ControlLocationUnavailable", resourceCulture);
            }
        }
        
        public static string ControlMarkPoint {
            get {
                return ResourceManager.GetString("ControlMarkPoint", resourceCulture);
            }
        }
        
        public static string ControlMaterials {
            get {
                return ResourceManager.GetString("ControlMaterials", resourceCulture);
            }
        }
        
        public static string ControlMaterialsIncluded {
            get {
                return ResourceManager.GetString("ControlMaterialsIncluded", resourceCulture);
            }
        }
        
        public static string ControlMaterialWarning {
            get {
                return ResourceManager.GetString("ControlMaterialWarning", resourceCulture);
            }
        }
        
        public static string ControlMaximum {
            get {
                return ResourceManager.GetString("ControlMaximum", resourceCulture);
            }
        }
        
        public static string ControlMeasured {
            get {
                return ResourceManager.GetString("ControlMeasured", resourceCulture);
            }
        }
        
        public static string ControlMinimum {
            get {
                return ResourceManager.GetString("ControlMinimum", resourceCulture);
            }
        }
        
        public static string ControlName {
            get {
                return ResourceManager.GetString("ControlName", resourceCulture);
            }
        }
        
        public static string ControlNew {
            get {
                return ResourceManager.GetString("ControlNew", resourceCulture);
            }
        }
        
        public static string ControlNote {
            get {
                return ResourceManager.GetString("ControlNote", resourceCulture);
            }
        }
        
        public static string ControlNotes {
            get {
                return ResourceManager.GetString("ControlNotes", resourceCulture);
            }
        }
        
        public static string ControlNotMeasured {
            get {
                return ResourceManager.GetString("ControlNotMeasured", resourceCulture);
            }
        }
        
        public static string ControlOfferRow {
            get {
                return ResourceManager.GetString("ControlOfferRow", resourceCulture);
            }
        }
        
        public static string ControlOffers {
            get {
                return ResourceManager.GetString("ControlOffers", resourceCulture);
            }
        }
        
        public static string ControlOfferScope {
            get {
                return ResourceManager.GetString("ControlOfferScope", resourceCulture);
            }
        }
        
        public static string ControlOrdered {
            get {
                return ResourceManager.GetString("ControlOrdered", resourceCulture);
            }
        }
        
        public static string ControlOther {
            get {
                return ResourceManager.GetString("ControlOther", resourceCulture);
            }
        }
        
        public static string ControlOutsideTolerance {
            get {
                return ResourceManager.GetString("ControlOutsideTolerance", resourceCulture);
            }
        }
        
        public static string ControlPause {
            get {
                return ResourceManager.GetString("ControlPause", resourceCulture);
            }
        }
        
        public static string ControlPauseSource {
            get {
                return ResourceManager.GetString("ControlPauseSource", resourceCulture);
            }
        }
        
        public static string ControlPauseWarning {
            get {
                return ResourceManager.GetString("ControlPauseWarning", resourceCulture);
            }
        }
        
        public static string ControlPayee {
            get {
                return ResourceManager.GetString("ControlPayee", resourceCulture);
            }
        }
        
        public static string ControlPaymentLink {
            get {
                return ResourceManager.GetString("ControlPaymentLink", resourceCulture);
            }
        }
        
        public static string ControlPaymentRow {
            get {
                return ResourceManager.GetString("ControlPaymentRow", resourceCulture);
            }
        }
        
        public static string ControlPayments {
            get {
                return ResourceManager.GetString("ControlPayments", resourceCulture);
            }
        }
        
        public static string ControlPaymentWarning {
            get {
                return ResourceManager.GetString("ControlPaymentWarning", resourceCulture);
            }
        }
        
        public static string ControlPhotoCount {
            get {
                return ResourceManager.GetString("ControlPhotoCount", resourceCulture);
            }
        }
        
        public static string ControlPhotoNumber {
            get {
                return ResourceManager.GetString("ControlPhotoNumber", resourceCulture);
            }
        }
        
        public static string ControlPhotosAlbum {
            get {
                return ResourceManager.GetString("ControlPhotosAlbum", resourceCulture);
            }
        }
        
        public static string ControlPieces {
            get {
                return ResourceManager.GetString("ControlPieces", resourceCulture);
            }
        }
        
        public static string ControlPlanned {
            get {
                return ResourceManager.GetString("ControlPlanned", resourceCulture);
            }
        }
        
        public static string ControlPlannedStart {
            get {
                return ResourceManager.GetString("ControlPlannedStart", resourceCulture);
            }
        }
        
        public static string ControlPointPrompt {
            get {
                return ResourceManager.GetString("ControlPointPrompt", resourceCulture);
            }
        }
        
        public static string ControlPrice {
            get {
                return ResourceManager.GetString("ControlPrice", resourceCulture);
            }
        }
        
        public static string ControlProblems {
            get {
                return ResourceManager.GetString("ControlProblems", resourceCulture);
            }
        }
        
        public static string ControlQuantity {
            get {
                return ResourceManager.GetString("ControlQuantity", resourceCulture);
            }
        }
        
        public static string ControlReceived {
            get {
                return ResourceManager.GetString("ControlReceived", resourceCulture);
            }
        }
        
        public static string ControlRemove {
            get {
                return ResourceManager.GetString("ControlRemove", resourceCulture);
            }
        }
        
        public static string ControlRemoveImages {
            get {
                return ResourceManager.GetString("ControlRemoveImages", resourceCulture);
            }
        }
        
        public static string ControlRequiredDate {
            get {
                return ResourceManager.GetString("ControlRequiredDate", resourceCulture);
            }
        }
        
        public static string ControlRestoreRevision {
            get {
                return ResourceManager.GetString("ControlRestoreRevision", resourceCulture);
            }
        }
        
        public static string ControlRoughStage {
            get {
                return ResourceManager.GetString("ControlRoughStage", resourceCulture);
            }
        }
        
        public static string ControlSaveBeforeImage {
            get {
                return ResourceManager.GetString("ControlSaveBeforeImage", resourceCulture);
            }
        }
        
        public static string ControlSaveRevision {
            get {
                return ResourceManager.GetString("ControlSaveRevision", resourceCulture);
            }
        }
        
        public static string ControlSaveRow {
            get {
                return ResourceManager.GetString("ControlSaveRow", resourceCulture);
            }
        }
        
        public static string ControlScheduleScope {
            get {
                return ResourceManager.GetString("ControlScheduleScope", resourceCulture);
            }
        }
        
        public static string ControlScope {
            get {
                return ResourceManager.GetString("ControlScope", resourceCulture);
            }
        }
        
        public static string ControlSequenceSource {
            get {
                return ResourceManager.GetString("ControlSequenceSource", resourceCulture);
            }
        }
        
        public static string ControlSheet {
            get {
                return ResourceManager.GetString("ControlSheet", resourceCulture);
            }
        }
        
        public static string ControlShowPoint {
            get {
                return ResourceManager.GetString("ControlShowPoint", resourceCulture);
            }
        }
        
        public static string ControlSigned {
            get {
                return ResourceManager.GetString("ControlSigned", resourceCulture);
            }
        }
        
        public static string ControlSource {
            get {
                return ResourceManager.GetString("ControlSource", resourceCulture);
            }
        }
        
        public static string ControlStage {
            get {
                return ResourceManager.GetString("ControlStage", resourceCulture);
            }
        }
        
        public static string ControlStageAcceptance {
            get {
                return ResourceManager.GetString("ControlStageAcceptance", resourceCulture);
            }
        }
        
        public static string ControlStageDemolition {
            get {
                return ResourceManager.GetString("ControlStageDemolition", resourceCulture);
            }
        }
        
        public static string ControlStageEquipment {
            get {
                return ResourceManager.GetString("ControlStageEquipment", resourceCulture);
            }
        }
        
        public static string ControlStageFinish {
            get {
                return ResourceManager.GetString("ControlStageFinish", resourceCulture);
            }
        }
        
        public static string ControlStagePartitions {
            get {
                return ResourceManager.GetString("ControlStagePartitions", resourceCulture);
            }
        }
        
        public static string ControlStagePlaster {
            get {
                return ResourceManager.GetString("ControlStagePlaster", resourceCulture);
            }
        }
        
        public static string ControlStageScreed {
            get {
                return ResourceManager.GetString("ControlStageScreed", resourceCulture);
            }
        }
        
        public static string ControlStageServices {
            get {
                return ResourceManager.GetString("ControlStageServices", resourceCulture);
            }
        }
        
        public static string ControlStageWaterproofing {
            get {
                return ResourceManager.GetString("ControlStageWaterproofing", resourceCulture);
            }
        }
        
        public static string ControlSummary {
            get {
                return ResourceManager.GetString("ControlSummary", resourceCulture);
            }
        }
        
        public static string ControlSupplier {
            get {
                return ResourceManager.GetString("ControlSupplier", resourceCulture);
            }
        }
        
        public static string ControlTableDetails {
            get {
                return ResourceManager.GetString("ControlTableDetails", resourceCulture);
            }
        }
        
        public static string ControlTableName {
            get {
                return ResourceManager.GetString("ControlTableName", resourceCulture);
            }
        }
        
        public static string ControlTask {
            get {
                return ResourceManager.GetString("ControlTask", resourceCulture);
            }
        }
        
        public static string ControlTaskReport {
            get {
                return ResourceManager.GetString("ControlTaskReport", resourceCulture);
            }
        }
        
        public static string ControlTasks {
            get {
                return ResourceManager.GetString("ControlTasks", resourceCulture);
            }
        }
        
        public static string ControlToleranceReport {
            get {
                return ResourceManager.GetString("ControlToleranceReport", resourceCulture);
            }
        }
        
        public static string ControlToleranceSource {
            get {
                return ResourceManager.GetString("ControlToleranceSource", resourceCulture);
            }
        }
        
        public static string ControlToleranceWarning {
            get {
                return ResourceManager.GetString("ControlToleranceWarning", resourceCulture);
            }
        }
        
        public static string ControlUndo {
            get {
                return ResourceManager.GetString("ControlUndo", resourceCulture);
            }
        }
        
        public static string ControlUnit {
            get {
                return ResourceManager.GetString("ControlUnit", resourceCulture);
            }
        }
        
        public static string ControlUnitPrice {
            get {
                return ResourceManager.GetString("ControlUnitPrice", resourceCulture);
            }
        }
        
        public static string ControlUnlinked {
            get {
                return ResourceManager.GetString("ControlUnlinked", resourceCulture);
            }
        }
        
        public static string ControlUnsigned {
            get {
                return ResourceManager.GetString("ControlUnsigned", resourceCulture);
            }
        }
        
        public static string ControlVersionName {
            get {
                return ResourceManager.GetString("ControlVersionName", resourceCulture);
            }
        }
        
        public static string ControlVersions {
            get {
                return ResourceManager.GetString("ControlVersions", resourceCulture);
            }
        }
        
        public static string ControlVersionScope {
            get {
                return ResourceManager.GetString("ControlVersionScope", resourceCulture);
            }
        }
        
        public static string ControlWithinTolerance {
            get {
                return ResourceManager.GetString("ControlWithinTolerance", resourceCulture);
            }
        }
        
        public static string ControlWorker {
            get {
                return ResourceManager.GetString("ControlWorker", resourceCulture);
            }
        }
        
        public static string CopyVariant {
            get {
                return ResourceManager.GetString("CopyVariant", resourceCulture);
            }
        }
        
        public static string CrewWorkbookName {
            get {
                return ResourceManager.GetString("CrewWorkbookName", resourceCulture);
            }
        }
        
        public static string DefaultFloorName {
            get {
                return ResourceManager.GetString("DefaultFloorName", resourceCulture);
            }
        }
        
        public static string DefaultProjectName {
            get {
                return ResourceManager.GetString("DefaultProjectName", resourceCulture);
            }
        }
        
        public static string DefaultVariantName {
            get {
                return ResourceManager.GetString("DefaultVariantName", resourceCulture);
            }
        }
        
        public static string Discard {
            get {
                return ResourceManager.GetString("Discard", resourceCulture);
            }
        }
        
        public static string DistanceQuestion {
            get {
                return ResourceManager.GetString("DistanceQuestion", resourceCulture);
            }
        }
        
        public static string DistanceTitle {
            get {
                return ResourceManager.GetString("DistanceTitle", resourceCulture);
            }
        }
        
        public static string DontSave {
            get {
                return ResourceManager.GetString("DontSave", resourceCulture);
            }
        }
        
        public static string DoorExtension {
            get {
                return ResourceManager.GetString("DoorExtension", resourceCulture);
            }
        }
        
        public static string DoorFrameDepth {
            get {
                return ResourceManager.GetString("DoorFrameDepth", resourceCulture);
            }
        }
        
        public static string DoorHingeAtEnd {
            get {
                return ResourceManager.GetString("DoorHingeAtEnd", resourceCulture);
            }
        }
        
        public static string DoorNoExtension {
            get {
                return ResourceManager.GetString("DoorNoExtension", resourceCulture);
            }
        }
        
        public static string DoorSwingsLeft {
            get {
                return ResourceManager.GetString("DoorSwingsLeft", resourceCulture);
            }
        }
        
        public static string DoorTrim {
            get {
                return ResourceManager.GetString("DoorTrim", resourceCulture);
            }
        }
        
        public static string DxfFileType {
            get {
                return ResourceManager.GetString("DxfFileType", resourceCulture);
            }
        }
        
        public static string ElectricalAddGroup {
            get {
                return ResourceManager.GetString("ElectricalAddGroup", resourceCulture);
            }
        }
        
        public static string ElectricalAssign {
            get {
                return ResourceManager.GetString("ElectricalAssign", resourceCulture);
            }
        }
        
        public static string ElectricalBreaker {
            get {
                return ResourceManager.GetString("ElectricalBreaker", resourceCulture);
            }
        }
        
        public static string ElectricalCable {
            get {
                return ResourceManager.GetString("ElectricalCable", resourceCulture);
            }
        }
        
        public static string ElectricalChase {
            get {
                return ResourceManager.GetString("ElectricalChase", resourceCulture);
            }
        }
        
        public static string ElectricalConduit {
            get {
                return ResourceManager.GetString("ElectricalConduit", resourceCulture);
            }
        }
        
        public static string ElectricalDemand {
            get {
                return ResourceManager.GetString("ElectricalDemand", resourceCulture);
            }
        }
        
        public static string ElectricalDinRow {
            get {
                return ResourceManager.GetString("ElectricalDinRow", resourceCulture);
            }
        }
        
        public static string ElectricalDrawRoute {
            get {
                return ResourceManager.GetString("ElectricalDrawRoute", resourceCulture);
            }
        }
        
        public static string ElectricalGroup {
            get {
                return ResourceManager.GetString("ElectricalGroup", resourceCulture);
            }
        }
        
        public static string ElectricalGroupName {
            get {
                return ResourceManager.GetString("ElectricalGroupName", resourceCulture);
            }
        }
        
        public static string ElectricalIncoming {
            get {
                return ResourceManager.GetString("ElectricalIncoming", resourceCulture);
            }
        }
        
        public static string ElectricalInvalidParameters {
            get {
                return ResourceManager.GetString("ElectricalInvalidParameters", resourceCulture);
            }
        }
        
        public static string ElectricalLinkLights {
            get {
                return ResourceManager.GetString("ElectricalLinkLights", resourceCulture);
            }
        }
        
        public static string ElectricalModules {
            get {
                return ResourceManager.GetString("ElectricalModules", resourceCulture);
            }
        }
        
        public static string ElectricalName {
            get {
                return ResourceManager.GetString("ElectricalName", resourceCulture);
            }
        }
        
        public static string ElectricalNoPanel {
            get {
                return ResourceManager.GetString("ElectricalNoPanel", resourceCulture);
            }
        }
        
        public static string ElectricalPanel {
            get {
                return ResourceManager.GetString("ElectricalPanel", resourceCulture);
            }
        }
        
        public static string ElectricalPanelAssembly {
            get {
                return ResourceManager.GetString("ElectricalPanelAssembly", resourceCulture);
            }
        }
        
        public static string ElectricalPanelModules {
            get {
                return ResourceManager.GetString("ElectricalPanelModules", resourceCulture);
            }
        }
        
        public static string ElectricalPhases {
            get {
                return ResourceManager.GetString("ElectricalPhases", resourceCulture);
            }
        }
        
        public static string ElectricalProtectionModules {
            get {
                return ResourceManager.GetString("ElectricalProtectionModules", resourceCulture);
            }
        }
        
        public static string ElectricalRcd {
            get {
                return ResourceManager.GetString("ElectricalRcd", resourceCulture);
            }
        }
        
        public static string ElectricalRemoveGroup {
            get {
                return ResourceManager.GetString("ElectricalRemoveGroup", resourceCulture);
            }
        }
        
        public static string ElectricalReserve {
            get {
                return ResourceManager.GetString("ElectricalReserve", resourceCulture);
            }
        }
        
        public static string ElectricalRouteEnd {
            get {
                return ResourceManager.GetString("ElectricalRouteEnd", resourceCulture);
            }
        }
        
        public static string ElectricalRouteHeight {
            get {
                return ResourceManager.GetString("ElectricalRouteHeight", resourceCulture);
            }
        }
        
        public static string ElectricalRouteStart {
            get {
                return ResourceManager.GetString("ElectricalRouteStart", resourceCulture);
            }
        }
        
        public static string ElectricalRouteSummary {
            get {
                return ResourceManager.GetString("ElectricalRouteSummary", resourceCulture);
            }
        }
        
        public static string ElectricalSaveGroup {
            get {
                return ResourceManager.GetString("ElectricalSaveGroup", resourceCulture);
            }
        }
        
        public static string ElectricalSelectGroup {
            get {
                return ResourceManager.GetString("ElectricalSelectGroup", resourceCulture);
            }
        }
        
        public static string ElectricalSelectSwitchAndLights {
            get {
                return ResourceManager.GetString("ElectricalSelectSwitchAndLights", resourceCulture);
            }
        }
        
        public static string ElectricalSpare {
            get {
                return ResourceManager.GetString("ElectricalSpare", resourceCulture);
            }
        }
        
        public static string ElectricalSummary {
            get {
                return ResourceManager.GetString("ElectricalSummary", resourceCulture);
            }
        }
        
        public static string ElectricalTitle {
            get {
                return ResourceManager.GetString("ElectricalTitle", resourceCulture);
            }
        }
        
        public static string ElectricalUnassign {
            get {
                return ResourceManager.GetString("ElectricalUnassign", resourceCulture);
            }
        }
        
        public static string ElectricalVoltage {
            get {
                return ResourceManager.GetString("ElectricalVoltage", resourceCulture);
            }
        }
        
        public static string ElevationView {
            get {
                return ResourceManager.GetString("ElevationView", resourceCulture);
            }
        }
        
        public static string EndHeightHint {
            get {
                return ResourceManager.GetString("EndHeightHint", resourceCulture);
            }
        }
        
        public static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        public static string EstimateApplyTemplate {
            get {
                return ResourceManager.GetString("EstimateApplyTemplate", resourceCulture);
            }
        }
        
        public static string EstimateChecks {
            get {
                return ResourceManager.GetString("EstimateChecks", resourceCulture);
            }
        }
        
        public static string EstimateCost {
            get {
                return ResourceManager.GetString("EstimateCost", resourceCulture);
            }
        }
        
        public static string EstimateCounted {
            get {
                return ResourceManager.GetString("EstimateCounted", resourceCulture);
            }
        }
        
        public static string EstimateEquipment {
            get {
                return ResourceManager.GetString("EstimateEquipment", resourceCulture);
            }
        }
        
        public static string EstimateExportPrices {
            get {
                return ResourceManager.GetString("EstimateExportPrices", resourceCulture);
            }
        }
        
        public static string EstimateFormulaError {
            get {
                return ResourceManager.GetString("EstimateFormulaError", resourceCulture);
            }
        }
        
        public static string EstimateImportPrices {
            get {
                return ResourceManager.GetString("EstimateImportPrices", resourceCulture);
            }
        }
        
        public static string EstimateLink {
            get {
                return ResourceManager.GetString("EstimateLink", resourceCulture);
            }
        }
        
        public static string EstimateMaterial {
            get {
                return ResourceManager.GetString("EstimateMaterial", resourceCulture);
            }
        }
        
        public static string EstimateMaterials {
            get {
                return ResourceManager.GetString("EstimateMaterials", resourceCulture);
            }
        }
        
        public static string EstimateNeeded {
            get {
                return ResourceManager.GetString("EstimateNeeded", resourceCulture);
            }
        }
        
        public static string EstimateNorms {
            get {
                return ResourceManager.GetString("EstimateNorms", resourceCulture);
            }
        }
        
        public static string EstimateOwnMaterial {
            get {
                return ResourceManager.GetString("EstimateOwnMaterial", resourceCulture);
            }
        }
        
        public static string EstimateOwnTotals {
            get {
                return ResourceManager.GetString("EstimateOwnTotals", resourceCulture);
            }
        }
        
        public static string EstimateOwnWork {
            get {
                return ResourceManager.GetString("EstimateOwnWork", resourceCulture);
            }
        }
        
        public static string EstimatePackagePrice {
            get {
                return ResourceManager.GetString("EstimatePackagePrice", resourceCulture);
            }
        }
        
        public static string EstimatePlace {
            get {
                return ResourceManager.GetString("EstimatePlace", resourceCulture);
            }
        }
        
        public static string EstimatePrice {
            get {
                return ResourceManager.GetString("EstimatePrice", resourceCulture);
            }
        }
        
        public static string EstimateQuantity {
            get {
                return ResourceManager.GetString("EstimateQuantity", resourceCulture);
            }
        }
        
        public static string EstimateRegion {
            get {
                return ResourceManager.GetString("EstimateRegion", resourceCulture);
            }
        }
        
        public static string EstimateTemplate {
            get {
                return ResourceManager.GetString("EstimateTemplate", resourceCulture);
            }
        }
        
        public static string EstimateToBuy {
            get {
                return ResourceManager.GetString("EstimateToBuy", resourceCulture);
            }
        }
        
        public static string EstimateTotals {
            get {
                return ResourceManager.GetString("EstimateTotals", resourceCulture);
            }
        }
        
        public static string EstimateUnit {
            get {
                return ResourceManager.GetString("EstimateUnit", resourceCulture);
            }
        }
        
        public static string EstimateWholeFlat {
            get {
                return ResourceManager.GetString("EstimateWholeFlat", resourceCulture);
            }
        }
        
        public static string EstimateWork {
            get {
                return ResourceManager.GetString("EstimateWork", resourceCulture);
            }
        }
        
        public static string ExplicationFactor {
            get {
                return ResourceManager.GetString("ExplicationFactor", resourceCulture);
            }
        }
        
        public static string ExplicationLivingUnknown {
            get {
                return ResourceManager.GetString("ExplicationLivingUnknown", resourceCulture);
            }
        }
        
        public static string ExplicationTitle {
            get {
                return ResourceManager.GetString("ExplicationTitle", resourceCulture);
            }
        }
        
        public static string ExplicationTotals {
            get {
                return ResourceManager.GetString("ExplicationTotals", resourceCulture);
            }
        }
        
        public static string ExplicationUntypedRooms {
            get {
                return ResourceManager.GetString("ExplicationUntypedRooms", resourceCulture);
            }
        }
        
        public static string FaceLeft {
            get {
                return ResourceManager.GetString("FaceLeft", resourceCulture);
            }
        }
        
        public static string FaceRight {
            get {
                return ResourceManager.GetString("FaceRight", resourceCulture);
            }
        }
        
        public static string FaceSurveySummary {
            get {
                return ResourceManager.GetString("FaceSurveySummary", resourceCulture);
            }
        }
        
        public static string FaultClearing {
            get {
                return ResourceManager.GetString("FaultClearing", resourceCulture);
            }
        }
        
        public static string FaultCoefficient {
            get {
                return ResourceManager.GetString("FaultCoefficient", resourceCulture);
            }
        }
        
        public static string FaultDisconnectExceeded {
            get {
                return ResourceManager.GetString("FaultDisconnectExceeded", resourceCulture);
            }
        }
        
        public static string FaultDisconnectLimit {
            get {
                return ResourceManager.GetString("FaultDisconnectLimit", resourceCulture);
            }
        }
    }
}
