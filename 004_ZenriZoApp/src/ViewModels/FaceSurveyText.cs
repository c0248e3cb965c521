using System;
using System.Globalization;
using System.Linq;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// The bottom-middle-top levels as one properties-table field: the three levels
/// separated by semicolons, in metres and the user's number format.
/// Null means the wall has no survey.
/// </summary>
public static class FaceSurveyText
{
    /// <summary>The survey's levels in the user's number format, or empty when absent.</summary>
    public static string Format(FaceSurvey? survey) =>
        survey is null
            ? ""
            : string.Join("; ",
                new[] { survey.Bottom, survey.Middle, survey.Top }
                    .Select(value =>
                        value.Format(LengthUnit.Metre, CultureInfo.CurrentCulture)));

    /// <summary>
    /// Reads a typed survey back; false when there are not three valid lengths.
    /// </summary>
    public static bool TryParse(string text, out FaceSurvey? survey)
    {
        survey = null;
        // Splitting on semicolons means a decimal comma in the user's format survives, so "1,20;
        // 1,25; 1,30" still gives three parts.
        var parts = text.Split(';', StringSplitOptions.TrimEntries);
        var lengths = new Length[parts.Length];
        for (var i = 0; i < parts.Length; i++)
            if (!Length.TryParse(parts[i], LengthUnit.Metre, out lengths[i]))
                return false;
        // The count is checked after parsing, so two or four valid lengths still fail, and one bad
        // part fails before the count is known.
        if (lengths.Length != 3)
            return false;
        survey = new FaceSurvey(lengths[0], lengths[1], lengths[2]);
        return true;
    }
}
