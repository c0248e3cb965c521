using System;

namespace ZenriZo.App.ViewModels;

// A lightweight Id/Label pair for work-zone pickers; ToString yields
// the label so list controls display it directly.

public sealed record WorkZoneRow(Guid Id, string Label)
{
	/// <summary>
	/// Record equality still compares both Id and Label; only display text drops the Id.
	/// </summary>
	public override string ToString() => Label;
}
