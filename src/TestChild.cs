/*
 * Player-controlled kid that is moved by the arrow actions, animated by the resulting velocity and
 * able to push rigid bodies it slides into. Its _Ready also starts a new round through
 * Global.Start and exposes the kid statically for the mom, the timer and the obstacles.
 */
using Godot;
using System;

public class TestChild : KinematicBody2D
{
    public static TestChild Instance;

    [Export]
    private float speed = 10;

    [Export]
    private AnimationPlayer childAnim;

    [Export]
    private float PushFactor;

    public bool isWalking;

    public bool isCaught;

    public float ctime;



    public override void _Ready()
    {
        // Global.Start uses GlobalTimer.Instance and GUI.Instance, so those nodes must have run
        // _Ready before this one.
        Global.Start();
        Instance = this;
        isCaught = false;
        ctime = 0;
        childAnim = GetNode<AnimationPlayer>("AnimationPlayer");
        childAnim.Play("Idle");

    }

    public override void _PhysicsProcess(float delta)
    {
        // Sorts drawing by y, so the kid appears in front of things above it.
        ZIndex = (int)Position.y;
        Vector2 velocity = new Vector2();

        if (Input.IsActionPressed("ui_right"))
        {
            velocity.x += 1;
        }
        if (Input.IsActionPressed("ui_left"))
        {
            velocity.x -= 1;
        }
        if (Input.IsActionPressed("ui_down"))
        {
            velocity.y += 1;
        }
        if (Input.IsActionPressed("ui_up"))
        {
            velocity.y -= 1;
        }

        // Directions are not normalized, so a diagonal moves at about 1.41 times speed;
        // MoveAndSlide returns the velocity left after sliding.
        velocity = MoveAndSlide(speed * velocity);
        PlayAnimation(velocity);

        TryPush();

    }

    private void PlayAnimation(Vector2 velocity)
    {
        // The kid stays idle unless one component exceeds 100 in magnitude; ties go to the
        // horizontal walk, so (150, -150) plays walk_right.
        if (Math.Max(Math.Abs(velocity.x), Math.Abs(velocity.y)) <= 100f)
        {
            childAnim.Play("Idle");
        }
        else
        {
            if (Math.Abs(velocity.x) >= Math.Abs(velocity.y))
            {
                if (velocity.x > 0)
                {
                    childAnim.Play("walk_right");
                }
                else
                {
                    childAnim.Play("walk_left");
                }
            }
            else
            {
                if (velocity.y > 0)
                {
                    childAnim.Play("walk_down");
                }
                else
                {
                    childAnim.Play("walk_up");
                }
            }
        }
    }

    private void TryPush()
    {
        for (int i = 0; i < GetSlideCount(); i++)
        {
            var collision = GetSlideCollision(i);
            if (collision.Collider is RigidBody2D rigidbody)
            {
                // Remainder points into the collider and the normal points away from it, so their
                // dot is negative and the impulse pushes the body away. Its size depends on how
                // much motion was blocked and on PushFactor.
                var relativeVel = collision.Remainder.Dot(collision.Normal);
                rigidbody.ApplyImpulse(collision.Position - rigidbody.Position, relativeVel * collision.Normal * PushFactor);
            }
        }
    }
}
