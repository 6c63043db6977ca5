// Stand-in for the Godot 3 engine: 2D physics with circle shapes only.
// A body's or an area's shape is its first enabled CollisionShape2D child's circle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class Shape2D : Resource
    {
    }

    public class CircleShape2D : Shape2D
    {
        public float Radius { get; set; } = 10;
    }

    public class CollisionShape2D : Node2D
    {
        public Shape2D Shape { get; set; }
        public bool Disabled { get; set; }
    }

    public class RayCast2D : Node2D
    {
        public bool Enabled { get; set; }
    }

    public class CollisionObject2D : Node2D
    {
        internal bool Circle(out Vector2 centre, out float radius)
        {
            foreach (CollisionShape2D shape in GetChildren().OfType<CollisionShape2D>())
            {
                if (!shape.Disabled && shape.Shape is CircleShape2D circle)
                {
                    centre = shape.GlobalPosition;
                    radius = circle.Radius;
                    return true;
                }
            }
            centre = Vector2.Zero;
            radius = 0;
            return false;
        }

        internal IEnumerable<PhysicsBody2D> OtherBodies() => GetTree().Root.Walk().OfType<PhysicsBody2D>().Where(body => body != this);
    }

    public class PhysicsBody2D : CollisionObject2D
    {
    }

    public class Area2D : CollisionObject2D
    {
        /// <summary>
        /// Overlaps are computed at call time from current positions, with no layers, masks or
        /// monitoring flag. Godot's list reflects the last physics step and honours masks.
        /// </summary>
        public List<PhysicsBody2D> GetOverlappingBodies()
        {
            var bodies = new List<PhysicsBody2D>();
            if (!Circle(out Vector2 centre, out float radius))
                return bodies;
            foreach (PhysicsBody2D body in OtherBodies())
                if (body.Circle(out Vector2 other, out float reach) && (other - centre).LengthSquared() < (radius + reach) * (radius + reach))
                    bodies.Add(body);
            return bodies;
        }
    }

    public class KinematicCollision2D : Object
    {
        public Object Collider { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Normal { get; set; }
        public Vector2 Remainder { get; set; }
    }

    public class KinematicBody2D : PhysicsBody2D
    {
        readonly List<KinematicCollision2D> collisions = new List<KinematicCollision2D>();

        public int GetSlideCount() => collisions.Count;
        public KinematicCollision2D GetSlideCollision(int slideIdx) => collisions[slideIdx];

        /// <summary>
        /// Moves by velocity times the physics delta, stopping at the first body in the way and
        /// sliding along it; returns the velocity left after the slides.
        /// </summary>
        public Vector2 MoveAndSlide(Vector2 linearVelocity)
        {
            collisions.Clear();
            Vector2 motion = linearVelocity * GetTree().PhysicsDelta;
            if (!Circle(out _, out _))
            {
                Position += motion;
                return linearVelocity;
            }
            for (int slide = 0; slide < 4 && motion.LengthSquared() > 0; slide++)
            {
                Circle(out Vector2 centre, out float radius);
                float first = 1;
                PhysicsBody2D hit = null;
                foreach (PhysicsBody2D body in OtherBodies())
                {
                    if (body.Circle(out Vector2 other, out float reach))
                    {
                        float time = TimeOfImpact(centre - other, motion, radius + reach);
                        if (time < first)
                        {
                            first = time;
                            hit = body;
                        }
                    }
                }
                Position += motion * first;
                if (hit == null)
                    break;
                hit.Circle(out Vector2 hitCentre, out float hitRadius);
                Vector2 normal = (centre + motion * first - hitCentre).Normalized();
                Vector2 remainder = motion * (1 - first);
                collisions.Add(new KinematicCollision2D { Collider = hit, Normal = normal, Position = hitCentre + normal * hitRadius, Remainder = remainder });
                motion = remainder - normal * remainder.Dot(normal);
                linearVelocity -= normal * linearVelocity.Dot(normal);
            }
            return linearVelocity;
        }

        // The share of motion after which two circles, offset apart and reach apart at contact,
        // touch (stopping a hair short); 1 when they never do.
        static float TimeOfImpact(Vector2 offset, Vector2 motion, float reach)
        {
            float a = motion.LengthSquared(), b = offset.Dot(motion), c = offset.LengthSquared() - reach * reach;
            if (b >= 0)
                return 1;
            if (c <= 0)
                return 0;
            float discriminant = b * b - a * c;
            if (discriminant < 0)
                return 1;
            float time = (-b - (float)Math.Sqrt(discriminant)) / a;
            return time >= 1 ? 1 : Math.Max(0, time - 0.01f / (float)Math.Sqrt(a));
        }
    }

    public class Physics2DDirectBodyState : Object
    {
        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }
    }

    public class RigidBody2D : PhysicsBody2D
    {
        public Vector2 LinearVelocity { get; set; }
        public float AngularVelocity { get; set; }
        public float Mass { get; set; } = 1;

        /// <summary>
        /// The offset is ignored, so no spin results; Godot's ApplyImpulse also adds angular
        /// velocity from an off-centre offset.
        /// </summary>
        public void ApplyImpulse(Vector2 offset, Vector2 impulse) => LinearVelocity += impulse * (1 / Mass);

        public virtual void _IntegrateForces(Physics2DDirectBodyState state) { }

        internal void Integrate(float delta)
        {
            var state = new Physics2DDirectBodyState { LinearVelocity = LinearVelocity, AngularVelocity = AngularVelocity };
            _IntegrateForces(state);
            LinearVelocity = state.LinearVelocity;
            AngularVelocity = state.AngularVelocity;
            Position += LinearVelocity * delta;
            // No gravity is applied, and velocity loses a delta share of itself each frame. Godot
            // adds project gravity to a rigid body and damps by its linear damp setting.
            LinearVelocity *= 1 - delta;
        }
    }
}
