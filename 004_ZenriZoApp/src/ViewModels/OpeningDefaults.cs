/*
 * Immutable record holding three Length values for an opening: width, height and sill.
 */
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

public sealed record OpeningDefaults(Length Width, Length Height, Length Sill);
