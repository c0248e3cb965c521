// A stand-in for the PkUtils library, written for ZenriZo: where a stored licence stands.
namespace PkUtils.Platform.Licensing;

public enum LicenseStatus
{
    /// <summary>No licence is stored.</summary>
    Absent,
    /// <summary>The licence is trusted, for this product and computer, and in force.</summary>
    Licensed,
    /// <summary>In force, but its renewal date is less than 30 days away.</summary>
    Lapsing,
    /// <summary>Its renewal date has passed.</summary>
    Expired,
    /// <summary>This release came out after the licence's updates ended.</summary>
    NotCovered,
    /// <summary>Issued to another computer.</summary>
    OtherComputer,
    /// <summary>Not signed by the licence service, or not for this product.</summary>
    Invalid,
}
