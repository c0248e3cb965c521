/*
 * Converts covering layout settings to and from their persisted record, storing lengths as
 * millimetre numbers and the origin as two separate nullable coordinates. Loading rebuilds the
 * settings and rejects invalid values or a half-stored origin as a corrupted project file.
 */
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.Domain.Persistence;

/// <summary>
/// The common covering basis: remembered parameters for the floor and wall surfaces,
/// but never as a live binding.
/// </summary>
internal static class TilingMapping
{
	public static TilingDto? ToDto(TilingSettings? settings) =>
		settings is null ? null
			: new(settings.Length.Millimetres, settings.Width.Millimetres, settings.Gap.Millimetres,
				settings.Angle, settings.RowOffset, settings.Pattern,
				settings.Origin?.X, settings.Origin?.Y, settings.ReuseOffcuts,
				settings.MinimumCut.Millimetres);

	public static TilingSettings? FromDto(TilingDto? dto)
	{
		if (dto is null)
		{
			return null;
		}

		var settings = new TilingSettings(
			Length.Mm(dto.Length), Length.Mm(dto.Width), Length.Mm(dto.Gap),
			dto.Angle, dto.RowOffset, dto.Pattern)
		{
			Origin = dto.OriginX is { } x && dto.OriginY is { } y ? PlanPoint.Mm(x, y) : null,
			ReuseOffcuts = dto.ReuseOffcuts,
			MinimumCut = Length.Mm(dto.MinimumCut),
		};

		// The origin check is needed because one stored coordinate alone makes the Origin above
		// null, so the otherwise valid settings would silently lose it.
		if (!settings.IsValid
			|| dto.OriginX is not null != dto.OriginY is not null)
		{
			throw new ProjectFileException(ProjectFileError.Corrupted,
				"Covering layout parameters are invalid.");
		}

		return settings;
	}
}
