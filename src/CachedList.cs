/*
 * A List that defers Add and Remove while locked, buffering them and applying them on the next
 * Lock or Unlock. Add and Remove hide the base members with new, so calls made through a plain
 * List<T> reference skip the buffering.
 */
using System.Collections.Generic;

public class CachedList<T> : List<T> {

    private List<T> added;
    private List<T> removed;

    private bool locked = false;

    public CachedList() : base() {

    }

    public new void Add(T item) {
        if (!locked) {
            base.Add(item);
        }
        else {
            if (added == null) {
                added = new List<T>();
            }
            added.Add(item);
        }
    }

    public new void Remove(T item) {
        if (!locked) {
            base.Remove(item);
        }
        else {
            if (removed == null) {
                removed = new List<T>();
            }
            removed.Add(item);
        }
    }

    public void Lock() {
        CommitChangesIfAny();

        locked = true;
    }

    public void Unlock() {
        locked = false;
        CommitChangesIfAny();
    }

    private void CommitChangesIfAny() {
        // Pending adds are applied before pending removes, so an item that was added and then
        // removed during a lock loses one occurrence.
        if ((added != null) && (added.Count > 0)) {
            LangUtils.AddCollection(this, added);
            added.Clear();
        }

        if ((removed != null) && (removed.Count > 0)) {
            foreach (var item in removed) {
                base.Remove(item);
            }
            removed.Clear();
        }
    }

    /// <summary>
    /// Both bulk methods go through the hiding Add, so they respect the lock.
    /// </summary>
    public void AddList(List<T> list) {
        if (list != null && list.Count > 0) {
            foreach (var item in list) {
                Add(item);
            }
        }
    }

    public void AddCollection(IEnumerable<T> collection) {
        if (collection == null) {
            return;
        }

        foreach (var item in collection) {
            Add(item);
        }
    }
}
