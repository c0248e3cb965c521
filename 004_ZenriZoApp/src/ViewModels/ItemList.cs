using System.Collections.ObjectModel;

namespace ZenriZo.App.ViewModels;

/// <summary>A read-only list of the items a panel offers, built once from the list given.</summary>
public sealed class ItemList<T>(IList<T> items) : ReadOnlyCollection<T>(items);
