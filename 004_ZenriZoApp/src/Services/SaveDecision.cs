namespace ZenriZo.App.Services;

/// <summary>The answer to "the plan has unsaved changes": save first, close without saving, or stay.</summary>
public enum SaveDecision
{
    Save,
    DontSave,
    Cancel,
}
