/*
 * After the base trigger handling, cuts any ICuttable found on the collider or its parents, using
 * this ability's level.
 */
using UnityEngine;

public class CutAbility : BaseAbility
{
    public int _cutLevel;

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        base.OnTriggerEnter2D(collision);

        ICuttable cuttable = collision.GetComponentInParent<ICuttable>();

        if (cuttable != null) cuttable.Cut(_cutLevel);
    }
}
