/*
 * A cut of at least the required level kills the nearest BaseEntity on this object or a parent
 * through its normal kill path; when there is none, this object is destroyed.
 */
using UnityEngine;

public class DestroyOnCut : MonoBehaviour, ICuttable
{
    public int _requiredCutLevel;

    public void Cut(int cutLevel)
    {
        if (cutLevel < _requiredCutLevel) return;

        BaseEntity entity = GetComponentInParent<BaseEntity>();

        if (entity != null)
        {
            entity.TriggerKill();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
