using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.Domain.Calc;
using ZenriZo.Domain.Catalog;
using ZenriZo.Domain.Effort;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>A finish-grade option: the wire <see cref="Code"/> plus its display <see cref="Label"/>.</summary>
public sealed record FinishOption(string Code, string Label);

/// <summary>One finish surface's grade dropdown; <paramref name="change"/> fires with the chosen code.</summary>
public sealed partial class RoomFinishPicker : ObservableObject
{
    private readonly FinishSurface _surface;
    private readonly Action<FinishSurface, string> _change;

    public RoomFinishPicker(FinishSurface surface, string label, IReadOnlyList<FinishOption> options,
        FinishOption selected, Action<FinishSurface, string> change)
    {
        _surface = surface;
        // Store the callback before setting Selected, since the initial assignment raises
        // OnSelectedChanged and reports the code.
        _change = change;
        Label = label;
        Options = options;
        Selected = selected;
    }

    public string Label { get; }
    public IReadOnlyList<FinishOption> Options { get; }

    [ObservableProperty] private FinishOption _selected;

    partial void OnSelectedChanged(FinishOption value)
    {
        // A null selection (a cleared dropdown) is never reported, so the surface keeps its last
        // code.
        if (value is not null) _change(_surface, value.Code);
    }
}
