/*
 * Each use kills the previously launched platform, if there is one, and launches a new one with
 * zero force at the spawn point, so this ability tracks only the latest platform.
 */
using UnityEngine;

public class StrokeAbility : BaseAbility
{
    public GameObject _platformPrefab;
    public Transform _platformSpawnPoint;

    protected BaseProjectile _platform;

    public override void Use()
    {
        base.Use();

        if (_platform != null)
        {
            _platform.TriggerKill();
        }

        _platform = LaunchProjectile(_platformPrefab, Vector3.zero, _platformSpawnPoint.position, false);
    }
}
