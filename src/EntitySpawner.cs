/*
 * Keeps at most one entity spawned from the pool at a time, and respawns it _spawnDelay seconds
 * after it is gone or dead.
 */
using UnityEngine;

public class EntitySpawner : BaseEntity
{
    public GameObject _spawnPrefab;
    public Transform _spawnPosition;
    public float _spawnDelay = 2;
    public Vector3 _spawnOffset = new Vector3(0, 0.5f, 0);

    protected float _spawnDelayTimer;
    protected BaseEntity _spawnedEntity;

    protected override void Init()
    {
        base.Init();

        if (_spawnPosition == null)
        {
            _spawnPosition = transform;
        }
    }

    protected override void ControlledUpdate()
    {
        base.ControlledUpdate();

        if (_spawnedEntity == null || !_spawnedEntity._isAlive)
        {
            // The timer starts at 0, so the first spawn happens on the first update. With a delay
            // of 2, a replacement appears about 2 s after the previous entity dies.
            _spawnDelayTimer -= Time.deltaTime;

            if (_spawnDelayTimer <= 0)
            {
                _spawnedEntity = EntityPool.Spawn(_spawnPrefab, _spawnPosition.position + _spawnOffset, _spawnPosition.rotation, _spawnPosition);
                _spawnDelayTimer = _spawnDelay;
            }
        }
    }
}
