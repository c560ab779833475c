/// <summary>
/// Switches the cursor to one of the six listed Modes values.
/// </summary>
public interface ICursorController
{
    public enum Modes
    {
        Default,
        Grab,
        Apply,
        Press,
        Drag,
        Teleport,
    }
    void SetCursor(Modes mode);
}
