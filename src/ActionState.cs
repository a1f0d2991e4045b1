/*
 * Lifecycle stages of an action, numbered from 1, so the default value 0 matches no named stage.
 */
using UnityEngine;

public enum ActionState
{
    Created = 1,
    Started = 2,
    Finished = 3,
    Terminated = 4,
}
