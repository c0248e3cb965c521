namespace ZenriZo.Domain.Estimating;
using System.Collections.Generic;

/// Template de serviço — bloco reutilizável de serviços.
internal sealed record TemplateDto(string Code, string Name, List<string> Works);
