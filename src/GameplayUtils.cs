/*
 * Push applies one impulse to an actor that has a body. RestartGame reloads the active scene,
 * first sending the stage back to 0 on a full reset.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameplayUtils
{
    public static void Push(BaseActor actor, Vector3 dir, float force, float upForce, bool flatten, bool resetVelocity)
    {
        if (actor == null || actor._rigidBody == null) return;

        // Flattening before normalising gives a sideways push its full force; a zero direction
        // normalises to zero and leaves only the upward force.
        if (flatten) dir.y = 0;
        dir.Normalize();

        if (resetVelocity) actor._rigidBody.velocity = Vector2.zero;
        actor._rigidBody.AddForce(dir * force + Vector3.up * upForce, ForceMode2D.Impulse);
    }

    public static void RestartGame(bool fullReset)
    {
        if (fullReset) StageManager.s_resetStage = 0;

        // Marks loading, plays the restart sound and dispatches the scene change before the reload
        // starts.
        Main.Instance._isLoading = true;
        AudioManager.Instance.PlayRestart();
        EventManager.onSceneChanged.Dispatch();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
