/*
 * Plain, unflagged enums numbered from zero in declaration order, so reordering their members
 * changes the underlying integer values.
 */
namespace CydeVio.PipeDataManager;

/// <summary>
/// Component types used to indicate type of a component during data editing.
/// </summary>
public enum ComponentType {
    /// <summary>
    /// Pipe is 0, so an unassigned ComponentType reads as Pipe.
    /// </summary>
    Pipe,
    Structure
}

/// <summary>
/// Indicates edit direction (upstream/downstream) when editing pipes.
/// </summary>
public enum EditMode {
    /// <summary>
    /// None is 0, so an unassigned EditMode means no edit direction.
    /// </summary>
    None,
    Downstream,
    Upstream
}

/// <summary>
/// Validation or status error states related to data management operations.
/// </summary>
public enum Error {
    GroupNameAlreadyExists,
    GroupNameAlreadySaved,
    PipesRemainingNotConnected,
    ComponentNameAlreadyExists
}

/// <summary>
/// Editable or displayable properties that can be targeted when updating pipe or structure parts.
/// </summary>
public enum PartProperty {
    Name,
    Description,
    PartDescription,
    Size,
    Dia,
    Wdth,
    Style,
    Surface,
    Alignment,
    StartMh,
    EndMh,
    StartPoint,
    EndPoint,
    Rim,
    SumpDepth,
    Depth
}
