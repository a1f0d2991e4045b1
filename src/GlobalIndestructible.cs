/*
 * Keeps one persistent instance across scene loads. The first object to run Awake becomes Instance
 * and is marked DontDestroyOnLoad. Any later copy destroys its GameObject immediately, and the
 * setter of Instance ignores assigned values.
 */
using System.Collections;
using UnityEngine;

public class GlobalIndestructible : MonoBehaviour
{
    private static GlobalIndestructible _instance = null;
    
    public static GlobalIndestructible Instance {
        get { return _instance; }
        private set { }
    }
    
    void Awake()
    {
        if (_instance != null)
        {
            // The return stops the destroyed duplicate from starting the coroutine.
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }

        StartCoroutine(UpdatingCoroutine());
    }

    private static IEnumerator UpdatingCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
        }
    }

    void Update()
    {
    }
}
