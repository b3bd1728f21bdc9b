/*
 * Pools spawned entities per prefab in a static map. Spawn reuses the first entity in that
 * prefab's list whose _isAlive is false; otherwise it instantiates a new one and records its
 * prefab. Either way the entity is revived before it is returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class EntityPool : MonoBehaviour
{
	protected static Dictionary<GameObject, List<BaseEntity>> _entityMapping = new Dictionary<GameObject, List<BaseEntity>>();

	public static BaseEntity Spawn(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent)
    {
		BaseEntity prefabChild = Spawn(prefab);
		prefabChild.transform.SetPositionAndRotation(pos, rot);
		prefabChild.transform.parent = parent;
		return prefabChild;
	}

	public static BaseEntity Spawn(GameObject prefab)
    {
		List<BaseEntity> entityList = null;
		BaseEntity child = null;

		// A missing or null list is created, and for a prefab seen for the first time there is
		// nothing to scan.
		if (!_entityMapping.TryGetValue(prefab, out entityList) || entityList == null)
        {
			entityList = new List<BaseEntity>();
			_entityMapping.Add(prefab, entityList);
		} else
        {
			for (int i = 0; i < entityList.Count; ++i)
            {
				// If the child is dead, reuse it
				if (!entityList[i]._isAlive)
                {
					child = entityList[i];
					break;
				}
            }
        }

		if (child == null)
        {
			child = Instantiate(prefab).GetComponent<BaseEntity>();
			child._prefab = prefab;
			entityList.Add(child);
        }

		child.TriggerRevive();
		return child;
	}
}
