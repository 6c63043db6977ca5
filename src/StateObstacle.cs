/*
 * Switchable object that turns on when the kid is inside its activation area and the accept action
 * is pressed. Turning on swaps sprites and collision shapes, plays a debris sound and refreshes
 * navigation at every On and Off marker. As an obstacle, it blocks the tiles of the markers that
 * match its current state: Position2D children named with "On" while on, and with "Off" while off.
 */
using Godot;
using System.Collections.Generic;
using System.Linq;

//Collection of objects that can change state from a key
//Updates navigation tiles as it goes
public class StateObstacle : Node2D, IObstacle
{
    public bool IsOn = false;
    public Area2D ActivationRange;

    public override void _Ready()
    {
        // Drawing order follows y, so objects further down the screen draw on top.
        ZIndex = (int)Position.y;

        GetNode<Sprite>("OnSprite").Visible = false;
        // The on state starts hidden and without collision.
        GetNode<CollisionShape2D>("OnCollision").Disabled = true;
        ActivationRange = GetNode<Area2D>("Activation");

        PathFinding.Instance.Obstacles.Add(this);
    }

    public override void _Process(float delta)
    {
        //Activate when the child is in range
        bool playerInRange = false;
        foreach (Node2D child in ActivationRange.GetOverlappingBodies())
        {
            if (child is TestChild)
            {
                playerInRange = true;
                break;
            }
        }

        if (!playerInRange)
        {
            return;
        }

        // Needs both the child in range and the accept action pressed; holding it activates once.
        if (!Input.IsActionJustPressed("ui_accept"))
        {
            return;
        }

        Activate();
    }

    /// <summary>
    /// Each qualifying press runs these steps, including the sound, whether or not IsOn is already
    /// true.
    /// </summary>
    public void Activate()
    {
        GetNode<Sprite>("OnSprite").Visible = true;
        GetNode<Sprite>("OffSprite").Visible = false;
        GetNode<CollisionShape2D>("OnCollision").Disabled = false;
        GetNode<CollisionShape2D>("OffCollision").Disabled = true;
        GetNode<RandomPlayer>("Debris_sound").PlayRandomSound();
        IsOn = true;
        // Refreshing both marker sets frees the off-state tiles and blocks the on-state tiles in
        // one pass.
        PathFinding.Instance.RefreshWorld(AllPositions());
    }

    //Get all position children (Position2D)
    IEnumerable<Vector2> AllPositions()
    {
        foreach (Node child in this.GetChildren())
        {
            if (child is Position2D blockedPosition && (child.Name.Contains("On") || child.Name.Contains("Off")))
            {
                yield return blockedPosition.GlobalPosition;
            }
        }
    }

    public bool IsBlocking(Vector2 position)
    {
        foreach (Node child in this.GetChildren())
        {
            if (child is Position2D blockedPosition && child.Name.Contains(IsOn?"On":"Off"))
            {
                if(PathFinding.Instance.IsSameTile(position, blockedPosition.GlobalPosition))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
