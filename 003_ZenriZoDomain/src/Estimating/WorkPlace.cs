using ZenriZo.Domain.Model;

namespace ZenriZo.Domain.Estimating;

// Комната — единица, по которой выбирается состав работ.
//
// Своя природа у работ плана: они охватывают план целиком,
// у них нет своего помещения.
public readonly record struct WorkPlace
{
    public string WorkCode { get; init; }

    // null — работа плана: отдельного помещения у неё нет.
    public RoomId? Room { get; init; }

    /// <summary>
    /// Hand-written constructor and deconstructor keep the positional shape (work code, room) for
    /// construction and pattern matching.
    /// </summary>
    public WorkPlace(string WorkCode, RoomId? Room = null) { this.WorkCode = WorkCode; this.Room = Room; }

    public void Deconstruct(out string WorkCode, out RoomId? Room) { WorkCode = this.WorkCode; Room = this.Room; }
}
