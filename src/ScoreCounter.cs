/*
 * Rich text label exposed statically so GlobalTimer can write the score into it.
 */
using Godot;

public class ScoreCounter : RichTextLabel
{
    public static ScoreCounter Instance;

    public override void _Ready()
    {
        Instance = this;
    }

    public override void _Process(float delta)
    {
    }


}
