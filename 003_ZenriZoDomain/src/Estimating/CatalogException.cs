/*
 * Signals a reference file that can't be read or fails validation.
 */
namespace ZenriZo.Domain.Estimating;

public sealed class CatalogException(string message, Exception? inner = null) : Exception(message, inner);
