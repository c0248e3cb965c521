namespace ZenriZo.Domain.Estimating;

// Одна настройка нормы.
//
// Исключение — на пару «работа + материал», как код расценки +
// материал. Пусто — исключается работа целиком, со всеми
// материалами; заполнен — только у этого материала.
public readonly record struct NormKey(string WorkCode, string MaterialCode);
