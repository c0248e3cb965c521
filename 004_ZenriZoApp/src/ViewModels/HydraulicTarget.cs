using System;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Documents;
using ZenriZo.Domain.Geometry;
using ZenriZo.Domain.Model;
using ZenriZo.Domain.Units;

namespace ZenriZo.App.ViewModels;

/// <summary>
/// What may become a room's hydraulic node when its calculation is built: the identity
/// the translation keys on, and the room the walk seeds at.
/// </summary>
/// <param name="Id">What the translation keys the result row on.</param>
/// <param name="Room">The room the node stands in; none for an appliance or a mixer.</param>
public sealed record HydraulicTarget(Guid Id, RoomId? Room);
