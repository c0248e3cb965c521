/*
 * Exposes localized text entries as static, read-only string properties of the partial Strings
 * class, one property per resource key. Each getter passes its own name, as a string literal, to
 * ResourceManager.GetString together with the class's resourceCulture, and returns the result
 * unchanged. Nothing is cached or transformed here, so every read repeats the lookup and reflects
 * whatever ResourceManager and resourceCulture hold at that moment. The entries run in
 * alphabetical order of key, with letter case ignored, and cluster by prefix such as Fault,
 * Fixture, Floor, HeatFloor, Hydraulic, Kitchen, License and Light.
 */
namespace ZenriZo.App.Resources {
    public partial class Strings {
        
        /// <summary>
        /// Every property below follows this pattern: the literal handed to GetString is the
        /// resource key, and it matches the property name exactly. Renaming the property alone
        /// leaves the lookup unchanged. Editing only the literal points the getter at a different
        /// entry while the property name stays the same.
        /// </summary>
        public static string FaultDisconnectSource {
            get {
                // resourceCulture is read on each call rather than captured once, so if it changes
                // between two reads of this property, the second read can return text for another
                // culture.
                return ResourceManager.GetString("FaultDisconnectSource", resourceCulture);
            }
        }
        
        /// <summary>
        /// Pairs with FaultDisconnectSource by name only. The two keys are looked up independently,
        /// and neither getter falls back to the other when its own entry yields nothing.
        /// </summary>
        public static string FaultDisconnectUnknown {
            get {
                return ResourceManager.GetString("FaultDisconnectUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        /// No setter is declared, so callers can only read this text. Changing it means changing
        /// the resource data the lookup reads, not assigning to the property.
        /// </summary>
        public static string FaultDuration {
            get {
                return ResourceManager.GetString("FaultDuration", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like its neighbours, this getter adds no null check, default text or trimming. A caller
        /// receives exactly what GetString returns for "FaultEnvelope".
        /// </summary>
        public static string FaultEnvelope {
            get {
                return ResourceManager.GetString("FaultEnvelope", resourceCulture);
            }
        }
        
        /// <summary>
        /// Being static, this needs no Strings instance. Strings.FaultEvaluated runs the lookup
        /// with the class-level ResourceManager and resourceCulture each time it is read.
        /// </summary>
        public static string FaultEvaluated {
            get {
                return ResourceManager.GetString("FaultEvaluated", resourceCulture);
            }
        }
        
        /// <summary>
        /// For example, reading Strings.FaultInputReport evaluates
        /// ResourceManager.GetString("FaultInputReport", resourceCulture) and returns that value
        /// as-is.
        /// </summary>
        public static string FaultInputReport {
            get {
                return ResourceManager.GetString("FaultInputReport", resourceCulture);
            }
        }
        
        /// <summary>
        /// Any formatting or substitution of the returned text is left to the caller, because this
        /// getter only forwards the lookup result.
        /// </summary>
        public static string FaultLetThrough {
            get {
                return ResourceManager.GetString("FaultLetThrough", resourceCulture);
            }
        }
        
        /// <summary>
        /// One of two Fault keys ending in Entered; the other, FaultWithinEntered, appears lower
        /// down because of the alphabetical order. Each has its own entry and its own lookup.
        /// </summary>
        public static string FaultOutsideEntered {
            get {
                return ResourceManager.GetString("FaultOutsideEntered", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys ending in Scope recur in several groups (HeatFloorScope, HydraulicScope,
        /// HydraulicPathScope). Each is a distinct literal, so every one resolves to a separate
        /// entry.
        /// </summary>
        public static string FaultScope {
            get {
                return ResourceManager.GetString("FaultScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// Summary keys also recur across groups, such as HeatFloorSummary, HydraulicCircuitSummary
        /// and KitchenSummary. Each is fetched on its own, with nothing shared between them here.
        /// </summary>
        public static string FaultSummary {
            get {
                return ResourceManager.GetString("FaultSummary", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of three consecutive FaultThermal keys (Exceeded, Source, Unknown). Their order is
        /// alphabetical, not a sequence the code depends on.
        /// </summary>
        public static string FaultThermalExceeded {
            get {
                return ResourceManager.GetString("FaultThermalExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sorted between FaultThermalExceeded and FaultThermalUnknown. Moving it would not change
        /// behaviour, but would break the alphabetical run that makes entries easy to find.
        /// </summary>
        public static string FaultThermalSource {
            get {
                return ResourceManager.GetString("FaultThermalSource", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sits at the end of the FaultThermal trio. Like FaultDisconnectUnknown above, it is a
        /// plain lookup with no relation in code to its sibling keys.
        /// </summary>
        public static string FaultThermalUnknown {
            get {
                return ResourceManager.GetString("FaultThermalUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key "FaultVerificationTitle" sorts after all the FaultThermal keys because 'V'
        /// follows 'T'.
        /// </summary>
        public static string FaultVerificationTitle {
            get {
                return ResourceManager.GetString("FaultVerificationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second Entered key of the Fault group, placed after FaultVerificationTitle because 'W'
        /// follows 'V' in the ordering.
        /// </summary>
        public static string FaultWithinEntered {
            get {
                return ResourceManager.GetString("FaultWithinEntered", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts the FileType pair. Other keys about file types, such as FixtureCatalogFileType,
        /// ImageFileType and LicenseFileType, sit elsewhere because the order follows the full key,
        /// not its role.
        /// </summary>
        public static string FileTypeName {
            get {
                return ResourceManager.GetString("FileTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key literal keeps the property's spelling and casing exactly. Changing the case of
        /// the literal changes the key being requested.
        /// </summary>
        public static string FileTypeRemplanner {
            get {
                return ResourceManager.GetString("FileTypeRemplanner", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Finish group of six keys, from FinishArea through FinishWallArea. The keys are
        /// listed by name, not by any order of use.
        /// </summary>
        public static string FinishArea {
            get {
                return ResourceManager.GetString("FinishArea", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each Finish getter repeats the lookup on every read. A screen that shows several of
        /// these reads each key separately, with no batching.
        /// </summary>
        public static string FinishCeilingHeight {
            get {
                return ResourceManager.GetString("FinishCeilingHeight", resourceCulture);
            }
        }
        
        public static string FinishCorniceLength {
            get {
                return ResourceManager.GetString("FinishCorniceLength", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sorted after FinishCorniceLength because "N" follows "C". The alphabetical rule, not
        /// meaning, decides where each Finish key falls.
        /// </summary>
        public static string FinishNotChosen {
            get {
                return ResourceManager.GetString("FinishNotChosen", resourceCulture);
            }
        }
        
        public static string FinishSkirtingLength {
            get {
                return ResourceManager.GetString("FinishSkirtingLength", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last Finish key. FinishWallArea and FinishArea are separate literals and are never
        /// combined or compared here.
        /// </summary>
        public static string FinishWallArea {
            get {
                return ResourceManager.GetString("FinishWallArea", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Fixture group, the first of the three FixtureCatalog keys.
        /// FixtureExportCatalog and FixtureImportCatalog sort away from them because their key
        /// continues with Export and Import.
        /// </summary>
        public static string FixtureCatalogFailed {
            get {
                return ResourceManager.GetString("FixtureCatalogFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// A file-type text kept inside the Fixture group because its key starts with
        /// "FixtureCatalog". The getter itself is the same plain lookup.
        /// </summary>
        public static string FixtureCatalogFileType {
            get {
                return ResourceManager.GetString("FixtureCatalogFileType", resourceCulture);
            }
        }
        
        public static string FixtureCatalogInvalid {
            get {
                return ResourceManager.GetString("FixtureCatalogInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        /// Between the Catalog keys and FixtureCustomType in the ordering. It is fetched only when
        /// this property is read, since static getters run lazily per access.
        /// </summary>
        public static string FixtureCreateType {
            get {
                return ResourceManager.GetString("FixtureCreateType", resourceCulture);
            }
        }
        
        /// <summary>
        /// "FixtureCustomType" is a prefix of the next key, "FixtureCustomTypeName". The literals
        /// differ, so each getter requests its own entry.
        /// </summary>
        public static string FixtureCustomType {
            get {
                return ResourceManager.GetString("FixtureCustomType", resourceCulture);
            }
        }
        
        public static string FixtureCustomTypeName {
            get {
                return ResourceManager.GetString("FixtureCustomTypeName", resourceCulture);
            }
        }
        
        public static string FixtureDepth {
            get {
                return ResourceManager.GetString("FixtureDepth", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each Fixture key is independent. Adding a new one means adding a property in the same
        /// shape, with the literal equal to the new key.
        /// </summary>
        public static string FixtureDrawShape {
            get {
                return ResourceManager.GetString("FixtureDrawShape", resourceCulture);
            }
        }
        
        public static string FixtureElevation {
            get {
                return ResourceManager.GetString("FixtureElevation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sorts away from the FixtureCatalog keys above because its key continues with "Export",
        /// not "Catalog".
        /// </summary>
        public static string FixtureExportCatalog {
            get {
                return ResourceManager.GetString("FixtureExportCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        /// Forms a pair by name with FixtureUnfavorite further down. They are separate lookups with
        /// no link between them here.
        /// </summary>
        public static string FixtureFavorite {
            get {
                return ResourceManager.GetString("FixtureFavorite", resourceCulture);
            }
        }
        
        /// <summary>
        /// "FixtureFavoritesOnly" follows "FixtureFavorite" because a shorter prefix sorts first.
        /// </summary>
        public static string FixtureFavoritesOnly {
            get {
                return ResourceManager.GetString("FixtureFavoritesOnly", resourceCulture);
            }
        }
        
        public static string FixtureHeight {
            get {
                return ResourceManager.GetString("FixtureHeight", resourceCulture);
            }
        }
        
        /// <summary>
        /// The import counterpart of FixtureExportCatalog, placed after FixtureHeight because "I"
        /// follows "H".
        /// </summary>
        public static string FixtureImportCatalog {
            get {
                return ResourceManager.GetString("FixtureImportCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        /// Precedes FixtureOnLegs and FixtureOwner in the ordering; "No" sorts before "On" and
        /// "Owner".
        /// </summary>
        public static string FixtureNoOwner {
            get {
                return ResourceManager.GetString("FixtureNoOwner", resourceCulture);
            }
        }
        
        public static string FixtureOnLegs {
            get {
                return ResourceManager.GetString("FixtureOnLegs", resourceCulture);
            }
        }
        
        public static string FixtureOwner {
            get {
                return ResourceManager.GetString("FixtureOwner", resourceCulture);
            }
        }
        
        /// <summary>
        /// "FixtureOwnerCycle" follows "FixtureOwner" because a shorter prefix sorts first. Both
        /// are plain lookups.
        /// </summary>
        public static string FixtureOwnerCycle {
            get {
                return ResourceManager.GetString("FixtureOwnerCycle", resourceCulture);
            }
        }
        
        public static string FixturePlacementHint {
            get {
                return ResourceManager.GetString("FixturePlacementHint", resourceCulture);
            }
        }
        
        /// <summary>
        /// "FixturePlaces" comes after "FixturePlacementHint" because, after the shared "Place",
        /// 'm' precedes 's'.
        /// </summary>
        public static string FixturePlaces {
            get {
                return ResourceManager.GetString("FixturePlaces", resourceCulture);
            }
        }
        
        public static string FixturePower {
            get {
                return ResourceManager.GetString("FixturePower", resourceCulture);
            }
        }
        
        /// <summary>
        /// "FixturePowerFactor" follows "FixturePower" because a shorter prefix sorts first. The
        /// two values are fetched independently.
        /// </summary>
        public static string FixturePowerFactor {
            get {
                return ResourceManager.GetString("FixturePowerFactor", resourceCulture);
            }
        }
        
        public static string FixturePurchasePrice {
            get {
                return ResourceManager.GetString("FixturePurchasePrice", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here, this returns the lookup result directly. No search logic runs in
        /// this code despite the key's name.
        /// </summary>
        public static string FixtureSearch {
            get {
                return ResourceManager.GetString("FixtureSearch", resourceCulture);
            }
        }
        
        public static string FixtureServiceDepth {
            get {
                return ResourceManager.GetString("FixtureServiceDepth", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two FixtureShape keys (Invalid, Name) sit together. FixtureDrawShape sorts much
        /// earlier because its key starts with "Draw".
        /// </summary>
        public static string FixtureShapeInvalid {
            get {
                return ResourceManager.GetString("FixtureShapeInvalid", resourceCulture);
            }
        }
        
        public static string FixtureShapeName {
            get {
                return ResourceManager.GetString("FixtureShapeName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sits near the end of the Fixture group, since "U" follows "S". Its pair,
        /// FixtureFavorite, is found near the start.
        /// </summary>
        public static string FixtureUnfavorite {
            get {
                return ResourceManager.GetString("FixtureUnfavorite", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last Fixture key, after FixtureUnfavorite because "W" follows "U".
        /// </summary>
        public static string FixtureWidth {
            get {
                return ResourceManager.GetString("FixtureWidth", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Floor group. The HeatFloor keys are not part of it, since their names start
        /// with "Heat" and sort separately.
        /// </summary>
        public static string FloorJointProfile {
            get {
                return ResourceManager.GetString("FloorJointProfile", resourceCulture);
            }
        }
        
        public static string FloorLabel {
            get {
                return ResourceManager.GetString("FloorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// "FloorLevelSpread" follows this key because a shorter prefix sorts first.
        /// </summary>
        public static string FloorLevel {
            get {
                return ResourceManager.GetString("FloorLevel", resourceCulture);
            }
        }
        
        public static string FloorLevelSpread {
            get {
                return ResourceManager.GetString("FloorLevelSpread", resourceCulture);
            }
        }
        
        public static string FloorName {
            get {
                return ResourceManager.GetString("FloorName", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of the FloorZone keys, which run from FloorZoneEmpty to FloorZoneUnknownFinish.
        /// </summary>
        public static string FloorZoneEmpty {
            get {
                return ResourceManager.GetString("FloorZoneEmpty", resourceCulture);
            }
        }
        
        public static string FloorZoneHint {
            get {
                return ResourceManager.GetString("FloorZoneHint", resourceCulture);
            }
        }
        
        public static string FloorZoneInvalid {
            get {
                return ResourceManager.GetString("FloorZoneInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        /// Shows that the ordering ignores letter case. "FloorZones" comes before
        /// "FloorZoneUnknownFinish" because lowercase 's' is compared as if alphabetical with 'U'.
        /// A strict ordinal sort would place uppercase 'U' first.
        /// </summary>
        public static string FloorZones {
            get {
                return ResourceManager.GetString("FloorZones", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last Floor key. Its place after FloorZones follows from the case-insensitive ordering
        /// noted above.
        /// </summary>
        public static string FloorZoneUnknownFinish {
            get {
                return ResourceManager.GetString("FloorZoneUnknownFinish", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the HeatFloor group, which runs to HeatFloorZone. Each key is fetched through the
        /// same single-line getter.
        /// </summary>
        public static string HeatFloorAlbum {
            get {
                return ResourceManager.GetString("HeatFloorAlbum", resourceCulture);
            }
        }
        
        public static string HeatFloorApply {
            get {
                return ResourceManager.GetString("HeatFloorApply", resourceCulture);
            }
        }
        
        public static string HeatFloorCable {
            get {
                return ResourceManager.GetString("HeatFloorCable", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HeatFloorControlMissing", "HeatFloorDeviceMissing" and "HeatFloorInputsMissing" each
        /// end in Missing, but the ordering separates them by their middle words.
        /// </summary>
        public static string HeatFloorControlMissing {
            get {
                return ResourceManager.GetString("HeatFloorControlMissing", resourceCulture);
            }
        }
        
        public static string HeatFloorDeviceMissing {
            get {
                return ResourceManager.GetString("HeatFloorDeviceMissing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sits between HeatFloorDeviceMissing and HeatFloorDraw in the ordering. The getter passes
        /// the text back exactly as the lookup returns it.
        /// </summary>
        public static string HeatFloorDevicesSummary {
            get {
                return ResourceManager.GetString("HeatFloorDevicesSummary", resourceCulture);
            }
        }
        
        public static string HeatFloorDraw {
            get {
                return ResourceManager.GetString("HeatFloorDraw", resourceCulture);
            }
        }
        
        public static string HeatFloorEmpty {
            get {
                return ResourceManager.GetString("HeatFloorEmpty", resourceCulture);
            }
        }
        
        public static string HeatFloorFilm {
            get {
                return ResourceManager.GetString("HeatFloorFilm", resourceCulture);
            }
        }
        
        /// <summary>
        /// The third HeatFloor key ending in Missing, placed after HeatFloorFilm because "I"
        /// follows "F".
        /// </summary>
        public static string HeatFloorInputsMissing {
            get {
                return ResourceManager.GetString("HeatFloorInputsMissing", resourceCulture);
            }
        }
        
        public static string HeatFloorLeads {
            get {
                return ResourceManager.GetString("HeatFloorLeads", resourceCulture);
            }
        }
        
        public static string HeatFloorMat {
            get {
                return ResourceManager.GetString("HeatFloorMat", resourceCulture);
            }
        }
        
        public static string HeatFloorNew {
            get {
                return ResourceManager.GetString("HeatFloorNew", resourceCulture);
            }
        }
        
        /// <summary>
        /// Placed after HeatFloorNew because "Ov" follows "Ne". Like all these getters, it performs
        /// no check of its own.
        /// </summary>
        public static string HeatFloorOverlap {
            get {
                return ResourceManager.GetString("HeatFloorOverlap", resourceCulture);
            }
        }
        
        public static string HeatFloorPrompt {
            get {
                return ResourceManager.GetString("HeatFloorPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        /// A plain lookup like the rest; any units the text may carry live in the resource entry,
        /// not in code.
        /// </summary>
        public static string HeatFloorRatedWatts {
            get {
                return ResourceManager.GetString("HeatFloorRatedWatts", resourceCulture);
            }
        }
        
        public static string HeatFloorRemove {
            get {
                return ResourceManager.GetString("HeatFloorRemove", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HeatFloorReserve" follows "HeatFloorRemove" because 's' follows 'm' after the shared
        /// "Re".
        /// </summary>
        public static string HeatFloorReserve {
            get {
                return ResourceManager.GetString("HeatFloorReserve", resourceCulture);
            }
        }
        
        public static string HeatFloorScope {
            get {
                return ResourceManager.GetString("HeatFloorScope", resourceCulture);
            }
        }
        
        public static string HeatFloorSensor {
            get {
                return ResourceManager.GetString("HeatFloorSensor", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys ending in Source appear in several groups (FaultDisconnectSource, HeatFloorSource,
        /// HydraulicSource, KitchenSource). Each is separately keyed.
        /// </summary>
        public static string HeatFloorSource {
            get {
                return ResourceManager.GetString("HeatFloorSource", resourceCulture);
            }
        }
        
        public static string HeatFloorSpacing {
            get {
                return ResourceManager.GetString("HeatFloorSpacing", resourceCulture);
            }
        }
        
        public static string HeatFloorSummary {
            get {
                return ResourceManager.GetString("HeatFloorSummary", resourceCulture);
            }
        }
        
        public static string HeatFloorThermostat {
            get {
                return ResourceManager.GetString("HeatFloorThermostat", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title keys such as HeatFloorTitle, KitchenTitle, LicenseTitle and FaultVerificationTitle
        /// do not share an entry; each literal names its own.
        /// </summary>
        public static string HeatFloorTitle {
            get {
                return ResourceManager.GetString("HeatFloorTitle", resourceCulture);
            }
        }
        
        public static string HeatFloorWater {
            get {
                return ResourceManager.GetString("HeatFloorWater", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HeatFloorWattsArea" and "HeatFloorWattsMetre" share a prefix and are ordered by their
        /// last word.
        /// </summary>
        public static string HeatFloorWattsArea {
            get {
                return ResourceManager.GetString("HeatFloorWattsArea", resourceCulture);
            }
        }
        
        public static string HeatFloorWattsMetre {
            get {
                return ResourceManager.GetString("HeatFloorWattsMetre", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last HeatFloor key. The following HeightHint sorts after it because "He" + 'i' follows
        /// "He" + 'a'.
        /// </summary>
        public static string HeatFloorZone {
            get {
                return ResourceManager.GetString("HeatFloorZone", resourceCulture);
            }
        }
        
        /// <summary>
        /// A single key between the HeatFloor and House groups, placed purely by the alphabetical
        /// rule.
        /// </summary>
        public static string HeightHint {
            get {
                return ResourceManager.GetString("HeightHint", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the House group of seven keys, from HouseBlock to HouseWood, all using the same
        /// lookup shape.
        /// </summary>
        public static string HouseBlock {
            get {
                return ResourceManager.GetString("HouseBlock", resourceCulture);
            }
        }
        
        public static string HouseBrick {
            get {
                return ResourceManager.GetString("HouseBrick", resourceCulture);
            }
        }
        
        public static string HouseMonolith {
            get {
                return ResourceManager.GetString("HouseMonolith", resourceCulture);
            }
        }
        
        public static string HouseOther {
            get {
                return ResourceManager.GetString("HouseOther", resourceCulture);
            }
        }
        
        public static string HousePanel {
            get {
                return ResourceManager.GetString("HousePanel", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HouseUnknown" sorts before "HouseWood" because "U" precedes "W", even though it is
        /// alphabetically near the end.
        /// </summary>
        public static string HouseUnknown {
            get {
                return ResourceManager.GetString("HouseUnknown", resourceCulture);
            }
        }
        
        public static string HouseWood {
            get {
                return ResourceManager.GetString("HouseWood", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Hydraulic group, the longest run of getters here, ending at
        /// HydraulicViscosity. Every entry is an independent per-read lookup.
        /// </summary>
        public static string HydraulicApply {
            get {
                return ResourceManager.GetString("HydraulicApply", resourceCulture);
            }
        }
        
        public static string HydraulicAvailable {
            get {
                return ResourceManager.GetString("HydraulicAvailable", resourceCulture);
            }
        }
        
        public static string HydraulicCandidates {
            get {
                return ResourceManager.GetString("HydraulicCandidates", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicCircuitFlow", "HydraulicCircuitLength" and "HydraulicCircuitSummary" sit
        /// together because they share the "HydraulicCircuit" prefix.
        /// </summary>
        public static string HydraulicCircuitFlow {
            get {
                return ResourceManager.GetString("HydraulicCircuitFlow", resourceCulture);
            }
        }
        
        public static string HydraulicCircuitLength {
            get {
                return ResourceManager.GetString("HydraulicCircuitLength", resourceCulture);
            }
        }
        
        public static string HydraulicCircuitSummary {
            get {
                return ResourceManager.GetString("HydraulicCircuitSummary", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicCriteriaReport" and "HydraulicCriteriaSource" follow this shorter key, in line
        /// with the prefix-first ordering. The related "HydraulicNoCriteria" sorts separately under
        /// "N".
        /// </summary>
        public static string HydraulicCriteria {
            get {
                return ResourceManager.GetString("HydraulicCriteria", resourceCulture);
            }
        }
        
        public static string HydraulicCriteriaReport {
            get {
                return ResourceManager.GetString("HydraulicCriteriaReport", resourceCulture);
            }
        }
        
        public static string HydraulicCriteriaSource {
            get {
                return ResourceManager.GetString("HydraulicCriteriaSource", resourceCulture);
            }
        }
        
        public static string HydraulicDensity {
            get {
                return ResourceManager.GetString("HydraulicDensity", resourceCulture);
            }
        }
        
        /// <summary>
        /// The first of seven Hydraulic keys ending in Column (Diameter, Flow, Length, Loss,
        /// Outlet, Status, Velocity). They are spread through the group because sorting uses the
        /// whole key.
        /// </summary>
        public static string HydraulicDiameterColumn {
            get {
                return ResourceManager.GetString("HydraulicDiameterColumn", resourceCulture);
            }
        }
        
        public static string HydraulicDisconnected {
            get {
                return ResourceManager.GetString("HydraulicDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Four Hydraulic keys end in Exceeded: this one, HydraulicLossExceeded,
        /// HydraulicPressureExceeded and HydraulicVelocityExceeded. Each is fetched separately.
        /// </summary>
        public static string HydraulicExceeded {
            get {
                return ResourceManager.GetString("HydraulicExceeded", resourceCulture);
            }
        }
        
        public static string HydraulicExtraLoss {
            get {
                return ResourceManager.GetString("HydraulicExtraLoss", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicFlowColumn" follows this key because a shorter prefix sorts first. Each is a
        /// separate entry.
        /// </summary>
        public static string HydraulicFlow {
            get {
                return ResourceManager.GetString("HydraulicFlow", resourceCulture);
            }
        }
        
        public static string HydraulicFlowColumn {
            get {
                return ResourceManager.GetString("HydraulicFlowColumn", resourceCulture);
            }
        }
        
        public static string HydraulicHeading {
            get {
                return ResourceManager.GetString("HydraulicHeading", resourceCulture);
            }
        }
        
        public static string HydraulicInnerDiameter {
            get {
                return ResourceManager.GetString("HydraulicInnerDiameter", resourceCulture);
            }
        }
        
        public static string HydraulicInputs {
            get {
                return ResourceManager.GetString("HydraulicInputs", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like its neighbours, returns only the lookup result. Deciding when this text applies is
        /// left entirely to callers.
        /// </summary>
        public static string HydraulicInvalid {
            get {
                return ResourceManager.GetString("HydraulicInvalid", resourceCulture);
            }
        }
        
        public static string HydraulicKineticChange {
            get {
                return ResourceManager.GetString("HydraulicKineticChange", resourceCulture);
            }
        }
        
        public static string HydraulicLengthColumn {
            get {
                return ResourceManager.GetString("HydraulicLengthColumn", resourceCulture);
            }
        }
        
        public static string HydraulicLossColumn {
            get {
                return ResourceManager.GetString("HydraulicLossColumn", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sits between HydraulicLossColumn and HydraulicMaxLoss. The "Loss" prefix decides its
        /// place, not its meaning.
        /// </summary>
        public static string HydraulicLossExceeded {
            get {
                return ResourceManager.GetString("HydraulicLossExceeded", resourceCulture);
            }
        }
        
        public static string HydraulicMaxLoss {
            get {
                return ResourceManager.GetString("HydraulicMaxLoss", resourceCulture);
            }
        }
        
        public static string HydraulicMaxVelocity {
            get {
                return ResourceManager.GetString("HydraulicMaxVelocity", resourceCulture);
            }
        }
        
        public static string HydraulicMinorLoss {
            get {
                return ResourceManager.GetString("HydraulicMinorLoss", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of four HydraulicMissing keys (Anchor, Data, Length, Route), listed in
        /// alphabetical order of their final word.
        /// </summary>
        public static string HydraulicMissingAnchor {
            get {
                return ResourceManager.GetString("HydraulicMissingAnchor", resourceCulture);
            }
        }
        
        public static string HydraulicMissingData {
            get {
                return ResourceManager.GetString("HydraulicMissingData", resourceCulture);
            }
        }
        
        public static string HydraulicMissingLength {
            get {
                return ResourceManager.GetString("HydraulicMissingLength", resourceCulture);
            }
        }
        
        public static string HydraulicMissingRoute {
            get {
                return ResourceManager.GetString("HydraulicMissingRoute", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicMixedDensity" follows this key because a shorter prefix sorts first.
        /// </summary>
        public static string HydraulicMixed {
            get {
                return ResourceManager.GetString("HydraulicMixed", resourceCulture);
            }
        }
        
        public static string HydraulicMixedDensity {
            get {
                return ResourceManager.GetString("HydraulicMixedDensity", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sorts under "N", well away from the six HydraulicPath keys further down, because its key
        /// continues with "NewPath".
        /// </summary>
        public static string HydraulicNewPath {
            get {
                return ResourceManager.GetString("HydraulicNewPath", resourceCulture);
            }
        }
        
        public static string HydraulicNoCriteria {
            get {
                return ResourceManager.GetString("HydraulicNoCriteria", resourceCulture);
            }
        }
        
        public static string HydraulicNoSuggestion {
            get {
                return ResourceManager.GetString("HydraulicNoSuggestion", resourceCulture);
            }
        }
        
        public static string HydraulicOutletColumn {
            get {
                return ResourceManager.GetString("HydraulicOutletColumn", resourceCulture);
            }
        }
        
        public static string HydraulicParallel {
            get {
                return ResourceManager.GetString("HydraulicParallel", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of six keys starting with "HydraulicPath" (the bare key, then Apply, Remove,
        /// Result, Routes and Scope), ordered by suffix.
        /// </summary>
        public static string HydraulicPath {
            get {
                return ResourceManager.GetString("HydraulicPath", resourceCulture);
            }
        }
        
        public static string HydraulicPathApply {
            get {
                return ResourceManager.GetString("HydraulicPathApply", resourceCulture);
            }
        }
        
        public static string HydraulicPathRemove {
            get {
                return ResourceManager.GetString("HydraulicPathRemove", resourceCulture);
            }
        }
        
        public static string HydraulicPathResult {
            get {
                return ResourceManager.GetString("HydraulicPathResult", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicPathRoutes" follows "HydraulicPathResult" because, after "R", 'o' follows 'e'.
        /// </summary>
        public static string HydraulicPathRoutes {
            get {
                return ResourceManager.GetString("HydraulicPathRoutes", resourceCulture);
            }
        }
        
        public static string HydraulicPathScope {
            get {
                return ResourceManager.GetString("HydraulicPathScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicPressureExceeded" and "HydraulicPressureNotChecked" are ordered by their final
        /// words; 'E' precedes 'N'.
        /// </summary>
        public static string HydraulicPressureExceeded {
            get {
                return ResourceManager.GetString("HydraulicPressureExceeded", resourceCulture);
            }
        }
        
        public static string HydraulicPressureNotChecked {
            get {
                return ResourceManager.GetString("HydraulicPressureNotChecked", resourceCulture);
            }
        }
        
        public static string HydraulicRemove {
            get {
                return ResourceManager.GetString("HydraulicRemove", resourceCulture);
            }
        }
        
        public static string HydraulicRequired {
            get {
                return ResourceManager.GetString("HydraulicRequired", resourceCulture);
            }
        }
        
        public static string HydraulicResult {
            get {
                return ResourceManager.GetString("HydraulicResult", resourceCulture);
            }
        }
        
        public static string HydraulicRoughness {
            get {
                return ResourceManager.GetString("HydraulicRoughness", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicRouteListChanged" precedes "HydraulicScope" because "R" precedes "S".
        /// </summary>
        public static string HydraulicRouteListChanged {
            get {
                return ResourceManager.GetString("HydraulicRouteListChanged", resourceCulture);
            }
        }
        
        public static string HydraulicScope {
            get {
                return ResourceManager.GetString("HydraulicScope", resourceCulture);
            }
        }
        
        public static string HydraulicSource {
            get {
                return ResourceManager.GetString("HydraulicSource", resourceCulture);
            }
        }
        
        public static string HydraulicStatusColumn {
            get {
                return ResourceManager.GetString("HydraulicStatusColumn", resourceCulture);
            }
        }
        
        public static string HydraulicSuggest {
            get {
                return ResourceManager.GetString("HydraulicSuggest", resourceCulture);
            }
        }
        
        /// <summary>
        /// Placed after HydraulicSuggest because "T" follows "S".
        /// </summary>
        public static string HydraulicTolerance {
            get {
                return ResourceManager.GetString("HydraulicTolerance", resourceCulture);
            }
        }
        
        public static string HydraulicTransition {
            get {
                return ResourceManager.GetString("HydraulicTransition", resourceCulture);
            }
        }
        
        public static string HydraulicUnsupported {
            get {
                return ResourceManager.GetString("HydraulicUnsupported", resourceCulture);
            }
        }
        
        public static string HydraulicVelocityColumn {
            get {
                return ResourceManager.GetString("HydraulicVelocityColumn", resourceCulture);
            }
        }
        
        /// <summary>
        /// "HydraulicVelocityExceeded" follows "HydraulicVelocityColumn" because 'E' follows 'C'.
        /// </summary>
        public static string HydraulicVelocityExceeded {
            get {
                return ResourceManager.GetString("HydraulicVelocityExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last Hydraulic key, because "Vi" follows "Ve".
        /// </summary>
        public static string HydraulicViscosity {
            get {
                return ResourceManager.GetString("HydraulicViscosity", resourceCulture);
            }
        }
        
        /// <summary>
        /// A file-type key sorted under "I" rather than with FileTypeName, because the ordering
        /// uses the full key.
        /// </summary>
        public static string ImageFileType {
            get {
                return ResourceManager.GetString("ImageFileType", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of three Import keys (Done, NotAPlan, Skipped). Each returns its own lookup result
        /// with no shared state beyond ResourceManager and resourceCulture.
        /// </summary>
        public static string ImportDone {
            get {
                return ResourceManager.GetString("ImportDone", resourceCulture);
            }
        }
        
        public static string ImportNotAPlan {
            get {
                return ResourceManager.GetString("ImportNotAPlan", resourceCulture);
            }
        }
        
        public static string ImportSkipped {
            get {
                return ResourceManager.GetString("ImportSkipped", resourceCulture);
            }
        }
        
        /// <summary>
        /// "InputNeedsStartPoint" precedes "InvalidInput" because 'p' precedes 'v' after the shared
        /// "In".
        /// </summary>
        public static string InputNeedsStartPoint {
            get {
                return ResourceManager.GetString("InputNeedsStartPoint", resourceCulture);
            }
        }
        
        public static string InvalidInput {
            get {
                return ResourceManager.GetString("InvalidInput", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Kind group of four keys. "KindDoor" comes before "KindDoorway" because a
        /// shorter prefix sorts first.
        /// </summary>
        public static string KindDoor {
            get {
                return ResourceManager.GetString("KindDoor", resourceCulture);
            }
        }
        
        public static string KindDoorway {
            get {
                return ResourceManager.GetString("KindDoorway", resourceCulture);
            }
        }
        
        public static string KindNiche {
            get {
                return ResourceManager.GetString("KindNiche", resourceCulture);
            }
        }
        
        public static string KindWindow {
            get {
                return ResourceManager.GetString("KindWindow", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Kitchen group, which runs to KitchenWidths. Each getter is the same
        /// single-line lookup by its own name.
        /// </summary>
        public static string KitchenAllowedIntrusion {
            get {
                return ResourceManager.GetString("KitchenAllowedIntrusion", resourceCulture);
            }
        }
        
        public static string KitchenApply {
            get {
                return ResourceManager.GetString("KitchenApply", resourceCulture);
            }
        }
        
        public static string KitchenBacksplash {
            get {
                return ResourceManager.GetString("KitchenBacksplash", resourceCulture);
            }
        }
        
        public static string KitchenCheckTitle {
            get {
                return ResourceManager.GetString("KitchenCheckTitle", resourceCulture);
            }
        }
        
        public static string KitchenClearHeight {
            get {
                return ResourceManager.GetString("KitchenClearHeight", resourceCulture);
            }
        }
        
        public static string KitchenCooktop {
            get {
                return ResourceManager.GetString("KitchenCooktop", resourceCulture);
            }
        }
        
        public static string KitchenCountertop {
            get {
                return ResourceManager.GetString("KitchenCountertop", resourceCulture);
            }
        }
        
        /// <summary>
        /// "KitchenCriteriaMissing" and "KitchenCriteriaReport" are ordered by their final words;
        /// 'M' precedes 'R'.
        /// </summary>
        public static string KitchenCriteriaMissing {
            get {
                return ResourceManager.GetString("KitchenCriteriaMissing", resourceCulture);
            }
        }
        
        public static string KitchenCriteriaReport {
            get {
                return ResourceManager.GetString("KitchenCriteriaReport", resourceCulture);
            }
        }
        
        public static string KitchenDefaultName {
            get {
                return ResourceManager.GetString("KitchenDefaultName", resourceCulture);
            }
        }
        
        public static string KitchenDoesNotFit {
            get {
                return ResourceManager.GetString("KitchenDoesNotFit", resourceCulture);
            }
        }
        
        public static string KitchenDraw {
            get {
                return ResourceManager.GetString("KitchenDraw", resourceCulture);
            }
        }
        
        public static string KitchenEnabled {
            get {
                return ResourceManager.GetString("KitchenEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        /// "KitchenExampleSource" follows this key because a shorter prefix sorts first.
        /// </summary>
        public static string KitchenExample {
            get {
                return ResourceManager.GetString("KitchenExample", resourceCulture);
            }
        }
        
        public static string KitchenExampleSource {
            get {
                return ResourceManager.GetString("KitchenExampleSource", resourceCulture);
            }
        }
        
        public static string KitchenFrontOnRight {
            get {
                return ResourceManager.GetString("KitchenFrontOnRight", resourceCulture);
            }
        }
        
        public static string KitchenIncomplete {
            get {
                return ResourceManager.GetString("KitchenIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        /// "KitchenLegOutside", "KitchenMaximumLeg" and "KitchenMinimumLeg" share the word Leg, but
        /// sorting by the full key scatters them.
        /// </summary>
        public static string KitchenLegOutside {
            get {
                return ResourceManager.GetString("KitchenLegOutside", resourceCulture);
            }
        }
        
        public static string KitchenMaximumLeg {
            get {
                return ResourceManager.GetString("KitchenMaximumLeg", resourceCulture);
            }
        }
        
        /// <summary>
        /// "KitchenMaximumPerimeter" and "KitchenPerimeterOutside" are separated by the ordering
        /// for the same reason.
        /// </summary>
        public static string KitchenMaximumPerimeter {
            get {
                return ResourceManager.GetString("KitchenMaximumPerimeter", resourceCulture);
            }
        }
        
        public static string KitchenMinimumLeg {
            get {
                return ResourceManager.GetString("KitchenMinimumLeg", resourceCulture);
            }
        }
        
        public static string KitchenNew {
            get {
                return ResourceManager.GetString("KitchenNew", resourceCulture);
            }
        }
        
        public static string KitchenObstructed {
            get {
                return ResourceManager.GetString("KitchenObstructed", resourceCulture);
            }
        }
        
        public static string KitchenPassageThrough {
            get {
                return ResourceManager.GetString("KitchenPassageThrough", resourceCulture);
            }
        }
        
        public static string KitchenPerimeterOutside {
            get {
                return ResourceManager.GetString("KitchenPerimeterOutside", resourceCulture);
            }
        }
        
        public static string KitchenRefrigerator {
            get {
                return ResourceManager.GetString("KitchenRefrigerator", resourceCulture);
            }
        }
        
        public static string KitchenRemove {
            get {
                return ResourceManager.GetString("KitchenRemove", resourceCulture);
            }
        }
        
        public static string KitchenSink {
            get {
                return ResourceManager.GetString("KitchenSink", resourceCulture);
            }
        }
        
        /// <summary>
        /// "KitchenSourceScope" follows this key because a shorter prefix sorts first.
        /// </summary>
        public static string KitchenSource {
            get {
                return ResourceManager.GetString("KitchenSource", resourceCulture);
            }
        }
        
        public static string KitchenSourceScope {
            get {
                return ResourceManager.GetString("KitchenSourceScope", resourceCulture);
            }
        }
        
        public static string KitchenSummary {
            get {
                return ResourceManager.GetString("KitchenSummary", resourceCulture);
            }
        }
        
        public static string KitchenTitle {
            get {
                return ResourceManager.GetString("KitchenTitle", resourceCulture);
            }
        }
        
        public static string KitchenWallMounted {
            get {
                return ResourceManager.GetString("KitchenWallMounted", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last Kitchen key. "LeftFaceSurvey" comes next because "Le" follows "Ki".
        /// </summary>
        public static string KitchenWidths {
            get {
                return ResourceManager.GetString("KitchenWidths", resourceCulture);
            }
        }
        
        /// <summary>
        /// A single key between the Kitchen and License groups, placed only by the alphabetical
        /// rule.
        /// </summary>
        public static string LeftFaceSurvey {
            get {
                return ResourceManager.GetString("LeftFaceSurvey", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the License group, which runs to LicenseValid. As elsewhere, these getters only
        /// fetch text and make no decision about state.
        /// </summary>
        public static string LicenseActivate {
            get {
                return ResourceManager.GetString("LicenseActivate", resourceCulture);
            }
        }
        
        public static string LicenseBadFile {
            get {
                return ResourceManager.GetString("LicenseBadFile", resourceCulture);
            }
        }
        
        public static string LicenseEnterKey {
            get {
                return ResourceManager.GetString("LicenseEnterKey", resourceCulture);
            }
        }
        
        public static string LicenseFileType {
            get {
                return ResourceManager.GetString("LicenseFileType", resourceCulture);
            }
        }
        
        public static string LicenseImport {
            get {
                return ResourceManager.GetString("LicenseImport", resourceCulture);
            }
        }
        
        public static string LicenseInvalid {
            get {
                return ResourceManager.GetString("LicenseInvalid", resourceCulture);
            }
        }
        
        public static string LicenseKeyLabel {
            get {
                return ResourceManager.GetString("LicenseKeyLabel", resourceCulture);
            }
        }
        
        public static string LicenseMissing {
            get {
                return ResourceManager.GetString("LicenseMissing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every other getter, returns whatever GetString yields for this key, with no
        /// fallback text of its own.
        /// </summary>
        public static string LicenseNoConnection {
            get {
                return ResourceManager.GetString("LicenseNoConnection", resourceCulture);
            }
        }
        
        public static string LicenseOfflineHint {
            get {
                return ResourceManager.GetString("LicenseOfflineHint", resourceCulture);
            }
        }
        
        public static string LicenseOtherComputer {
            get {
                return ResourceManager.GetString("LicenseOtherComputer", resourceCulture);
            }
        }
        
        public static string LicenseOverdue {
            get {
                return ResourceManager.GetString("LicenseOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        /// "LicenseReleaseNotCovered" precedes "LicenseRenew" because 'l' precedes 'n' after the
        /// shared "Re".
        /// </summary>
        public static string LicenseReleaseNotCovered {
            get {
                return ResourceManager.GetString("LicenseReleaseNotCovered", resourceCulture);
            }
        }
        
        public static string LicenseRenew {
            get {
                return ResourceManager.GetString("LicenseRenew", resourceCulture);
            }
        }
        
        public static string LicenseRequestSaved {
            get {
                return ResourceManager.GetString("LicenseRequestSaved", resourceCulture);
            }
        }
        
        public static string LicenseRevoked {
            get {
                return ResourceManager.GetString("LicenseRevoked", resourceCulture);
            }
        }
        
        public static string LicenseSaveRequest {
            get {
                return ResourceManager.GetString("LicenseSaveRequest", resourceCulture);
            }
        }
        
        public static string LicenseTitle {
            get {
                return ResourceManager.GetString("LicenseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// "LicenseUnknownComputer" and "LicenseUnknownKey" are ordered by their final words; 'C'
        /// precedes 'K'.
        /// </summary>
        public static string LicenseUnknownComputer {
            get {
                return ResourceManager.GetString("LicenseUnknownComputer", resourceCulture);
            }
        }
        
        public static string LicenseUnknownKey {
            get {
                return ResourceManager.GetString("LicenseUnknownKey", resourceCulture);
            }
        }
        
        public static string LicenseUsedElsewhere {
            get {
                return ResourceManager.GetString("LicenseUsedElsewhere", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last License key, because "Va" follows "Us".
        /// </summary>
        public static string LicenseValid {
            get {
                return ResourceManager.GetString("LicenseValid", resourceCulture);
            }
        }
        
        /// <summary>
        /// Opens the Light group, from LightAccounting to LightFlux, using the same per-read
        /// lookup.
        /// </summary>
        public static string LightAccounting {
            get {
                return ResourceManager.GetString("LightAccounting", resourceCulture);
            }
        }
        
        public static string LightApply {
            get {
                return ResourceManager.GetString("LightApply", resourceCulture);
            }
        }
        
        public static string LightArea {
            get {
                return ResourceManager.GetString("LightArea", resourceCulture);
            }
        }
        
        public static string LightBelowTarget {
            get {
                return ResourceManager.GetString("LightBelowTarget", resourceCulture);
            }
        }
        
        public static string LightDesign {
            get {
                return ResourceManager.GetString("LightDesign", resourceCulture);
            }
        }
        
        public static string LightDisabled {
            get {
                return ResourceManager.GetString("LightDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        /// Sorted after "LightDisabled" because "E" follows "D". No enabled state is read or
        /// changed here.
        /// </summary>
        public static string LightEnable {
            get {
                return ResourceManager.GetString("LightEnable", resourceCulture);
            }
        }
        
        public static string LightExcludedShort {
            get {
                return ResourceManager.GetString("LightExcludedShort", resourceCulture);
            }
        }
        
        /// <summary>
        /// Closes the alphabetical run, so a new key that sorts after "LightFlux" belongs below
        /// this property to keep the order intact.
        /// </summary>
        public static string LightFlux {
            get {
                return ResourceManager.GetString("LightFlux", resourceCulture);
            }
        }
    }
}
