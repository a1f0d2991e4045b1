/*
 * Runs an action later without needing a scene component from the caller. On first use it creates
 * a GameObject named DelayedActions carrying this component, and it runs a coroutine on it for
 * each request.
 */
using System.Collections;
using UnityEngine;

public class DelayedAction : MonoBehaviour {

    public delegate YieldInstruction ContinueInstructionDelegate();

    private static DelayedAction _instance = null;

    /// <summary>
    /// The null check also catches a destroyed instance, such as one lost on a scene change, and a
    /// fresh object is then created.
    /// </summary>
    private static DelayedAction GetInstance() {

        if (_instance == null) {
            var newGameObject = new GameObject("DelayedActions");

            _instance = newGameObject.AddComponent<DelayedAction>();
        }
        return _instance;
    }

    public static void AddAction(System.Action action, YieldInstruction yieldInstruction) {
        GetInstance().StartCoroutine(DelayedActionCoroutine(action, yieldInstruction));
    }

    public static void AddAction(System.Action action, int frames) {
        GetInstance().StartCoroutine(DelayedActionCoroutine(action, frames));
    }

    private static IEnumerator DelayedActionCoroutine(System.Action action, YieldInstruction yieldInstruction) {

        yield return yieldInstruction;

        action();
    }

    /// <summary>
    /// With frames of zero the action runs at once, inside StartCoroutine.
    /// </summary>
    private static IEnumerator DelayedActionCoroutine(System.Action action, int frames) {

        for(int i = 0; i < frames; i++) {
            yield return null;
        }

        action();
    }
}
