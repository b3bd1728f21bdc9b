using UnityEngine;

public class TextDoober : BaseEntity
{
    public TextMesh _text;

    public void Display(string text, Color c, float stayTime)
    {
        _text.text = text;
        _text.color = c;
        // Pooled doobers keep their old velocity, so each throw starts from rest.
        _rigidBody.velocity = Vector2.zero;
        DelayCall(TriggerKill, stayTime);
    }

    protected override void Revive()
    {
        base.Revive();
        Show();
    }

    protected override void Kill()
    {
        base.Kill();
        Hide();
    }
}
