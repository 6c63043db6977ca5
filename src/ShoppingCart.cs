/*
 * Rigid cart that rolls only one way along x and acts as a navigation obstacle at the tile of its
 * Position child. Whenever its origin crosses a tile boundary, it asks PathFinding to recompute
 * the tile it left and the tile it entered. It also starts or stops a rolling sound depending on
 * its speed.
 */
using Godot;
using System;

public class ShoppingCart : RigidBody2D, IObstacle
{
    [Export]
    private bool IsLeft;
    private Position2D blockedPosition;

    private Vector2 lastPosition;
    
    public override void _Ready()
    {
        blockedPosition = GetNode<Position2D>("Position");
        lastPosition = Position;
        PathFinding.Instance.Obstacles.Add(this);
    }

    public override void _IntegrateForces(Physics2DDirectBodyState state)
    {
        
        //Can only move left or right
        state.AngularVelocity = 0f;
        AngularVelocity = 0f;
        // With IsLeft, only leftward x speed is kept: an x of 40 becomes 0 and -40 stays;
        // otherwise only rightward speed is kept, and y is always zeroed.
        state.LinearVelocity = new Vector2(IsLeft?Math.Min(state.LinearVelocity.x, 0): Math.Max(state.LinearVelocity.x, 0), 0f);
        LinearVelocity = state.LinearVelocity;
        base._IntegrateForces(state);
    }

    public override void _PhysicsProcess(float delta)
    {
        //Update navigation tiles when moving tiles
        if (!PathFinding.Instance.IsSameTile(lastPosition, Position))
        {
            PathFinding.Instance.RefreshWorld(new Vector2[]
            {
                lastPosition,Position
            });
        }
        // Updated every frame, so only a crossing between consecutive frames triggers a refresh.
        lastPosition = Position;


        //Play rolling sounds if moving
        if (LinearVelocity.LengthSquared() > 8f)
        {
            // The squared-speed threshold of 8 means about 2.83 units per second.
            GetNode<ShoppingCart_rolling>("ShoppingCart_rolling").PlaySound();

        }
        else
        {
            GetNode<ShoppingCart_rolling>("ShoppingCart_rolling").StopSound();
        }
    }



    public bool IsBlocking(Vector2 position)
    {
        return PathFinding.Instance.IsSameTile(position, blockedPosition.GlobalPosition);
    }
}
