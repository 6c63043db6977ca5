/*
 * Navigation obstacle on its own tile that distracts the mom for DistractTime when she is inside
 * its speak range. After that it waits ForgetTime before it can do so again.
 */
using Godot;

public class Passerby : KinematicBody2D, IObstacle
{
    [Export]
    public float DistractTime;
    [Export]
    public float ForgetTime;

    /// <summary>
    /// Starting at infinity makes the first check count as already forgotten, so the passerby can
    /// speak at once.
    /// </summary>
    private float lastTimeSpoke = float.PositiveInfinity;

    public Area2D SpeakRange;


    public override void _Ready()
    {
        SpeakRange = GetNode<Area2D>("SpeakRange");
        // PathFinding.Instance must already be set at this point.
        PathFinding.Instance.Obstacles.Add(this);
    }

    public override void _PhysicsProcess(float delta)
    {

        //Distract mom if takes too long
        if (lastTimeSpoke < ForgetTime)
        {
            lastTimeSpoke += delta;
        }
        else
        {
            foreach (Node2D person in SpeakRange.GetOverlappingBodies())
            {
                if (person is TestMom)
                {
                    TestMom.Instance.Distract(DistractTime);
                    lastTimeSpoke = 0f;
                    break;
                }
            }
        }
    }

    public bool IsBlocking(Vector2 position)
    {
        return PathFinding.Instance.IsSameTile(position, GlobalPosition);
    }
}
