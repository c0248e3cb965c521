namespace ZenriZo.App.Resources
{
    public partial class Strings
    {
        public static string LightIncluded
        {
            get { return ResourceManager.GetString("LightIncluded", resourceCulture); }
        }

        public static string LightIncludedShort
        {
            get { return ResourceManager.GetString("LightIncludedShort", resourceCulture); }
        }

        public static string LightInvalid
        {
            get { return ResourceManager.GetString("LightInvalid", resourceCulture); }
        }

        public static string LightLumens
        {
            get { return ResourceManager.GetString("LightLumens", resourceCulture); }
        }

        public static string LightLux
        {
            get { return ResourceManager.GetString("LightLux", resourceCulture); }
        }

        public static string LightMaintenance
        {
            get { return ResourceManager.GetString("LightMaintenance", resourceCulture); }
        }

        public static string LightNoTarget
        {
            get { return ResourceManager.GetString("LightNoTarget", resourceCulture); }
        }

        public static string LightNotChecked
        {
            get { return ResourceManager.GetString("LightNotChecked", resourceCulture); }
        }

        public static string LightOutsideRoom
        {
            get { return ResourceManager.GetString("LightOutsideRoom", resourceCulture); }
        }

        public static string LightParameters
        {
            get { return ResourceManager.GetString("LightParameters", resourceCulture); }
        }

        public static string LightPlane
        {
            get { return ResourceManager.GetString("LightPlane", resourceCulture); }
        }

        public static string LightReferenceTarget
        {
            get { return ResourceManager.GetString("LightReferenceTarget", resourceCulture); }
        }

        public static string LightRequired
        {
            get { return ResourceManager.GetString("LightRequired", resourceCulture); }
        }

        public static string LightSampleLumens
        {
            get { return ResourceManager.GetString("LightSampleLumens", resourceCulture); }
        }

        public static string LightSampleWatts
        {
            get { return ResourceManager.GetString("LightSampleWatts", resourceCulture); }
        }

        public static string LightScope
        {
            get { return ResourceManager.GetString("LightScope", resourceCulture); }
        }

        public static string LightSummary
        {
            get { return ResourceManager.GetString("LightSummary", resourceCulture); }
        }

        public static string LightTarget
        {
            get { return ResourceManager.GetString("LightTarget", resourceCulture); }
        }

        public static string LightTargetColumn
        {
            get { return ResourceManager.GetString("LightTargetColumn", resourceCulture); }
        }

        public static string LightTargetSource
        {
            get { return ResourceManager.GetString("LightTargetSource", resourceCulture); }
        }

        public static string LightUseReference
        {
            get { return ResourceManager.GetString("LightUseReference", resourceCulture); }
        }

        public static string LightUtilization
        {
            get { return ResourceManager.GetString("LightUtilization", resourceCulture); }
        }

        public static string MakerAngle
        {
            get { return ResourceManager.GetString("MakerAngle", resourceCulture); }
        }

        public static string MakerBottom
        {
            get { return ResourceManager.GetString("MakerBottom", resourceCulture); }
        }

        public static string MakerContour
        {
            get { return ResourceManager.GetString("MakerContour", resourceCulture); }
        }

        public static string MakerDepth
        {
            get { return ResourceManager.GetString("MakerDepth", resourceCulture); }
        }

        public static string MakerEndpoints
        {
            get { return ResourceManager.GetString("MakerEndpoints", resourceCulture); }
        }

        public static string MakerExport
        {
            get { return ResourceManager.GetString("MakerExport", resourceCulture); }
        }

        public static string MakerHeight
        {
            get { return ResourceManager.GetString("MakerHeight", resourceCulture); }
        }

        public static string MakerId
        {
            get { return ResourceManager.GetString("MakerId", resourceCulture); }
        }

        public static string MakerOffset
        {
            get { return ResourceManager.GetString("MakerOffset", resourceCulture); }
        }

        public static string MakerParent
        {
            get { return ResourceManager.GetString("MakerParent", resourceCulture); }
        }

        public static string MakerPlanDimension
        {
            get { return ResourceManager.GetString("MakerPlanDimension", resourceCulture); }
        }

        public static string MakerRotation
        {
            get { return ResourceManager.GetString("MakerRotation", resourceCulture); }
        }

        public static string MakerScope
        {
            get { return ResourceManager.GetString("MakerScope", resourceCulture); }
        }

        public static string MakerTitle
        {
            get { return ResourceManager.GetString("MakerTitle", resourceCulture); }
        }

        public static string MakerTravel
        {
            get { return ResourceManager.GetString("MakerTravel", resourceCulture); }
        }

        public static string MakerType
        {
            get { return ResourceManager.GetString("MakerType", resourceCulture); }
        }

        public static string MakerValue
        {
            get { return ResourceManager.GetString("MakerValue", resourceCulture); }
        }

        public static string MakerWallGap
        {
            get { return ResourceManager.GetString("MakerWallGap", resourceCulture); }
        }

        public static string MakerWidth
        {
            get { return ResourceManager.GetString("MakerWidth", resourceCulture); }
        }

        public static string Material
        {
            get { return ResourceManager.GetString("Material", resourceCulture); }
        }

        public static string MaterialBlock
        {
            get { return ResourceManager.GetString("MaterialBlock", resourceCulture); }
        }

        public static string MaterialBrick
        {
            get { return ResourceManager.GetString("MaterialBrick", resourceCulture); }
        }

        public static string MaterialConcrete
        {
            get { return ResourceManager.GetString("MaterialConcrete", resourceCulture); }
        }

        public static string MaterialGlass
        {
            get { return ResourceManager.GetString("MaterialGlass", resourceCulture); }
        }

        public static string MaterialOther
        {
            get { return ResourceManager.GetString("MaterialOther", resourceCulture); }
        }

        public static string MaterialPlasterboard
        {
            get { return ResourceManager.GetString("MaterialPlasterboard", resourceCulture); }
        }

        public static string MaterialWood
        {
            get { return ResourceManager.GetString("MaterialWood", resourceCulture); }
        }

        public static string MenuAbout
        {
            get { return ResourceManager.GetString("MenuAbout", resourceCulture); }
        }

        public static string MenuAddSheet
        {
            get { return ResourceManager.GetString("MenuAddSheet", resourceCulture); }
        }

        public static string MenuAlbum
        {
            get { return ResourceManager.GetString("MenuAlbum", resourceCulture); }
        }

        public static string MenuCard
        {
            get { return ResourceManager.GetString("MenuCard", resourceCulture); }
        }

        public static string MenuCheckUpdates
        {
            get { return ResourceManager.GetString("MenuCheckUpdates", resourceCulture); }
        }

        public static string MenuCrewWorkbook
        {
            get { return ResourceManager.GetString("MenuCrewWorkbook", resourceCulture); }
        }

        public static string MenuDelete
        {
            get { return ResourceManager.GetString("MenuDelete", resourceCulture); }
        }

        public static string MenuEdit
        {
            get { return ResourceManager.GetString("MenuEdit", resourceCulture); }
        }

        public static string MenuExit
        {
            get { return ResourceManager.GetString("MenuExit", resourceCulture); }
        }

        public static string MenuFile
        {
            get { return ResourceManager.GetString("MenuFile", resourceCulture); }
        }

        public static string MenuHelp
        {
            get { return ResourceManager.GetString("MenuHelp", resourceCulture); }
        }

        public static string MenuImportRemplanner
        {
            get { return ResourceManager.GetString("MenuImportRemplanner", resourceCulture); }
        }

        public static string MenuLicense
        {
            get { return ResourceManager.GetString("MenuLicense", resourceCulture); }
        }

        public static string MenuLogs
        {
            get { return ResourceManager.GetString("MenuLogs", resourceCulture); }
        }

        public static string MenuNew
        {
            get { return ResourceManager.GetString("MenuNew", resourceCulture); }
        }

        public static string MenuNorth
        {
            get { return ResourceManager.GetString("MenuNorth", resourceCulture); }
        }

        public static string MenuOpen
        {
            get { return ResourceManager.GetString("MenuOpen", resourceCulture); }
        }

        public static string MenuPlanToBe
        {
            get { return ResourceManager.GetString("MenuPlanToBe", resourceCulture); }
        }

        public static string MenuRedo
        {
            get { return ResourceManager.GetString("MenuRedo", resourceCulture); }
        }

        public static string MenuRemoveSheet
        {
            get { return ResourceManager.GetString("MenuRemoveSheet", resourceCulture); }
        }

        public static string MenuRenameSheet
        {
            get { return ResourceManager.GetString("MenuRenameSheet", resourceCulture); }
        }

        public static string MenuReportProblem
        {
            get { return ResourceManager.GetString("MenuReportProblem", resourceCulture); }
        }

        public static string MenuSave
        {
            get { return ResourceManager.GetString("MenuSave", resourceCulture); }
        }

        public static string MenuSaveAs
        {
            get { return ResourceManager.GetString("MenuSaveAs", resourceCulture); }
        }

        public static string MenuSecondaryUnits
        {
            get { return ResourceManager.GetString("MenuSecondaryUnits", resourceCulture); }
        }

        public static string MenuSheetImage
        {
            get { return ResourceManager.GetString("MenuSheetImage", resourceCulture); }
        }

        public static string MenuSheets
        {
            get { return ResourceManager.GetString("MenuSheets", resourceCulture); }
        }

        public static string MenuUnderlay
        {
            get { return ResourceManager.GetString("MenuUnderlay", resourceCulture); }
        }

        public static string MenuUndo
        {
            get { return ResourceManager.GetString("MenuUndo", resourceCulture); }
        }

        public static string MenuUnits
        {
            get { return ResourceManager.GetString("MenuUnits", resourceCulture); }
        }

        public static string MenuView
        {
            get { return ResourceManager.GetString("MenuView", resourceCulture); }
        }

        public static string MenuWorkbook
        {
            get { return ResourceManager.GetString("MenuWorkbook", resourceCulture); }
        }

        public static string MenuZoomExtents
        {
            get { return ResourceManager.GetString("MenuZoomExtents", resourceCulture); }
        }

        public static string NicheDepth
        {
            get { return ResourceManager.GetString("NicheDepth", resourceCulture); }
        }

        public static string NicheOnLeft
        {
            get { return ResourceManager.GetString("NicheOnLeft", resourceCulture); }
        }

        public static string No
        {
            get { return ResourceManager.GetString("No", resourceCulture); }
        }

        public static string NormNoSource
        {
            get { return ResourceManager.GetString("NormNoSource", resourceCulture); }
        }

        public static string NorthQuestion
        {
            get { return ResourceManager.GetString("NorthQuestion", resourceCulture); }
        }

        public static string NorthTitle
        {
            get { return ResourceManager.GetString("NorthTitle", resourceCulture); }
        }

        public static string NoteQuestion
        {
            get { return ResourceManager.GetString("NoteQuestion", resourceCulture); }
        }

        public static string NoteTitle
        {
            get { return ResourceManager.GetString("NoteTitle", resourceCulture); }
        }

        public static string NothingSelected
        {
            get { return ResourceManager.GetString("NothingSelected", resourceCulture); }
        }

        public static string ObjectBeam
        {
            get { return ResourceManager.GetString("ObjectBeam", resourceCulture); }
        }

        public static string ObjectColumn
        {
            get { return ResourceManager.GetString("ObjectColumn", resourceCulture); }
        }

        public static string ObjectDepth
        {
            get { return ResourceManager.GetString("ObjectDepth", resourceCulture); }
        }

        public static string ObjectFloorOpening
        {
            get { return ResourceManager.GetString("ObjectFloorOpening", resourceCulture); }
        }

        public static string ObjectGasRiser
        {
            get { return ResourceManager.GetString("ObjectGasRiser", resourceCulture); }
        }

        public static string ObjectHeatingRiser
        {
            get { return ResourceManager.GetString("ObjectHeatingRiser", resourceCulture); }
        }

        public static string ObjectLabel
        {
            get { return ResourceManager.GetString("ObjectLabel", resourceCulture); }
        }

        public static string ObjectPanel
        {
            get { return ResourceManager.GetString("ObjectPanel", resourceCulture); }
        }

        public static string ObjectRotation
        {
            get { return ResourceManager.GetString("ObjectRotation", resourceCulture); }
        }

        public static string ObjectSewerRiser
        {
            get { return ResourceManager.GetString("ObjectSewerRiser", resourceCulture); }
        }

        public static string ObjectStairs
        {
            get { return ResourceManager.GetString("ObjectStairs", resourceCulture); }
        }

        public static string ObjectVentDuct
        {
            get { return ResourceManager.GetString("ObjectVentDuct", resourceCulture); }
        }

        public static string ObjectWaterRiser
        {
            get { return ResourceManager.GetString("ObjectWaterRiser", resourceCulture); }
        }

        public static string ObjectWidth
        {
            get { return ResourceManager.GetString("ObjectWidth", resourceCulture); }
        }

        public static string Ok
        {
            get { return ResourceManager.GetString("Ok", resourceCulture); }
        }

        public static string OpenCorrupted
        {
            get { return ResourceManager.GetString("OpenCorrupted", resourceCulture); }
        }

        public static string OpenFailed
        {
            get { return ResourceManager.GetString("OpenFailed", resourceCulture); }
        }

        public static string OpeningDoesNotFit
        {
            get { return ResourceManager.GetString("OpeningDoesNotFit", resourceCulture); }
        }

        public static string OpeningHeight
        {
            get { return ResourceManager.GetString("OpeningHeight", resourceCulture); }
        }

        public static string OpeningKind
        {
            get { return ResourceManager.GetString("OpeningKind", resourceCulture); }
        }

        public static string OpeningSill
        {
            get { return ResourceManager.GetString("OpeningSill", resourceCulture); }
        }

        public static string OpeningWidth
        {
            get { return ResourceManager.GetString("OpeningWidth", resourceCulture); }
        }

        public static string OpenNewerVersion
        {
            get { return ResourceManager.GetString("OpenNewerVersion", resourceCulture); }
        }

        public static string OpenNotAProject
        {
            get { return ResourceManager.GetString("OpenNotAProject", resourceCulture); }
        }

        public static string OpenTooLarge
        {
            get { return ResourceManager.GetString("OpenTooLarge", resourceCulture); }
        }

        public static string OperationFailed
        {
            get { return ResourceManager.GetString("OperationFailed", resourceCulture); }
        }

        public static string OutletAxis
        {
            get { return ResourceManager.GetString("OutletAxis", resourceCulture); }
        }

        public static string OutletBasinDrain
        {
            get { return ResourceManager.GetString("OutletBasinDrain", resourceCulture); }
        }

        public static string OutletBasinDrainHint
        {
            get { return ResourceManager.GetString("OutletBasinDrainHint", resourceCulture); }
        }

        public static string OutletBasinWater
        {
            get { return ResourceManager.GetString("OutletBasinWater", resourceCulture); }
        }

        public static string OutletBasinWaterHint
        {
            get { return ResourceManager.GetString("OutletBasinWaterHint", resourceCulture); }
        }

        public static string OutletBathMixer
        {
            get { return ResourceManager.GetString("OutletBathMixer", resourceCulture); }
        }

        public static string OutletDraftHint
        {
            get { return ResourceManager.GetString("OutletDraftHint", resourceCulture); }
        }

        public static string OutletEndSource
        {
            get { return ResourceManager.GetString("OutletEndSource", resourceCulture); }
        }

        public static string OutletHeading
        {
            get { return ResourceManager.GetString("OutletHeading", resourceCulture); }
        }

        public static string OutletHeightEvidence
        {
            get { return ResourceManager.GetString("OutletHeightEvidence", resourceCulture); }
        }

        public static string OutletInnerDiameter
        {
            get { return ResourceManager.GetString("OutletInnerDiameter", resourceCulture); }
        }

        public static string OutletInvalid
        {
            get { return ResourceManager.GetString("OutletInvalid", resourceCulture); }
        }

        public static string OutletManual
        {
            get { return ResourceManager.GetString("OutletManual", resourceCulture); }
        }

        public static string OutletManualHint
        {
            get { return ResourceManager.GetString("OutletManualHint", resourceCulture); }
        }

        public static string OutletMixerHint
        {
            get { return ResourceManager.GetString("OutletMixerHint", resourceCulture); }
        }

        public static string OutletSharedMixer
        {
            get { return ResourceManager.GetString("OutletSharedMixer", resourceCulture); }
        }

        public static string OutletShowerMixer
        {
            get { return ResourceManager.GetString("OutletShowerMixer", resourceCulture); }
        }

        public static string OutletSource
        {
            get { return ResourceManager.GetString("OutletSource", resourceCulture); }
        }

        public static string OutletStartSource
        {
            get { return ResourceManager.GetString("OutletStartSource", resourceCulture); }
        }

        public static string OutletUseEnd
        {
            get { return ResourceManager.GetString("OutletUseEnd", resourceCulture); }
        }

        public static string OutletUseStart
        {
            get { return ResourceManager.GetString("OutletUseStart", resourceCulture); }
        }

        public static string PaletteAssignRoom
        {
            get { return ResourceManager.GetString("PaletteAssignRoom", resourceCulture); }
        }

        public static string PaletteAssignSection
        {
            get { return ResourceManager.GetString("PaletteAssignSection", resourceCulture); }
        }

        public static string PaletteAssignUndo
        {
            get { return ResourceManager.GetString("PaletteAssignUndo", resourceCulture); }
        }

        public static string PaletteCeiling
        {
            get { return ResourceManager.GetString("PaletteCeiling", resourceCulture); }
        }

        public static string PaletteCode
        {
            get { return ResourceManager.GetString("PaletteCode", resourceCulture); }
        }

        public static string PaletteColorName
        {
            get { return ResourceManager.GetString("PaletteColorName", resourceCulture); }
        }

        public static string PaletteCornice
        {
            get { return ResourceManager.GetString("PaletteCornice", resourceCulture); }
        }

        public static string PaletteExport
        {
            get { return ResourceManager.GetString("PaletteExport", resourceCulture); }
        }

        public static string PaletteFileType
        {
            get { return ResourceManager.GetString("PaletteFileType", resourceCulture); }
        }

        public static string PaletteFloor
        {
            get { return ResourceManager.GetString("PaletteFloor", resourceCulture); }
        }

        public static string PaletteImport
        {
            get { return ResourceManager.GetString("PaletteImport", resourceCulture); }
        }

        public static string PaletteInvalid
        {
            get { return ResourceManager.GetString("PaletteInvalid", resourceCulture); }
        }

        public static string PaletteName
        {
            get { return ResourceManager.GetString("PaletteName", resourceCulture); }
        }

        public static string PaletteNew
        {
            get { return ResourceManager.GetString("PaletteNew", resourceCulture); }
        }

        public static string PaletteRemove
        {
            get { return ResourceManager.GetString("PaletteRemove", resourceCulture); }
        }

        public static string PaletteRgb
        {
            get { return ResourceManager.GetString("PaletteRgb", resourceCulture); }
        }

        public static string PaletteRights
        {
            get { return ResourceManager.GetString("PaletteRights", resourceCulture); }
        }

        public static string PaletteSave
        {
            get { return ResourceManager.GetString("PaletteSave", resourceCulture); }
        }

        public static string PaletteScope
        {
            get { return ResourceManager.GetString("PaletteScope", resourceCulture); }
        }

        public static string PaletteSelectSection
        {
            get { return ResourceManager.GetString("PaletteSelectSection", resourceCulture); }
        }

        public static string PaletteSelectTarget
        {
            get { return ResourceManager.GetString("PaletteSelectTarget", resourceCulture); }
        }

        public static string PaletteSkirting
        {
            get { return ResourceManager.GetString("PaletteSkirting", resourceCulture); }
        }

        public static string PaletteSource
        {
            get { return ResourceManager.GetString("PaletteSource", resourceCulture); }
        }

        public static string PaletteTitle
        {
            get { return ResourceManager.GetString("PaletteTitle", resourceCulture); }
        }

        public static string PaletteUndo
        {
            get { return ResourceManager.GetString("PaletteUndo", resourceCulture); }
        }

        public static string PaletteWalls
        {
            get { return ResourceManager.GetString("PaletteWalls", resourceCulture); }
        }

        public static string PanelIncomingModules
        {
            get { return ResourceManager.GetString("PanelIncomingModules", resourceCulture); }
        }

        public static string PanelModulesPerRow
        {
            get { return ResourceManager.GetString("PanelModulesPerRow", resourceCulture); }
        }

        public static string PanelReservePercent
        {
            get { return ResourceManager.GetString("PanelReservePercent", resourceCulture); }
        }

        public static string PassageExampleScope
        {
            get { return ResourceManager.GetString("PassageExampleScope", resourceCulture); }
        }

        public static string PassageExampleSource
        {
            get { return ResourceManager.GetString("PassageExampleSource", resourceCulture); }
        }

        public static string PassageMultipleCooksExample
        {
            get { return ResourceManager.GetString("PassageMultipleCooksExample", resourceCulture); }
        }

        public static string PassageOneCookExample
        {
            get { return ResourceManager.GetString("PassageOneCookExample", resourceCulture); }
        }

        public static string PassageSeatingExample
        {
            get { return ResourceManager.GetString("PassageSeatingExample", resourceCulture); }
        }

        public static string PassageUseExample
        {
            get { return ResourceManager.GetString("PassageUseExample", resourceCulture); }
        }

        public static string PassageWalkwayExample
        {
            get { return ResourceManager.GetString("PassageWalkwayExample", resourceCulture); }
        }

        public static string PdfFileType
        {
            get { return ResourceManager.GetString("PdfFileType", resourceCulture); }
        }

        public static string PngFileType
        {
            get { return ResourceManager.GetString("PngFileType", resourceCulture); }
        }

        public static string PreferencesFailed
        {
            get { return ResourceManager.GetString("PreferencesFailed", resourceCulture); }
        }

        public static string PreferencesHandles
        {
            get { return ResourceManager.GetString("PreferencesHandles", resourceCulture); }
        }

        public static string PreferencesScale
        {
            get { return ResourceManager.GetString("PreferencesScale", resourceCulture); }
        }

        public static string PreferencesScope
        {
            get { return ResourceManager.GetString("PreferencesScope", resourceCulture); }
        }

        public static string PreferencesTheme
        {
            get { return ResourceManager.GetString("PreferencesTheme", resourceCulture); }
        }

        public static string PreferencesTitle
        {
            get { return ResourceManager.GetString("PreferencesTitle", resourceCulture); }
        }

        public static string PreferencesTouch
        {
            get { return ResourceManager.GetString("PreferencesTouch", resourceCulture); }
        }

        public static string PriceListFailed
        {
            get { return ResourceManager.GetString("PriceListFailed", resourceCulture); }
        }

        public static string PriceListFileType
        {
            get { return ResourceManager.GetString("PriceListFileType", resourceCulture); }
        }

        public static string PriceListName
        {
            get { return ResourceManager.GetString("PriceListName", resourceCulture); }
        }

        public static string PriceListRead
        {
            get { return ResourceManager.GetString("PriceListRead", resourceCulture); }
        }

        public static string PriceListUnknown
        {
            get { return ResourceManager.GetString("PriceListUnknown", resourceCulture); }
        }

        public static string PriceListUnreadable
        {
            get { return ResourceManager.GetString("PriceListUnreadable", resourceCulture); }
        }

        public static string ProblemElectricalIncompleteProtection
        {
            get { return ResourceManager.GetString("ProblemElectricalIncompleteProtection", resourceCulture); }
        }

        public static string ProblemElectricalOverload
        {
            get { return ResourceManager.GetString("ProblemElectricalOverload", resourceCulture); }
        }

        public static string ProblemElectricalRouteWithoutCircuit
        {
            get { return ResourceManager.GetString("ProblemElectricalRouteWithoutCircuit", resourceCulture); }
        }

        public static string ProblemElectricalWithoutCircuit
        {
            get { return ResourceManager.GetString("ProblemElectricalWithoutCircuit", resourceCulture); }
        }

        public static string ProblemElectricalWithoutPanel
        {
            get { return ResourceManager.GetString("ProblemElectricalWithoutPanel", resourceCulture); }
        }

        public static string ProblemElectricalWithoutPower
        {
            get { return ResourceManager.GetString("ProblemElectricalWithoutPower", resourceCulture); }
        }

        public static string ProblemFixtureServiceBlocked
        {
            get { return ResourceManager.GetString("ProblemFixtureServiceBlocked", resourceCulture); }
        }

        public static string ProblemFixturesOverlap
        {
            get { return ResourceManager.GetString("ProblemFixturesOverlap", resourceCulture); }
        }

        public static string ProblemLoadBearingDemolished
        {
            get { return ResourceManager.GetString("ProblemLoadBearingDemolished", resourceCulture); }
        }

        public static string ProblemMaybeLoadBearing
        {
            get { return ResourceManager.GetString("ProblemMaybeLoadBearing", resourceCulture); }
        }

        public static string ProblemOpeningBeyondWall
        {
            get { return ResourceManager.GetString("ProblemOpeningBeyondWall", resourceCulture); }
        }

        public static string ProblemOpeningOverJunction
        {
            get { return ResourceManager.GetString("ProblemOpeningOverJunction", resourceCulture); }
        }

        public static string ProblemOpeningsOverlap
        {
            get { return ResourceManager.GetString("ProblemOpeningsOverlap", resourceCulture); }
        }

        public static string ProblemOpenWallEnd
        {
            get { return ResourceManager.GetString("ProblemOpenWallEnd", resourceCulture); }
        }

        public static string ProblemsCount
        {
            get { return ResourceManager.GetString("ProblemsCount", resourceCulture); }
        }

        public static string ProblemShortWall
        {
            get { return ResourceManager.GetString("ProblemShortWall", resourceCulture); }
        }

        public static string ProblemsNone
        {
            get { return ResourceManager.GetString("ProblemsNone", resourceCulture); }
        }

        public static string ProfileApply
        {
            get { return ResourceManager.GetString("ProfileApply", resourceCulture); }
        }

        public static string ProfileDetails
        {
            get { return ResourceManager.GetString("ProfileDetails", resourceCulture); }
        }

        public static string ProfileHeading
        {
            get { return ResourceManager.GetString("ProfileHeading", resourceCulture); }
        }

        public static string ProfileIncomplete
        {
            get { return ResourceManager.GetString("ProfileIncomplete", resourceCulture); }
        }

        public static string ProfileInvalid
        {
            get { return ResourceManager.GetString("ProfileInvalid", resourceCulture); }
        }

        public static string ProfileKerf
        {
            get { return ResourceManager.GetString("ProfileKerf", resourceCulture); }
        }

        public static string ProfileKerfLoss
        {
            get { return ResourceManager.GetString("ProfileKerfLoss", resourceCulture); }
        }

        public static string ProfilePattern
        {
            get { return ResourceManager.GetString("ProfilePattern", resourceCulture); }
        }

        public static string ProfileRemove
        {
            get { return ResourceManager.GetString("ProfileRemove", resourceCulture); }
        }

        public static string ProfileResult
        {
            get { return ResourceManager.GetString("ProfileResult", resourceCulture); }
        }

        public static string ProfileScope
        {
            get { return ResourceManager.GetString("ProfileScope", resourceCulture); }
        }

        public static string ProfileSource
        {
            get { return ResourceManager.GetString("ProfileSource", resourceCulture); }
        }

        public static string ProfileStock
        {
            get { return ResourceManager.GetString("ProfileStock", resourceCulture); }
        }

        public static string ProfileStockMissing
        {
            get { return ResourceManager.GetString("ProfileStockMissing", resourceCulture); }
        }

        public static string ProfileUnplaced
        {
            get { return ResourceManager.GetString("ProfileUnplaced", resourceCulture); }
        }

        public static string PromptCableRoute
        {
            get { return ResourceManager.GetString("PromptCableRoute", resourceCulture); }
        }

        public static string PromptCalibrateFirst
        {
            get { return ResourceManager.GetString("PromptCalibrateFirst", resourceCulture); }
        }

        public static string PromptCalibrateSecond
        {
            get { return ResourceManager.GetString("PromptCalibrateSecond", resourceCulture); }
        }

        public static string PromptCeilingZone
        {
            get { return ResourceManager.GetString("PromptCeilingZone", resourceCulture); }
        }

        public static string PromptCustomFixture
        {
            get { return ResourceManager.GetString("PromptCustomFixture", resourceCulture); }
        }

        public static string PromptDimensionFirst
        {
            get { return ResourceManager.GetString("PromptDimensionFirst", resourceCulture); }
        }

        public static string PromptDimensionPlace
        {
            get { return ResourceManager.GetString("PromptDimensionPlace", resourceCulture); }
        }

        public static string PromptDimensionSecond
        {
            get { return ResourceManager.GetString("PromptDimensionSecond", resourceCulture); }
        }

        public static string PromptFloorZone
        {
            get { return ResourceManager.GetString("PromptFloorZone", resourceCulture); }
        }

        public static string PromptHeightMark
        {
            get { return ResourceManager.GetString("PromptHeightMark", resourceCulture); }
        }

        public static string PromptKitchenEnd
        {
            get { return ResourceManager.GetString("PromptKitchenEnd", resourceCulture); }
        }

        public static string PromptKitchenStart
        {
            get { return ResourceManager.GetString("PromptKitchenStart", resourceCulture); }
        }

        public static string PromptNoteShelf
        {
            get { return ResourceManager.GetString("PromptNoteShelf", resourceCulture); }
        }

        public static string PromptNoteTarget
        {
            get { return ResourceManager.GetString("PromptNoteTarget", resourceCulture); }
        }

        public static string PromptOpening
        {
            get { return ResourceManager.GetString("PromptOpening", resourceCulture); }
        }

        public static string PromptPlaceObject
        {
            get { return ResourceManager.GetString("PromptPlaceObject", resourceCulture); }
        }

        public static string PromptSelect
        {
            get { return ResourceManager.GetString("PromptSelect", resourceCulture); }
        }

        public static string PromptWallFirst
        {
            get { return ResourceManager.GetString("PromptWallFirst", resourceCulture); }
        }

        public static string PromptWallNext
        {
            get { return ResourceManager.GetString("PromptWallNext", resourceCulture); }
        }

        public static string PromptWorkZone
        {
            get { return ResourceManager.GetString("PromptWorkZone", resourceCulture); }
        }

        public static string PropertiesTitle
        {
            get { return ResourceManager.GetString("PropertiesTitle", resourceCulture); }
        }

        public static string QuantitiesDemolition
        {
            get { return ResourceManager.GetString("QuantitiesDemolition", resourceCulture); }
        }

        public static string QuantitiesNoDemolition
        {
            get { return ResourceManager.GetString("QuantitiesNoDemolition", resourceCulture); }
        }

        public static string QuantitiesNoPartitions
        {
            get { return ResourceManager.GetString("QuantitiesNoPartitions", resourceCulture); }
        }

        public static string QuantitiesPartitions
        {
            get { return ResourceManager.GetString("QuantitiesPartitions", resourceCulture); }
        }
    }
}
