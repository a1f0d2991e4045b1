using UnityEngine;
using ElnoTec.Debug;
using Zenmetor.UI;
using LitJson;

/// <summary>
/// Object updated by a runner through DoUpdate.
/// </summary>
public interface IUpdatable
{
    bool DoUpdate();
}
