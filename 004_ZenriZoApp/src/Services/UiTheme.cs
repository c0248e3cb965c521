namespace ZenriZo.App.Services;

/// <summary>The interface theme: the system's, or always light or dark.</summary>
public enum UiTheme
{
    System,
    Light,
    Dark,
}
