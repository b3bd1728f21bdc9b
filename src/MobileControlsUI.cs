/*
 * The one MobileControlsUI; a later copy destroys itself. It holds the four hold buttons that
 * Program's Button maps input names onto.
 */
using UnityEngine;

public class MobileControlsUI : MonoBehaviour
{
    public static MobileControlsUI Instance { get; protected set; }

    public HoldButtonUI _moveLeft, _moveRight, _swordLeft, _swordRight;

    protected void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Only shown on mobile; otherwise PlayerController reads the keyboard.
        gameObject.SetActive(Application.isMobilePlatform);
    }
}
