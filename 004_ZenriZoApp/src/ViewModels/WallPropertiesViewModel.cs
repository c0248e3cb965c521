/*
 * Edits the properties of the selected walls in a project document as one batch. Show keeps only
 * the selected ids still present in the wall graph and fills each field with the value all chosen
 * walls share, or blank or null when they differ. The _refreshing flag is held during that fill so
 * the change handlers do not write the loaded values back as edits. Each handler parses or reads
 * its field and passes a wall transform to Apply, which runs it over the selection in one
 * EditWalls call with an undo label. Unparsable or rejected text sets Error instead of editing,
 * and each edit or Show clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>選んだ壁のプロパティをまとめて編集する。長さの単位は既定で mm。</summary>
public sealed partial class WallPropertiesViewModel : ObservableObject
{
    /// <summary>
    /// Invoked on every Show and Apply rather than stored as a document, so each call works on
    /// whatever document the delegate returns at that moment.
    /// </summary>
    private readonly Func<ProjectDocument> _document;
    /// <summary>
    /// Ids loaded by the last Show. An empty array means no selection, so HasSelection is false and
    /// any Apply changes nothing.
    /// </summary>
    private WallId[] _walls = Array.Empty<WallId>();
    /// <summary>
    /// True only while Show assigns the fields, so the change handlers return early and no edit or
    /// undo entry is produced by loading.
    /// </summary>
    private bool _refreshing;

    public WallPropertiesViewModel(Func<ProjectDocument> document, IReadOnlyList<MaterialOption> materials)
    {
        _document = document;
        Materials = materials;
        // Show finds entries here with First by value, so each alignment or status a wall can
        // carry needs an entry, or Show throws InvalidOperationException.
        Alignments = new Choice<WallAlignment>[]
        {
            new(WallAlignment.Center, Strings.AlignCenter),
            new(WallAlignment.Left, Strings.AlignLeft),
            new(WallAlignment.Right, Strings.AlignRight),
        };
        Statuses = new Choice<ElementStatus>[]
        {
            new(ElementStatus.Existing, Strings.StatusExisting),
            new(ElementStatus.Demolished, Strings.StatusDemolished),
            new(ElementStatus.New, Strings.StatusNew),
        };
    }

    public IReadOnlyList<MaterialOption> Materials { get; }
    public IReadOnlyList<Choice<WallAlignment>> Alignments { get; }
    public IReadOnlyList<Choice<ElementStatus>> Statuses { get; }

    public bool HasSelection => _walls.Length > 0;
    public string Heading => string.Format(
        System.Globalization.CultureInfo.CurrentCulture, Strings.SelectedWalls, _walls.Length);

    [ObservableProperty] private string _thicknessText = "";
    partial void OnThicknessTextChanged(string value)
    {
        // Thickness cannot be cleared here, so an exactly empty box makes no edit; any other text,
        // even whitespace, goes to parsing.
        if (_refreshing || value.Length == 0) return;
        // Bare numbers are read in millimetres, so "120" becomes 120 mm; zero or negative lengths
        // are rejected and reported through Error.
        if (Length.TryParse(value, LengthUnit.Millimetre, out var thickness) && thickness.IsPositive)
            Apply(wall => wall with { Thickness = thickness }, Strings.UndoThickness);
        else Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    [ObservableProperty] private string _heightText = "";
    partial void OnHeightTextChanged(string value)
    {
        if (_refreshing) return;
        // Trimming makes whitespace-only text count as blank, which clears the height for every
        // selected wall.
        if (value.Trim().Length == 0)
        {
            // 空欄にすれば床から天井までの壁に戻る
            Apply(wall => wall with { Height = null }, Strings.UndoHeight);
            return;
        }
        if (Length.TryParse(value, LengthUnit.Millimetre, out var height) && height.IsPositive)
            Apply(wall => wall with { Height = height }, Strings.UndoHeight);
        else Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    [ObservableProperty] private MaterialOption? _material;
    partial void OnMaterialChanged(MaterialOption? value)
    {
        if (_refreshing || value is null) return;
        Apply(wall => wall with { Material = value.Material }, Strings.UndoMaterial);
    }

    [ObservableProperty] private Choice<WallAlignment>? _alignment;
    partial void OnAlignmentChanged(Choice<WallAlignment>? value)
    {
        if (_refreshing || value is null) return;
        Apply(wall => wall with { Alignment = value.Value }, Strings.UndoAlignment);
    }

    [ObservableProperty] private Choice<ElementStatus>? _status;
    partial void OnStatusChanged(Choice<ElementStatus>? value)
    {
        if (_refreshing || value is null) return;
        Apply(wall => wall with { Status = value.Value }, Strings.UndoStatus);
    }

    [ObservableProperty] private string _endHeightText = "";
    partial void OnEndHeightTextChanged(string value)
    {
        if (_refreshing) return;
        // Same rules as height: blank clears the end height, and both fields share the height undo
        // label.
        if (value.Trim().Length == 0)
        {
            Apply(wall => wall with { EndHeight = null }, Strings.UndoHeight);   // 水平な頂部に戻す
            return;
        }
        if (Length.TryParse(value, LengthUnit.Millimetre, out var height) && height.IsPositive)
            Apply(wall => wall with { EndHeight = height }, Strings.UndoHeight);
        else Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    [ObservableProperty] private string _bulgeText = "";
    partial void OnBulgeTextChanged(string value)
    {
        if (_refreshing) return;
        if (value.Trim().Length == 0)
        {
            Apply(wall => wall with { Bulge = Length.Zero }, Strings.UndoBulge); // 直線に戻す
            return;
        }
        // 符号に意味がある（どちらの側へ膨らむか）ので正負を判定しない
        if (Length.TryParse(value, LengthUnit.Millimetre, out var bulge))
            Apply(wall => wall with { Bulge = bulge }, Strings.UndoBulge);
        else Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.InvalidInput, value);
    }

    [ObservableProperty] private bool _isLoadBearing;
    partial void OnIsLoadBearingChanged(bool value)
    {
        if (_refreshing) return;
        // Ticking after Show loaded a mixed selection as false sets every selected wall to
        // load-bearing.
        Apply(wall => wall with { IsLoadBearing = value }, Strings.UndoLoadBearing);
    }

    /// <summary>面出し調査のまとめ。1つ選んでいるときだけ出す。</summary>
    public string SurveySummary { get; private set; } = "";

    [ObservableProperty] private string _leftSurveyText = "";
    /// <summary>
    /// Both survey fields share ApplySurvey and differ only in which wall property the lambda sets.
    /// </summary>
    partial void OnLeftSurveyTextChanged(string value) =>
        ApplySurvey(value, (wall, survey) => wall with { LeftSurvey = survey });

    [ObservableProperty] private string _rightSurveyText = "";
    partial void OnRightSurveyTextChanged(string value) =>
        ApplySurvey(value, (wall, survey) => wall with { RightSurvey = survey });

    private string? _error;
    public string? Error
    {
        get => _error;
        private set => SetProperty(ref _error, value);
    }

    /// <summary>現在の選択を読み込む。0本ならセクションを隠す。</summary>
    public void Show(IEnumerable<WallId> selected)
    {
        var graph = _document().Walls;
        // Ids whose walls are no longer in the graph are dropped before reading, so
        // graph.Walls[id] below cannot miss.
        _walls = selected.Where(graph.Walls.ContainsKey).ToArray();
        var chosen = _walls.Select(id => graph.Walls[id]).ToArray();
        _refreshing = true;
        // Common yields null when the walls differ, and the null leads to an empty box; for
        // example thicknesses 100, 100 and 120 show blank.
        ThicknessText = Common(chosen, wall => (Length?)wall.Thickness)?.Format(LengthUnit.Millimetre) ?? "";
        // 高さは全部が持っている値が揃うときだけ見せる。解除は空欄での確定で行う
        HeightText = Common(chosen, wall => wall.Height)?.Format(LengthUnit.Millimetre) ?? "";
        var material = Common(chosen, wall => (WallMaterial?)wall.Material);
        // The shared material is matched to an option by equality; a mixed selection leaves the
        // picker empty.
        Material = material is null ? (null) : Materials.First(option => option.Material == material);
        var alignment = Common(chosen, wall => (WallAlignment?)wall.Alignment);
        Alignment = alignment is null ? (null) : Alignments.First(choice => choice.Value == alignment);
        var status = Common(chosen, wall => (ElementStatus?)wall.Status);
        Status = status is null ? (null) : Statuses.First(choice => choice.Value == status);
        // False both for an empty selection and for a mix of load-bearing and other walls.
        IsLoadBearing = chosen.Length > 0 && chosen.All(wall => wall.IsLoadBearing);
        BulgeText = Common(chosen, wall => (Length?)wall.Bulge)?.Format(LengthUnit.Millimetre) ?? "";
        EndHeightText = Common(chosen, wall => wall.EndHeight)?.Format(LengthUnit.Millimetre) ?? "";
        LeftSurveyText = FaceSurveyText.Format(Common(chosen, wall => wall.LeftSurvey));
        RightSurveyText = FaceSurveyText.Format(Common(chosen, wall => wall.RightSurvey));
        // The summary is shown only for exactly one wall; any other count clears it.
        SurveySummary = chosen.Length == 1 ? Summary(chosen[0]) : "";
        Error = null;
        _refreshing = false;
        // These three are computed or plainly set, so their change notices are raised by hand once
        // all fields are loaded.
        OnPropertyChanged(nameof(HasSelection));
        OnPropertyChanged(nameof(Heading));
        OnPropertyChanged(nameof(SurveySummary));
    }

    /// <summary>調査欄の編集を反映する。空欄は解除。</summary>
    private void ApplySurvey(string text, Func<Wall, FaceSurvey?, Wall> change)
    {
        if (_refreshing) return;
        // A blank survey box passes null to the setter, removing that face's survey.
        if (text.Trim().Length == 0)
        {
            Apply(wall => change(wall, null), Strings.UndoSurvey);
            return;
        }

        if (FaceSurveyText.TryParse(text, out var survey))
            Apply(wall => change(wall, survey), Strings.UndoSurvey);
        else
            Error = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.InvalidInput, text);
    }

    /// <summary>調査のある面だけを1行ずつまとめる。無ければ空文字。</summary>
    private static string Summary(Wall wall)
    {
        // Each face label is paired with its survey; faces without one are skipped, so a wall with
        // only a right survey yields one line and a wall with none yields an empty string.
        var faces = new[] { (Strings.FaceLeft, wall.LeftSurvey), (Strings.FaceRight, wall.RightSurvey) };
        var lines = faces.Where(face => face.Item2 is not null)
            .Select(face => string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.FaceSurveySummary, face.Item1,
                face.Item2!.Spread.Format(LengthUnit.Millimetre), face.Item2.Lean.Format(LengthUnit.Millimetre)));
        return string.Join(System.Environment.NewLine, lines);
    }

    private void Apply(Func<Wall, Wall> change, string description)
    {
        Error = null;
        // The array reference is taken now, so the edit uses this selection even if a later Show
        // replaces _walls.
        var selected = _walls;
        // Ids are filtered again against the graph being edited, and Aggregate threads it through
        // each update; for ids A and B the result is UpdateWall(UpdateWall(graph, A), B).
        _document().EditWalls(graph => selected.Where(graph.Walls.ContainsKey)
            .Aggregate(graph, (current, id) => current.UpdateWall(id, change)), description);
    }

    /// <summary>選択の全部が同じ値を持つならその値、割れているなら既定値を返す。</summary>
    private static T? Common<T>(IReadOnlyList<Wall> chosen, Func<Wall, T> read)
    {
        // An empty selection gives default, which the callers show as blank or null.
        if (chosen.Count == 0) return default;
        var first = read(chosen[0]);
        // Callers cast value-type reads to nullable so that default means null; with plain Length,
        // a mixed selection would return a zero length rather than no value.
        return chosen.All(wall => EqualityComparer<T>.Default.Equals(read(wall), first)) ? first : default;
    }
}
