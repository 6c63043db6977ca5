/*
 * Game-over overlay; once shown, the accept action restarts the game.
 */
using Godot;

public class CaughtScreen : Control
{
    public override void _Ready()
    {
        Hide();
    }

    public void GameOver()
    {
        // Setting isCaught stops GlobalTimer from updating the score text and the mom's speed.
        TestChild.Instance.isCaught = true;
        CaughtLabel.Instance.ChangeDefeatSentence();
        Show();
    }

    public override void _Process(float delta)
    {
        if (Input.IsActionJustPressed("ui_accept") && Visible)
            Global.Restart();
    }
}
