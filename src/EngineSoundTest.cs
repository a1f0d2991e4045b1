/*
 * Plays an engine sound for testing. On enable it gets the effect named by configName from the
 * sound manager, only once per component, and spawns a controllable instance. Each frame it feeds
 * the object's position and _curSpeed into that instance as position and RPM. On disable or
 * destroy it stops and disposes the instance.
 */
using UnityEngine;
using Racing;

public class EngineSoundTest : MonoBehaviour
{
    public string configName = "engine_test";
    public float maxSpeed = 100.0f;
    public float minSpeed;

    private float _curSpeed;
    private SREngineEffect _soundEffect;
    private SREngineEffectControllable _soundControl;
    private bool _isPlaying = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        _soundControl.position = transform.position;
        // _curSpeed is passed as the RPM value and is reset to minSpeed on each enable.
        _soundControl.currentRPM = _curSpeed;
        _soundControl.UpdateFades();
    }

    void OnDestroy()
    {
        if (_soundControl != null)
        {
            _soundControl.Stop();
            _soundControl.Dispose();
        }

        if (_soundEffect != null)
			_soundEffect.Dispose();
    }

    void OnEnable()
    {
        _curSpeed = minSpeed;
        // The ?? keeps an effect fetched by an earlier enable, so re-enabling spawns a new
        // instance from the same effect instead of fetching it again.
        _soundEffect = _soundEffect ?? SRSoundManager.smInstance.GetEffect(configName) as SREngineEffect;
        if (_soundEffect != null)
            _soundControl = _soundEffect.SpawnInstance() as SREngineEffectControllable;
    }

    void OnDisable()
    {
        if (_soundControl != null)
        {
            _soundControl.Stop();
            _soundControl.Dispose();
        }

        // Cleared so that an OnDestroy after OnDisable does not stop and dispose the same instance
        // a second time.
        _soundControl = null;
        _isPlaying = false;
    }
}
