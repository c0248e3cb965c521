/*
 * Immutable record pairing a WallMaterial with its label text, compared by value on both fields.
 */
using ZenriZo.Domain.Model;

namespace ZenriZo.App.ViewModels;

public sealed record MaterialOption(WallMaterial Material, string Label);
