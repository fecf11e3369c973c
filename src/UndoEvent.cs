/// <summary>
/// Base for undoable actions; performUndo reverses the one recorded action.
/// </summary>
public abstract class UndoEvent
{
	public abstract void performUndo();
}
