/*
 * Holds a static reference to whichever SceneHelper last ran Awake.
 */
using UnityEngine;

public class SceneHelper : MonoBehaviour
{
    public static SceneHelper _activeSceneHelper;

    protected void Awake()
    {
        _activeSceneHelper = this;
    }
}
