/*
 * Contract for factories that build a GameAction on demand when CreateAction is called.
 */
using UnityEngine;

public interface ActionCreator
{
    GameAction CreateAction();
}
