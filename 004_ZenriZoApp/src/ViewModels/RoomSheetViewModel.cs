using CommunityToolkit.Mvvm.ComponentModel;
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
