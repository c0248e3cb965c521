using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.Domain.Calc;
using ZenriZo.Domain.Catalog;
using ZenriZo.Domain.Effort;
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>One toggleable work item in a room's pick panel. <paramref name="change"/> fires with the new
/// value on every flip, so the tab can mutate the node and recompute.</summary>
public sealed partial class RoomWorkChoice : ObservableObject
{
    private readonly Action<bool> _change;
    public RoomWorkChoice(string name, bool isOn, Action<bool> change)
    {
        // Assign the callback first: setting IsOn to true below raises OnIsOnChanged, which would
        // otherwise call a null delegate.
        _change = change;
        Name = name;
        // Passing true reports back once during construction; passing false doesn't, because the
        // field already holds false.
        IsOn = isOn;
    }

    public string Name { get; }

    [ObservableProperty] private bool _isOn;

    partial void OnIsOnChanged(bool value) => _change(value);
}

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
