using System;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// Servisní element.
/// </summary>
/// <param name="Id">GUID elementu</param>
/// <param name="IsFixture">Zda jde o fixture</param>
public sealed record ServiceElement(Guid Id, bool IsFixture);
