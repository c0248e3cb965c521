using System.Collections.Immutable;
using System.Text.Json;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Persistence;

namespace ZenriZo.App.Services;

/// <summary>What the catalogue lists — the name, how many bedrooms the plan has, and the file.</summary>
public sealed record ProjectTemplateEntry(string Name, int? Bedrooms, string? Path = null);
