/*
 * Drives the mom through the game states held by Global. While Calm, she idles until the kid gets
 * farther away than StartRange, which switches the state to Fleeing and starts the global timer.
 * While Fleeing, she either waits out a distraction or checks the catch range and walks the
 * navigation path toward the kid, at a speed that AdaptSpeed sets on each timer tick. Once Caught,
 * she no longer acts.
 */
using Godot;
using System;

public class TestMom : KinematicBody2D
{
    public static TestMom Instance;
    /// <summary>
    /// Tick counts and speeds: the speed is 700 for the first 100 timer ticks, then starts at 850.
    /// </summary>
    public static long introTicks = 100L;
    public static long introSpeed = 700L;
    public static long baseSpeed = 850L;

    [Export]
    private float speed = 10;

    [Export]
    public float CatchRange = 128;
    [Export]
    public float StartRange = 512;
    public bool isWalking = false;

    [Export]
    public AnimationPlayer momAnim;
    [Export]
    public RayCast2D RayCaster;
    [Export]
    private float PushFactor;
    [Export]
    private float RepulseFactor = 0.2f;

    /// <summary>
    /// Seconds left of standing still, counted down in physics frames.
    /// </summary>
    public float distractedTime;

    public override void _Ready()
    {
        Instance = this;
        momAnim = GetNode<AnimationPlayer>("AnimationPlayer");
        momAnim.Play("Idle");
        RayCaster = new RayCast2D();
        AddChild(RayCaster);
        RayCaster.Enabled = true;
    }

    public override void _PhysicsProcess(float delta)
    {
        // Only Calm checks the start range; Caught just returns.
        if (Global.State != Global.GameState.Fleeing)
        {
            if(Global.State == Global.GameState.Calm)
                CheckIfOutOfRange();
            return;
        }

        Vector2 velocity;

        //Didn't hear you kid :)
        if (distractedTime > 0)
        {
            // While distracted, she neither moves nor checks the catch, so a kid within CatchRange
            // stays free until the time runs out; zero velocity plays Idle.
            distractedTime -= delta;
            velocity = Vector2.Zero;
        }
        else
        {
            //Check if we caught your ass
            CheckIfInCatchRange();

            //Moving!
            velocity = RunToKid(delta);
        }

        PlayAnimation(velocity);
    }
    
    public void Distract(float time)
    {
        // Taking the larger value means a new distraction never shortens one in progress: with 5
        // seconds left, a new 3 keeps 5, and with 2 left it becomes 3.
        distractedTime = Math.Max(time, distractedTime);
        MomSpeech.Instance.SetRandomSpeechDistract();
    }

    /// <summary>
    /// The nTicks argument is not read; GlobalTimer's NTicks is compared directly.
    /// </summary>
    public void AdaptSpeed(long nTicks)
    {
        // Before tick 100 the speed is 700; after that it is 850 plus the score divided by 2.5, so
        // a score of 250 gives 950.
        if (GlobalTimer.Instance.NTicks < introTicks)
        {
            // Initialisation speed
            this.speed = introSpeed;
        }
        else
        {
            // The higher the integral(dist(D,M)) between the kid and the Mum, the higher her speed.
            this.speed = baseSpeed + Global.Score/2.5f;

            // The chase line replaces whatever text is shown, and only the first time after the
            // intro.
            if (!MomSpeech.Instance.GivenChaseText)
            {
                MomSpeech.Instance.Text = "Right now young man!";
                MomSpeech.Instance.LastTimeSpeech = GlobalTimer.Instance.NTicks;
                MomSpeech.Instance.GivenChaseText = true;
            }
        }
    }

    private Vector2 RepulseDirection()
    {
        for (int i = 0; i < GetSlideCount(); i++)
        {
            KinematicCollision2D collision = GetSlideCollision(i);
            GD.Print(collision.Collider.Get("name"));
            return collision.Normal;
        }
        return Vector2.Zero;
    }


    //Move towards the kid using path finding system
    private Vector2 RunToKid(float delta)
    {
        ZIndex = (int)Position.y;
        Vector2[] path = PathFinding.Instance.GetPath(Position, TestChild.Instance.Position);

        Vector2 direction;
        // path[0] is about where she stands, so she steers toward path[1]; a path with one point
        // or none leaves her standing still.
        if (path.Length > 1)
            direction = (path[1] - this.Position).Normalized();
        else
            direction = Vector2.Zero;

        // The returned velocity is the one left after sliding, and PlayAnimation then reads it.
        return this.MoveAndSlide(speed * direction);
    }


    private void PlayAnimation(Vector2 velocity)
    {
        // Same rule as the kid's: idle unless a component exceeds 100 in magnitude, with ties
        // going horizontal.
        if (Math.Max(Math.Abs(velocity.x), Math.Abs(velocity.y)) <= 100f)
        {
            momAnim.Play("Idle");
        }
        else
        {
            if (Math.Abs(velocity.x) >= Math.Abs(velocity.y))
            {
                if (velocity.x > 0)
                {
                    momAnim.Play("walk_right");
                }
                else
                {
                    momAnim.Play("walk_left");
                }
            }
            else
            {
                if (velocity.y > 0)
                    momAnim.Play("walk_down");
                else
                    momAnim.Play("walk_up");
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
                var relativeVel = collision.Remainder.Dot(collision.Normal);
                rigidbody.ApplyImpulse(collision.Position - rigidbody.Position, relativeVel * collision.Normal * PushFactor);
            }
        }
    }

    private void CheckIfOutOfRange()
    {
        // Comparing squared lengths avoids a square root: at 600 units away, 360000 exceeds 512² =
        // 262144 and the chase begins.
        if ((TestChild.Instance.Position - this.Position).LengthSquared() > StartRange*StartRange)
        {
            Global.State = Global.GameState.Fleeing;
            Global.MomWalks();
        }
    }

    private void CheckIfInCatchRange()
    {
        // With CatchRange at 128, the kid is caught when closer than 128 units, a squared distance
        // of 16384.
        if ((TestChild.Instance.Position - this.Position).LengthSquared() < CatchRange*CatchRange)
        {
            Global.GameOver();
        }
    }
}
