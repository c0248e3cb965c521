/*
 * Flat records carry floor data for persistence, each floor listing its variants and naming the
 * active one by Guid.
 */
namespace ZenriZo.Domain.Persistence;

using ZenriZo.Domain.Model;

/// <summary>
/// The underlay, north angle and CAD reference default to null, zero and null when omitted.
/// </summary>
internal sealed record FloorDto(
	Guid Id,
	string Name,
	decimal Elevation,
	decimal CeilingHeight,
	Guid ActiveVariant,
	List<VariantDto> Variants,
	UnderlayDto? Underlay = null,
	double NorthAngle = 0.0,
	CadReference? CadReference = null);

internal sealed record UnderlayDto(
	string Attachment,
	decimal OriginX,
	decimal OriginY,
	decimal MillimetresPerPixel,
	int PixelWidth,
	int PixelHeight,
	double Opacity,
	bool IsVisible);
