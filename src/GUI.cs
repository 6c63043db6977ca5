/*
 * Caches the anger bar and caught screen statically and, each frame, turns the score into an anger
 * fraction for the bar.
 */
using Godot;

public class GUI : CanvasLayer
{
    public static GUI Instance;
    public static AngerBar Anger;
    public static CaughtScreen Caught;

    float max_score = 500f;

    public override void _Ready()
    {
        Instance = this;
        Anger = GetNode<AngerBar>("Top/Pin/AngerBar");
        Caught = GetNode<CaughtScreen>("CaughtScreen");
        Setup();
    }

    public void Setup()
    {
        Caught.Hide();
    }

    public override void _Process(float delta)
    {
        // Anger reaches full at a score of 500 and is clamped there; a score of 250 gives 0.5.
        float anger = Mathf.Min(Global.Score/max_score, 1f);    
        Anger.SetAnger(anger);
    }
}
