/*
 * Row models for an estimate grid: work rows with their heading rows, material rows and norm
 * toggles. Each row turns its line's numbers into display text in the current culture. User edits
 * of price, quantity, own flag, link or toggle go to callbacks supplied by the row's owner. Work
 * and material rows set their editable values in the constructor while refreshing is true, so
 * those first values never reach the callbacks.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZenriZo.App.Resources;
using ZenriZo.Domain.Estimating;
using System;
using System.Globalization;

namespace ZenriZo.App.ViewModels;

public sealed partial class EstimateWorkRow : ObservableObject
{
	/// <summary>
	/// Null on heading rows, so edits there are dropped by the null-conditional calls below.
	/// </summary>
	private readonly Action<EstimateWorkRow, string>? changePrice;
	private readonly Action<EstimateWorkRow, string>? changeQuantity;
	private readonly Action<EstimateWorkRow, bool>? changeOwn;
	/// <summary>
	/// True only inside the constructor; being readonly, it stays false for the rest of the row's
	/// life.
	/// </summary>
	private readonly bool refreshing;

	/// <summary>
	/// Heading rows carry only a title; Line stays null, so IsManual is false and Counted is empty.
	/// </summary>
	private EstimateWorkRow(string title)
	{
		Title = title;
		IsHeading = true;
	}

	public EstimateWorkRow(
		WorkLine line,
		string place,
		Action<EstimateWorkRow, string> changePrice,
		Action<EstimateWorkRow, string> changeQuantity,
		Action<EstimateWorkRow, bool> changeOwn)
	{
		refreshing = true;
		IsOwn = line.IsOwn;
		this.changeOwn = changeOwn;
		Line = line;
		Title = line.Work.Name;
		Place = place;
		Unit = line.Work.Unit;
		PriceText = Money(line.BasePrice);
		// Up to two decimals with no trailing zeros: 2.50 shows as 2.5 and 3 as 3.
		QuantityText = line.Quantity.ToString("0.##", CultureInfo.CurrentCulture);
		Cost = Money(line.Cost);
		this.changePrice = changePrice;
		this.changeQuantity = changeQuantity;
		refreshing = false;
	}

	public WorkLine? Line { get; }
	public string Title { get; }
	public string Place { get; } = "";
	public string Unit { get; } = "";
	public string Cost { get; } = "";
	public bool IsHeading { get; }
	public bool IsWork => !IsHeading;
	public bool IsManual => Line?.IsManual ?? false;
	[ObservableProperty] public partial string PriceText { get; set; } = "";
	[ObservableProperty] public partial string QuantityText { get; set; } = "";
	[ObservableProperty] public partial bool IsOwn { get; set; }
	/// <summary>
	/// Only manual lines show their counted quantity, placed into the localized EstimateCounted
	/// pattern.
	/// </summary>
	public string Counted => Line is { IsManual: true } line
		? string.Format(CultureInfo.CurrentCulture, Strings.EstimateCounted, line.Counted.ToString("0.##", CultureInfo.CurrentCulture))
		: "";

	public static EstimateWorkRow Heading(string title) => new(title);
	/// <summary>
	/// Group separators and exactly two decimals; in an English culture 1234.5 becomes 1,234.50.
	/// </summary>
	public static string Money(decimal value) => value.ToString("#,0.00", CultureInfo.CurrentCulture);
	partial void OnPriceTextChanged(string value) { if (!refreshing) changePrice?.Invoke(this, value); }
	partial void OnQuantityTextChanged(string value) { if (!refreshing) changeQuantity?.Invoke(this, value); }
	partial void OnIsOwnChanged(bool value) { if (!refreshing) changeOwn?.Invoke(this, value); }
}

public sealed partial class EstimateMaterialRow : ObservableObject
{
	/// <summary>
	/// Unlike the work row callbacks, these are called without a null check, so a material row
	/// needs all three.
	/// </summary>
	private readonly Action<EstimateMaterialRow, string> changePrice;
	private readonly Action<EstimateMaterialRow, bool> changeOwn;
	private readonly Action<EstimateMaterialRow, string> changeLink;
	private readonly bool refreshing;

	public EstimateMaterialRow(MaterialLine line, Action<EstimateMaterialRow, string> changePrice, Action<EstimateMaterialRow, bool> changeOwn, Action<EstimateMaterialRow, string> changeLink)
	{
		refreshing = true;
		IsOwn = line.IsOwn;
		LinkText = line.Link ?? "";
		this.changeOwn = changeOwn;
		this.changeLink = changeLink;
		Line = line;
		Amount = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:0.##} {1}", line.Amount, line.Material.Unit);
		var packageName = line.Material.PackageName;
		// Whole packages are shown, as "3 × name" when the material has a package name and as "3"
		// followed by the material unit otherwise.
		Packages = packageName is not null ? $"{line.Packages:0} × {packageName}" : $"{line.Packages:0} {line.Material.Unit}";
		PriceText = EstimateWorkRow.Money(line.PackagePrice);
		Cost = EstimateWorkRow.Money(line.Cost);
		this.changePrice = changePrice;
		refreshing = false;
	}

	public MaterialLine Line { get; }
	public string Name => Line.Material.Name;
	public string Amount { get; }
	public string Packages { get; }
	public string Cost { get; }
	[ObservableProperty] public partial string PriceText { get; set; } = "";
	[ObservableProperty] public partial bool IsOwn { get; set; }
	[ObservableProperty] public partial string LinkText { get; set; } = "";
	partial void OnPriceTextChanged(string value) { if (!refreshing) changePrice(this, value); }
	partial void OnIsOwnChanged(bool value) { if (!refreshing) changeOwn(this, value); }
	partial void OnLinkTextChanged(string value) { if (!refreshing) changeLink(this, value); }
}

public sealed partial class EstimateNormRow(NormKey key, string work, string material, string formula, string source, bool isOn, Action<NormKey, bool> change) : ObservableObject
{
	public string Work { get; } = work;
	public string Material { get; } = material;
	public string Formula { get; } = formula;
	public string Source { get; } = source;
	[ObservableProperty] public partial bool IsOn { get; set; } = isOn;
	/// <summary>
	/// With no refreshing guard, each change of IsOn goes to the owner together with the row's key.
	/// </summary>
	partial void OnIsOnChanged(bool value) => change(key, value);
}
