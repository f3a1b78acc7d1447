/*
 * Queues Added, Removed and Invalidate notifications for items of one collection, in order. A
 * repeat of the same kind for the same item, compared by reference, moves that item's entry to the
 * end of the queue instead of adding a second one. RaiseAndFlushEvents raises the matching weak
 * event for each entry in queue order and then empties the queue. Notifying while a flush is
 * running throws. The Get methods let callers inspect what is pending, and ClearEvents discards it
 * without raising anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace Priteza.WP.Commands
{
  /// <summary>
  /// Tracks collection changes.
  /// <remarks>
  /// It suffices to expose only one CollectionUpdatesListener per collection.
  /// </remarks>
  /// </summary>
  public class CollectionUpdatesListener<T> : ICollectionUpdates<T>
  {
    private readonly WeakEvent<Action<T>> _added;
    /// <summary>
    /// These are pending notifications in the order they are raised, with at most one entry per
    /// item and kind.
    /// </summary>
    private readonly List<EventRecord> _events = new List<EventRecord>();
    private readonly WeakEvent<Action<T>> _invalidated;
    private readonly WeakEvent<Action<T>> _removed;
    /// <summary>
    /// This is true only inside RaiseAndFlushEvents, and makes handlers that notify this listener
    /// fail instead of changing _events mid-loop.
    /// </summary>
    private bool _isFlushing;

    public CollectionUpdatesListener()
    {
      _invalidated = new WeakEvent<Action<T>>();
      _added = new WeakEvent<Action<T>>();
      _removed = new WeakEvent<Action<T>>();
    }

    #region ICollectionUpdates<T> implementation

    public IWeakEventOut<Action<T>> Added
    {
      get { return _added; }
    }

    public IWeakEventOut<Action<T>> Invalidated
    {
      get { return _invalidated; }
    }

    public IWeakEventOut<Action<T>> Removed
    {
      get { return _removed; }
    }
    #endregion

    public void NotifyAdded(T item)
    {
      AddEvent(item, RecordType.Added);
    }

    public void NotifyInvalidated(T item)
    {
      AddEvent(item, RecordType.Invalidate);
    }

    public void NotifyRemoved(T item)
    {
      AddEvent(item, RecordType.Removed);
    }

    public IEnumerable<T> GetInvalidated()
    {
      // The result is lazy: it reads _events when enumerated, so a notification arriving during
      // enumeration makes the List enumerator throw.
      return _events.Where(t => t.Type == RecordType.Invalidate).Select(t => t.Item);
    }

    public IEnumerable<T> GetAdded()
    {
      return _events.Where(t => t.Type == RecordType.Added).Select(t => t.Item);
    }

    public IEnumerable<T> GetRemoved()
    {
      return _events.Where(t => t.Type == RecordType.Removed).Select(t => t.Item);
    }

    /// <summary>
    /// Pending entries are dropped without any event being raised.
    /// </summary>
    public void ClearEvents()
    {
      _events.Clear();
    }

    public void RaiseAndFlushEvents()
    {
      _isFlushing = true;

      // Each entry raises only its own event type, in queue order, so a listener may see Removed
      // before Added if that was the order of notification.
      foreach (var @event in _events)
      {
        if (@event.Type == RecordType.Added)
        {
          _added.Raise(t => t(@event.Item));
        }
        else if (@event.Type == RecordType.Removed)
        {
          _removed.Raise(t => t(@event.Item));
        }
        else if (@event.Type == RecordType.Invalidate)
        {
          _invalidated.Raise(t => t(@event.Item));
        }
        else
        {
          throw new InvalidOperationException();
        }
      }

      // The queue is cleared only after every entry has been raised.
      _events.Clear();
      _isFlushing = false;
    }

    private void AddEvent(T item, RecordType type)
    {
      if (_isFlushing)
      {
        throw new InvalidOperationException("Trying to add event while flushing!");
      }

      // For example, NotifyAdded(a), NotifyInvalidated(b), NotifyAdded(a) leaves [Invalidate b,
      // Added a]. Different kinds for the same item stay separate, so Added a followed by Removed
      // a keeps both.
      var record = TryFindEventRecord(item, type);

      if (record != null)
      {
        _events.Remove(record);
      }

      // SequentialNumber takes the queue length at the moment of adding.
      _events.Add(new EventRecord(item, type, _events.Count));
    }


    private EventRecord TryFindEventRecord(T item, RecordType type)
    {
      foreach (var candidate in _events)
      {
        // Matching is by reference, so two equal but distinct items get separate entries.
        if (ReferenceEquals(candidate.Item, item) && candidate.Type == type)
        {
          return candidate;
        }
      }

      return null;
    }

    public void _unused()
    {
      var muralListeners = new List<CollectionUpdatesListener<Shared.DataModel.Mural>.EventRecord>();
      var wallListeners = new List<CollectionUpdatesListener<Shared.DataModel.Wall>.EventRecord>();
      var wallKnotListeners = new List<CollectionUpdatesListener<Shared.DataModel.WallKnot>.EventRecord>();
      var apertureListeners = new List<CollectionUpdatesListener<Shared.DataModel.Aperture>.EventRecord>();
      var roomObjectListeners = new List<CollectionUpdatesListener<Shared.DataModel.RoomObject>.EventRecord>();
    }

    #region Nested type: EventRecord

    private class EventRecord
    {
      public readonly T Item;
      public readonly RecordType Type;
      public int SequentialNumber;

      public EventRecord(T item, RecordType type, int sequentialNumber)
      {
        Item = item;
        Type = type;
        SequentialNumber = sequentialNumber;
      }
    }

    #endregion

    #region Nested type: RecordType

    /// <summary>
    /// The three kinds of change that can be queued.
    /// </summary>
    private enum RecordType
    {
      Invalidate,
      Removed,
      Added
    }

    #endregion
  }
}
