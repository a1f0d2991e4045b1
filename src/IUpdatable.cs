/*
 * Contract for objects advanced by an external DoUpdate call that returns a bool.
 */
using UnityEngine;

public interface IUpdatable
{
    bool DoUpdate();
}
