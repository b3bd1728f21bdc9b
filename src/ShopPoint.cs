/*
 * An NPC that sells one item. Interaction is allowed only while the player can afford it and stock
 * remains. Buying deducts the cost, shows the charge, and spawns the item from the pool with an
 * upward push. When stock reaches zero the preview is swapped for a sold-out sign.
 */
using UnityEngine;

public class ShopPoint : BaseNpcActor
{
    public const string SOLD_OUT = "SOLD OUT";
    public string _itemName;
    public Sprite _itemSprite;
    public Vector3 _itemSpawnOffset = new Vector3(0, 0.5f, 0);
    public Vector3 _itemSpawnForce = new Vector3(0, 10, 0);
    public int _cost;
    /// <summary>
    /// A negative stock never reaches zero when decremented (-1, -2, and so on), so the default -1
    /// sells without limit.
    /// </summary>
    public int _stock = -1;
    public GameObject _itemPrefab;
    public BaseUI _itemPreviewGroup;
    public SpriteRenderer _itemPreviewRenderer;
    public BaseUI _soldOutIndicator;

    protected override void Init()
    {
        base.Init();
        _itemPreviewRenderer.sprite = _itemSprite;
    }

    public override bool CanInteract()
    {
        return base.CanInteract() && CanPurchase();
    }

    public bool CanPurchase()
    {
        return PlayerController.Instance._money >= _cost && _stock != 0;
    }

    public override void Interact()
    {
        base.Interact();
        TryToPurchase();
    }

    public bool TryToPurchase()
    {
        if (CanPurchase())
        {
            PlayerController.Instance.AddMoney(-_cost);
            TextDooberManager.Instance.ThrowDoober($"-${_cost}", PlayerController.Instance._playerActor.transform.position, Color.red);

            // The item is parented to the active scene helper, not to the shop, and needs a
            // Rigidbody2D for the push below.
            BaseEntity item = EntityPool.Spawn(_itemPrefab, _itemPreviewGroup.transform.position + _itemSpawnOffset, _itemPreviewGroup.transform.rotation, SceneHelper._activeSceneHelper.transform);
            item._rigidBody.AddForce(_itemSpawnForce, ForceMode2D.Impulse);

            _stock--;

            if (_stock == 0) ShowSoldOut();

            return true;
        }

        return false;
    }

    protected void ShowSoldOut()
    {
        _itemPreviewGroup.Hide();

        // The sign waits for the preview's transition out plus 0.25 s, so the two do not overlap.
        DelayCall(() =>
        {
            _soldOutIndicator.Show();
        }, _itemPreviewGroup._transitionOutTime + 0.25f);
    }

    public override void ShowDialog()
    {
        // The dialog shows the name, then the price on a second line; _cost 10 shows "$10".
        ShowDialog($"{_itemName}\n${_cost}");
    }
}
