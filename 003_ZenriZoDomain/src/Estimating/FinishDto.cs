namespace ZenriZo.Domain.Estimating;
using System.Collections.Generic;
using ZenriZo.Domain.Model;

/// Acabamentos — piso/parede/rodapé/teto/sanca (v8 `FINISH_CATALOG`). Para
/// CADA acabamento o operador informa a Cor (texto livre, sai na OS).
internal sealed record FinishDto(string Code, FinishSurface Surface, string Name,
                                 string Color, List<string> Works,
                                 ColorSwatch Swatch = null,
                                 string ColorBaseCode = null, string ColorBaseName = null);
