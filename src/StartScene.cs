using Godot;

//Change to main scene once the play button has been pressed
public class StartScene : Control
{
    private bool loading = false;

    public override void _Process(float delta)
    {
        // The loading flag stops repeated scene changes while the scene loads.
        if (Input.IsActionJustPressed("ui_accept") && !loading)
        {
            loading = true;
            GetTree().ChangeScene("res://Scenes/Supermarket.tscn");
        }
    }
}
