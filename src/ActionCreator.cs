using ElnoTec.Utilities;
using UnityEngine;
using Core;

/// <summary>
/// Builds one game action when asked.
/// </summary>
public interface ActionCreator
{
    GameAction CreateAction();
}
