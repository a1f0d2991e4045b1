using UnityEngine;
using Zenmetor.UI;

/// <summary>
/// Object updated by a runner through DoUpdate.
/// </summary>
public interface IUpdatable
{
    bool DoUpdate();
}
