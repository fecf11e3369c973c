/*
 * Undoing a tie sets the damsel moving again.
 */
using UnityEngine;

public class DamselTieUndoEvent : UndoEvent
{
    private Damsel _damsel;

    public DamselTieUndoEvent(Damsel damsel)
    {
        _damsel = damsel;
    }

    public override void performUndo()
    {
        _damsel.moving = true;
    }
}
