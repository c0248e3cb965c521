/*
 * Lets the user edit hydraulic design inputs for service routes and water floor-heating zones, and
 * for hydraulic paths that chain routes, with every value held as text. Refresh rebuilds the
 * target and path lists from the current plan variant, then Load and LoadPath copy the stored data
 * into the fields. Apply, Suggest and ApplyPath parse those fields back through Draft, Required
 * and Optional. Edits are written as whole new plan records through EditPlan, and each command
 * runs inside Guard, which turns rejected input into Error. The refreshing flag stops the
 * selection-changed hooks from reloading while Refresh is reassigning selections.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.App.Resources;

namespace ZenriZo.App.ViewModels;
public sealed partial class HydraulicsViewModel:ObservableObject
{readonly EditorContext context;
/// <summary>
/// shown holds the document, floor and variant seen by the last Refresh, so a switch to any of them
/// can be told apart from an ordinary edit.
/// </summary>
bool refreshing;(ZenriZo.App.Documents.ProjectDocument,FloorId,VariantId)?shown;
/// <summary>
/// Route ids in list order at the last Refresh; typed path sections are 1-based positions in this
/// order.
/// </summary>
ImmutableArray<ServiceRouteId>indexedRoutes=[];
public HydraulicsViewModel(EditorContext context){this.context=context;Targets=[];Summary="";Paths=[];RouteIndex="";}
#pragma warning disable CS8618,CS8774
[ObservableProperty]public partial IReadOnlyList<Choice<HydraulicTarget>>Targets{get;private set;}
[ObservableProperty]Choice<HydraulicTarget>?target;
[ObservableProperty]string flow="";
[ObservableProperty]string innerDiameter="";
[ObservableProperty]string roughness="";
[ObservableProperty]string density="";
[ObservableProperty]string viscosity="";
[ObservableProperty]string minorLoss="0";
[ObservableProperty]string extraLoss="0";
[ObservableProperty]string source="";
[ObservableProperty]string maximumVelocity="";
[ObservableProperty]string maximumLoss="";
[ObservableProperty]string availablePressure="";
[ObservableProperty]string requiredPressure="";
[ObservableProperty]string criteriaSource="";
[ObservableProperty]string candidates="";
[ObservableProperty]string circuitLength="";
[ObservableProperty]string parallelCircuits="1";
[ObservableProperty]public partial string Summary{get;private set;}
[ObservableProperty]public partial string?Error{get;private set;}
[ObservableProperty]public partial IReadOnlyList<Choice<Guid>>Paths{get;private set;}
[ObservableProperty]Choice<Guid>?selectedPath;
[ObservableProperty]string pathName="";
[ObservableProperty]string pathRoutes="";
[ObservableProperty]string pathAvailable="";
[ObservableProperty]string pathRequired="";
[ObservableProperty]string pathSource="";
[ObservableProperty]string pathTolerance="20";
[ObservableProperty]public partial string RouteIndex{get;private set;}
#pragma warning restore CS8618,CS8774
public void FollowSelection(IEnumerable<object> tags)
{var items=tags.ToArray();var route=items.OfType<ServiceRouteId>().FirstOrDefault();var room=items.OfType<RoomId>().FirstOrDefault();
// A selected route tag wins over a room tag; for a room, the first target in that room is taken.
// If nothing matches, the current target is kept.
var match=Targets.FirstOrDefault(target=>target.Value.Room is null&&target.Value.Id==route.Value)??Targets.FirstOrDefault(target=>target.Value.Room==room);
if(match is not null)Target=match;}
public void ShowFloorCircuit(Guid id)
{var match=Targets.FirstOrDefault(target=>target.Value.Room is not null&&target.Value.Id==id);if(match is not null)Target=match;}
/// <summary>Whether the target is a floor-heating circuit, which stands in a room.</summary>
public bool IsFloor=>Target?.Value.Room is not null;
public string FlowLabel=>IsFloor?Strings.HydraulicCircuitFlow:Strings.HydraulicFlow;
PlanVariant Plan=>context.Document.Plan;
/// <summary>
/// Null when nothing is selected or the zone or route can no longer be found in the plan.
/// </summary>
HydraulicDesign?Current=>Target?.Value is not{}selected?null
:selected.Room is{}room
?Plan.Rooms.GetValueOrDefault(room)?.Climate?.FloorHeating
.FirstOrDefault(zone=>zone.Id==selected.Id)?.Hydraulics
:Plan.Services.Routes.FirstOrDefault(route=>route.Id.Value==selected.Id)?.Hydraulics;
public void Refresh()
{var document=(context.Document,context.Document.Floor,context.Document.Variant);
// Any change of document, floor or variant drops the previous target and path selection and starts
// an empty path form.
var changed=shown is not{}current||current.Item1!=document.Item1||current.Item2!=document.Item2||current.Item3!=document.Item3;
shown=document;
// While refreshing is set, assigning Target and SelectedPath below does not trigger the hooks;
// Load and LoadPath are called once, explicitly, further down.
var selected=changed?null:Target?.Value;var path=changed?null:SelectedPath?.Value;refreshing=true;
try
{if(changed)NewPath();
var items=new List<Choice<HydraulicTarget>>();
// Routes whose system the calculation does not support still appear if they already carry
// hydraulic data, so that data can still be edited or removed.
items.AddRange(Plan.Services.Routes.Where(route=>HydraulicCalculation.Supports(route.System)||route.Hydraulics is not null)
.Select(route=>new Choice<HydraulicTarget>(new HydraulicTarget(route.Id.Value,null),route.Name)));
items.AddRange(Plan.Rooms.Values.SelectMany(room=>(room.Climate?.FloorHeating??[]).Where(zone=>zone.Kind==FloorHeatingKind.Water||zone.Hydraulics is not null)
.Select(zone=>new Choice<HydraulicTarget>(new HydraulicTarget(zone.Id,room.Id),RoomPropertiesViewModel.DisplayName(room)+" / "+zone.Name))));
Targets=new ItemList<Choice<HydraulicTarget>>(items);
// Restores the previous target by value, or falls back to the first one.
Target=Targets.FirstOrDefault(item=>item.Value==selected)??Targets.FirstOrDefault();
var paths=new List<Choice<Guid>>();
paths.AddRange(Plan.Services.HydraulicPaths.Select(item=>new Choice<Guid>(item.Id,item.Name)));
Paths=new ItemList<Choice<Guid>>(paths);
SelectedPath=Paths.FirstOrDefault(item=>item.Value==path);
var routeIds=ImmutableCollectionsMarshal.AsImmutableArray(Plan.Services.Routes.Select(route=>route.Id).ToArray());
var routeListChanged=!indexedRoutes.SequenceEqual(routeIds);indexedRoutes=routeIds;
// When the route list changes while an unsaved path draft has section numbers, those numbers may
// now point to other routes, so the draft is cleared.
var cleared=routeListChanged&&SelectedPath is null&&!string.IsNullOrWhiteSpace(PathRoutes);if(cleared)PathRoutes="";
RouteIndex=string.Join(Environment.NewLine,Plan.Services.Routes.Select((route,index)=>$"{index+1}. {route.Name}"));
// Error is set after Load because Load resets it to null.
Load();LoadPath();if(cleared)Error=Strings.HydraulicRouteListChanged;
// One line per target, then one line per saved path.
Summary=string.Join(Environment.NewLine,Targets.Select(item=>item.Label+": "+DescribeTarget(item.Value)))+Environment.NewLine
+string.Join(Environment.NewLine,Plan.Services.HydraulicPaths.Select(at=>Describe(HydraulicCalculation.Of(Plan,at))));}
finally{refreshing=false;}
}
/// <summary>
/// Absent values become empty fields, except the loss terms, which default to 0, and the circuit
/// count, which defaults to 1.
/// </summary>
void Load()
{var data=Current;Flow=F(data?.FlowLitresPerMinute);InnerDiameter=F(data?.InnerDiameterMillimetres);Roughness=F(data?.RoughnessMillimetres);
Density=F(data?.Density);Viscosity=F(data?.KinematicViscosity);MinorLoss=F(data?.MinorLossCoefficient??0);ExtraLoss=F(data?.ExtraLossKPa??0);
Source=data?.Source??"";MaximumVelocity=F(data?.MaximumVelocity);MaximumLoss=F(data?.MaximumLossKPa);AvailablePressure=F(data?.AvailablePressureKPa);
RequiredPressure=F(data?.RequiredOutletPressureKPa);CriteriaSource=data?.CriteriaSource??"";
Candidates=string.Join("; ",data?.CandidateDiameters.Select(value=>F(value))??[]);
CircuitLength=F(data?.CircuitLengthMetres);ParallelCircuits=(data?.ParallelCircuits??1).ToString(System.Globalization.CultureInfo.InvariantCulture);
// IsFloor and FlowLabel derive from Target and are not generated properties, so their change is
// raised by hand.
OnPropertyChanged(nameof(IsFloor));
OnPropertyChanged(nameof(FlowLabel));Error=null;}
HydraulicDesign Draft()
{if(Target?.Value is null)throw new InvalidDataException("Select the target object.");
var data=new HydraulicDesign(Required(Flow),Required(InnerDiameter),Required(Roughness),Required(Density),Required(Viscosity),Required(MinorLoss),
Required(ExtraLoss),Source.Trim()){MaximumVelocity=Optional(MaximumVelocity),MaximumLossKPa=Optional(MaximumLoss),AvailablePressureKPa=Optional(AvailablePressure),
RequiredOutletPressureKPa=Optional(RequiredPressure),CriteriaSource=CriteriaSource.Trim()};
// At most 129 candidates separated by ';' are read; any blank or bad entry rejects the whole
// draft.
data=data with{CandidateDiameters=ImmutableCollectionsMarshal.AsImmutableArray(Candidates.Split(';',StringSplitOptions.RemoveEmptyEntries|StringSplitOptions.TrimEntries).Take(129).Select(Required).ToArray())};
data=data with{CircuitLengthMetres=IsFloor?Optional(CircuitLength):null};
// Routes always get 1. For a floor circuit, text that is not an integer also yields 1 here, but
// the check below then rejects the draft.
data=data with{ParallelCircuits=IsFloor&&int.TryParse(ParallelCircuits,out var circuits)?circuits:1};
var result=data;if(!result.IsValid||(IsFloor&&(result.CircuitLengthMetres is null||!int.TryParse(ParallelCircuits,out _))))throw new InvalidDataException("Invalid hydraulic design.");
return result;}
[RelayCommand]void Apply()=>Guard(()=>Save(Draft()));
[RelayCommand]void Remove()=>Guard(()=>Save(null));
/// <summary>
/// A null argument clears the stored design. If the target's zone or route is gone, nothing is
/// written.
/// </summary>
void Save(HydraulicDesign? data)
{if(Target?.Value is not{}selected)return;var next=Plan;
if(selected.Room is{}room&&next.Rooms.GetValueOrDefault(room)?.Climate is{}climate){var zone=Array.FindIndex(climate.FloorHeating.ToArray(),candidate=>candidate.Id==selected.Id);
if(zone<0)return;
next=next with{Rooms=next.Rooms.SetItem(room,next.Rooms[room]with{Climate=climate with{FloorHeating=climate.FloorHeating.SetItem(zone,climate.FloorHeating[zone]with{Hydraulics=data})}})};}
else{var route=Array.FindIndex(next.Services.Routes.ToArray(),candidate=>candidate.Id.Value==selected.Id);if(route<0)return;
next=next with{Services=next.Services with{Routes=next.Services.Routes.SetItem(route,next.Services.Routes[route]with{Hydraulics=data})}};}
// The whole plan is checked before the edit is committed.
ValidateDraft(next);context.Document.EditPlan(_=>next,Strings.HydraulicApply);}
static void ValidateDraft(PlanVariant plan)
{if(!plan.Services.IsValid||plan.Rooms.Values.Any(room=>room.Climate is{} climate&&!climate.IsValid))throw new InvalidDataException("Invalid hydraulic model.");}
/// <summary>
/// Uses a floor zone when the target has a room and the zone still exists, otherwise a route with
/// that id, otherwise reports MissingRoute.
/// </summary>
HydraulicEvaluation Evaluate(HydraulicTarget target)
=>target.Room is{}room&&Plan.Rooms.GetValueOrDefault(room)?.Climate?.FloorHeating.FirstOrDefault(zone=>zone.Id==target.Id) is{}zone
?HydraulicCalculation.Of(zone)
:Plan.Services.Routes.FirstOrDefault(route=>route.Id.Value==target.Id) is{}service
?HydraulicCalculation.Of(Plan,service)
:new(null,HydraulicIssue.MissingRoute);
string DescribeTarget(HydraulicTarget target)
{var evaluation=Evaluate(target);
var text=Describe(evaluation);
// Appends totals across parallel circuits: for example, 2.5 L/min and an 80 m length with 3
// circuits gives 7.5 L/min and 240 m.
if(target.Room is not null&&evaluation.Result?.Design is{CircuitLengthMetres:{}length}design)
text+=" "+string.Format(System.Globalization.CultureInfo.CurrentCulture,Strings.HydraulicCircuitSummary,
design.ParallelCircuits,design.FlowLitresPerMinute*design.ParallelCircuits,length*design.ParallelCircuits);
return text;}
[RelayCommand]void Suggest()=>Guard(()=>
{if(Target?.Value is not{}target)return;var draft=Draft();
var evaluation=target.Room is not null
?HydraulicCalculation.Calculate(draft.CircuitLengthMetres!.Value,0,draft)
:Plan.Services.Routes.FirstOrDefault(route=>route.Id.Value==target.Id) is{}service?HydraulicCalculation.Of(Plan,service with{Hydraulics=draft}):null;
if(evaluation is not{}found)return;
if(found.Result is{}result&&HydraulicCalculation.Suggest(result.LengthMetres,result.ElevationMetres,draft) is{}diameter)
{InnerDiameter=F(diameter);return;}Error=Strings.HydraulicNoSuggestion;});
/// <summary>
/// The tolerance field resets to 20.
/// </summary>
[RelayCommand]void NewPath(){SelectedPath=null;PathName=Strings.HydraulicPath;PathRoutes="";PathRequired=PathSource="";PathAvailable="";PathTolerance="20";}
/// <summary>
/// If the selected path is no longer in the plan, the fields are left as they are.
/// </summary>
void LoadPath(){if(SelectedPath is not{}selected||Plan.Services.HydraulicPaths.FirstOrDefault(path=>path.Id==selected.Value) is not{}path)return;
PathName=path.Name;PathAvailable=F(path.AvailablePressureKPa);PathRequired=F(path.RequiredOutletPressureKPa);PathSource=path.Source;PathTolerance=F(path.ConnectionToleranceMillimetres);
// Each route is shown as its 1-based position in the current list, and routes that no longer exist
// are shown as "?". For example, a path over routes B and X, with the list [A, B], reads "2; ?".
PathRoutes=string.Join("; ",path.Routes.Select(id=>System.Array.FindIndex(Plan.Services.Routes.ToArray(),route=>route.Id==id) is var index&&index>=0?(index+1).ToString(System.Globalization.CultureInfo.InvariantCulture):"?"));}
[RelayCommand]void ApplyPath()=>Guard(()=>
{var ids=PathRoutes.Split(';',StringSplitOptions.RemoveEmptyEntries|StringSplitOptions.TrimEntries).Take(129).Select(value=>{if(!int.TryParse(value,out var index)||index<1||index>Plan.Services.Routes.Length)throw new InvalidDataException("Invalid path section.");return Plan.Services.Routes[index-1].Id;});
var path=new HydraulicPath(SelectedPath?.Value??Guid.NewGuid(),PathName.Trim(),ImmutableCollectionsMarshal.AsImmutableArray(ids.ToArray()),Required(PathAvailable),Required(PathRequired),PathSource.Trim()){ConnectionToleranceMillimetres=Required(PathTolerance)};
// A path with the same id is replaced and the new version is appended at the end of the list.
var list=new List<HydraulicPath>();list.AddRange(Plan.Services.HydraulicPaths.Where(item=>item.Id!=path.Id));list.Add(path);
var paths=ImmutableCollectionsMarshal.AsImmutableArray(list.ToArray());
// The plan holds at most 256 paths.
if(!path.IsValid||paths.Length>256)throw new InvalidDataException("Invalid hydraulic path.");
context.Document.EditPlan(plan=>plan with{Services=plan.Services with{HydraulicPaths=paths}},Strings.HydraulicPathApply);
SelectedPath=Paths.FirstOrDefault(item=>item.Value==path.Id);});
[RelayCommand]void RemovePath(){if(SelectedPath is not{}selected)return;context.Document.EditPlan(plan=>plan with{Services=plan.Services with{HydraulicPaths=ImmutableCollectionsMarshal.AsImmutableArray(plan.Services.HydraulicPaths.Where(path=>path.Id!=selected.Value).ToArray())}},Strings.HydraulicPathRemove);
NewPath();}
/// <summary>
/// Only these exception types become the generic input message; any other exception propagates.
/// </summary>
void Guard(Action action){try{Error=null;action();}catch(Exception exception) when(exception is InvalidDataException or ArgumentException or ArithmeticException or ZenriZo.Domain.Persistence.ProjectFileException)
{ZenriZo.App.Services.AppLog.Warning(exception,"Hydraulic input rejected");Error=Strings.HydraulicInvalid;}}
/// <summary>
/// With no result, the issue is shown, or InvalidData when no issue is set. A missing outlet
/// pressure is shown as "—".
/// </summary>
public static string Describe(HydraulicEvaluation evaluation)=>evaluation.Result is not{}result?IssueText(evaluation.Issue??HydraulicIssue.InvalidData)
:string.Format(System.Globalization.CultureInfo.CurrentCulture,Strings.HydraulicResult,result.LengthMetres,result.Velocity,result.Reynolds,result.FrictionFactor,result.PipeLossKPa,result.LocalLossKPa,result.Design.ExtraLossKPa,result.StaticPressureKPa,result.OutletPressureKPa?.ToString("0.###",System.Globalization.CultureInfo.CurrentCulture)??"—")
+(result.Regime==HydraulicRegime.Transitional?" "+Strings.HydraulicTransition:"")+(result.VelocityExceeded||result.LossExceeded||result.PressureInsufficient?" "+Strings.HydraulicExceeded:"")
+(result.Design.AvailablePressureKPa is null!=(result.Design.RequiredOutletPressureKPa is null)?" "+Strings.HydraulicPressureNotChecked:"")
+(result.Design.HasCriteria?"":" "+Strings.HydraulicNoCriteria);
public static string Describe(HydraulicPathResult result)=>result.IsComplete
?string.Format(System.Globalization.CultureInfo.CurrentCulture,Strings.HydraulicPathResult,result.Path.Name,result.PressureDemandKPa,result.OutletPressureKPa,result.Path.RequiredOutletPressureKPa)
+(result.PressureInsufficient||result.Sections.Any(section=>section.VelocityExceeded||section.LossExceeded)?" "+Strings.HydraulicExceeded:"")
+(result.Sections.Any(section=>section.Regime==HydraulicRegime.Transitional)?" "+Strings.HydraulicTransition:"")+" "
+string.Format(System.Globalization.CultureInfo.CurrentCulture,Strings.HydraulicKineticChange,result.KineticPressureChangeKPa)
:result.Path.Name+": "+string.Join("; ",result.Issues.Select(IssueText));
/// <summary>
/// Issues without their own text get the generic invalid-input message.
/// </summary>
public static string IssueText(HydraulicIssue issue)=>issue switch{
HydraulicIssue.MissingData=>Strings.HydraulicMissingData,HydraulicIssue.UnsupportedSystem=>Strings.HydraulicUnsupported,
HydraulicIssue.MissingCircuitLength=>Strings.HydraulicMissingLength,HydraulicIssue.MissingRoute=>Strings.HydraulicMissingRoute,
HydraulicIssue.DisconnectedPath=>Strings.HydraulicDisconnected,HydraulicIssue.MixedSystems=>Strings.HydraulicMixed,
HydraulicIssue.MixedDensity=>Strings.HydraulicMixedDensity,HydraulicIssue.MissingAnchor=>Strings.HydraulicMissingAnchor,_=>Strings.HydraulicInvalid};
static decimal Required(string value)=>Optional(value)??throw new InvalidDataException("Missing hydraulic input.");
/// <summary>
/// Blank input means no value; input the parser cannot read throws instead of becoming null.
/// </summary>
static decimal?Optional(string value)=>string.IsNullOrWhiteSpace(value)?null:FurnitureAccessInput.Parse(value)??throw new InvalidDataException("Invalid hydraulic number.");
/// <summary>
/// Up to 28 decimals without trailing zeros, in the current culture, so 1.500 shows as "1.5"; null
/// shows as an empty string.
/// </summary>
static string F(decimal? value)=>value?.ToString("0.############################",System.Globalization.CultureInfo.CurrentCulture)??"";
/// <summary>
/// Selecting a target or path by hand reloads its fields; during Refresh the reload is done
/// explicitly instead.
/// </summary>
partial void OnTargetChanged(Choice<HydraulicTarget>? value){if(!refreshing)Load();}
partial void OnSelectedPathChanged(Choice<Guid>? value){if(!refreshing)LoadPath();}}
