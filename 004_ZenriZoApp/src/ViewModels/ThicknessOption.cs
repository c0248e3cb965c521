/*
 * Immutable record pairing a Length thickness with label text, compared by value on both fields.
 */
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed record ThicknessOption(Length Thickness, string Label);
