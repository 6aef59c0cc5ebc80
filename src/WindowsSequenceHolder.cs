/*
 * Keeps a first-in, first-out queue of actions. AddItem appends one, and GetNextItem removes and
 * returns the front action, or null when the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WindowsSequenceHolder {

    private List<Action> _sequence;

	public WindowsSequenceHolder () {
	    _sequence = new List<Action>();
	}

    public void AddItem(Action item) {
        _sequence.Add(item);
    }

    public Action GetNextItem() {
        if (_sequence.Count > 0) {
            var item = _sequence[0];
            // Remove deletes the first equal entry, which is always index 0 here, even when the
            // same action was added twice.
            _sequence.Remove(item);
            return item;
        }

        return null;
    }
}
