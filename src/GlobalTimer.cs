/*
 * On each timeout, adds the kid-to-mom distance scaled by coef to the score and counts the tick.
 * While the kid is free, it also updates the score text and the mom's speed.
 */
using Godot;

public class GlobalTimer : Godot.Timer
{
    public static GlobalTimer Instance;
    public float coef = 5e-4f;
    public long NTicks = 0;

    public override void _Ready()
    {
        Instance = this;
        Connect("timeout", this, nameof(Tick));
    }

    public void Tick()
    {   
        //Match timer ticks to distance
        Global.Score += coef * TestChild.Instance.Position.DistanceTo(TestMom.Instance.Position);
        // The score grows by coef times the distance, so being 1000 units apart adds 0.5 per tick.
        NTicks++;

        if (!TestChild.Instance.isCaught)
        {
            ScoreCounter.Instance.Text = $"Score = {(int)Global.Score}";
            TestMom.Instance.AdaptSpeed(NTicks);
        }
    }
}
