using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

/// <summary>One selectable immediate-entry canvas.</summary>
public sealed record SheetInfo(SheetKind Kind, string Name, bool IsAvailable = true,
	CustomSheetId? Custom = null);
