/*
 * Groups several undo events so that one undo step reverses them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompoundUndoEvent : UndoEvent
{
    private List<UndoEvent> _eventsList;

    public CompoundUndoEvent(List<UndoEvent> events)
    {
        _eventsList = events;
    }

    /// <summary>
    /// Runs the stored events in list order, the first added first.
    /// </summary>
    public override void performUndo()
    {
        foreach (UndoEvent currentEvent in _eventsList)
        { 
            currentEvent.performUndo();
        }
    }
}
