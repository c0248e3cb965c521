/*
 * Checks the app's string resources in three ways: every public static string property of the
 * generated Strings class returns visible text, every formatted text accepts exactly the argument
 * count its callers pass, and the Russian resource set covers every neutral key with the same
 * placeholders. Each test gathers all faults into a list before asserting, so one run reports
 * every bad key at once.
 */
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Reflection;
using Xunit;
using AppStrings = ZenriZo.App.Resources.Strings;

namespace ZenriZo.Tests.Resources;

/// <summary>The app's texts come out of the embedded Strings.resx, and every formatted text fits its callers.</summary>
public sealed class StringsResourceTests
{
    [Fact]
    public void EveryStringPropertyReturnsText()
    {
        // Reads each public static string property under the current UI culture and keeps the
        // names of those that come back null, empty or whitespace.
        var empty = typeof(AppStrings).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(property => property.PropertyType == typeof(string))
            .Where(property => string.IsNullOrWhiteSpace((string?)property.GetValue(null)))
            .Select(property => property.Name)
            .ToList();

        Assert.Empty(empty);
    }

    [Fact]
    public void FormattedTextsUseExactlyTheArgumentsTheirCallersPass()
    {
        var faults = new List<string>();
        foreach (var (key, count) in FormatArguments.Counts)
        {
            var text = AppStrings.ResourceManager.GetString(key, AppStrings.Culture);
            if (text is null)
            {
                faults.Add($"{key}: no text");
                continue;
            }
            // Each argument is a unique marker, e.g. a count of 2 gives "<arg0>" and "<arg1>". A
            // text that leaves out a placeholder loses its marker, and a placeholder index at or
            // beyond the count throws FormatException.
            var markers = Enumerable.Range(0, count).Select(index => $"<arg{index}>").ToArray();
            try
            {
                var formatted = string.Format(CultureInfo.CurrentCulture, text, markers);
                faults.AddRange(markers.Where(marker => !formatted.Contains(marker, StringComparison.Ordinal))
                    .Select(marker => $"{key}: {marker} is not shown in \"{text}\""));
            }
            catch (FormatException)
            {
                faults.Add($"{key}: \"{text}\" does not format with {count} arguments");
            }
        }

        Assert.Empty(faults);
    }

    [Fact]
    public void UnderTheRussianCultureEveryTextIsRussianWithTheNeutralTextsPlaceholders()
    {
        // The UI culture is process-wide, so it is restored in finally even when the assertion
        // fails.
        var before = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("ru-RU");
        try { Assert.Equal("Файл", AppStrings.MenuFile); }
        finally { CultureInfo.CurrentUICulture = before; }

        // Joins the brace groups in order, so "{0} of {1:N0}" gives "{0}{1:N0}". Order and format
        // strings must match too, not only the indexes.
        static string Placeholders(string text) => string.Join("", Regex.Matches(text, @"\{[^{}]*\}").Select(match => match.Value));
        // With tryParents false, only the ru set itself is searched, so a key missing there gives
        // null instead of falling back to the neutral text.
        var russian = AppStrings.ResourceManager.GetResourceSet(CultureInfo.GetCultureInfo("ru"), true, false)!;
        var faults = AppStrings.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false)!.Cast<DictionaryEntry>()
            .Where(entry => russian.GetString((string)entry.Key) is not { } text || Placeholders(text) != Placeholders((string)entry.Value!))
            .Select(entry => entry.Key).ToList();
        Assert.Empty(faults);
    }
}
