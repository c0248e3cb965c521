/*
 * Thirty-one fixture symbols. Box is zero, so a default-initialised value reads as Box. Inserting
 * a member shifts the numeric value of every member after it.
 */
namespace ZenriZo.Domain.Model;

public enum FixtureSymbol
{
    Box,
    Bed,
    Wardrobe,
    Table,
    Chair,
    Sofa,
    Bath,
    Shower,
    Toilet,
    Sink,
    WashingMachine,
    Fridge,
    Cooktop,
    Boiler,
    Radiator,
    Convector,
    Socket,
    Switch,
    CableOutlet,
    CeilingLight,
    WallLight,
    ShowerTub,
    Tub,
    Hood,
    Door,
    HousePoint,
    SpotPlacement,
    TrackSegment,
    WaterPlumbing,
    WaterLine,
    CabletrayLadder,
}
