// Stand-in for the Godot 3 engine: values, objects, nodes, the scene tree, input and timers.
// Only what the game's scripts call, plus what the host (example/) uses to run them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot
{
    public struct Vector2
    {
        public float x, y;
        public static readonly Vector2 Zero = new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Any index other than 0 gives y here; Godot's Vector2 indexer takes only 0 and 1 and
        /// throws for other indices.
        /// </summary>
        public float this[int index] => index == 0 ? x : y;
        public float LengthSquared() => x * x + y * y;
        public float DistanceTo(Vector2 to) => (float)Math.Sqrt((to - this).LengthSquared());
        public float Dot(Vector2 with) => x * with.x + y * with.y;

        public Vector2 Normalized()
        {
            float length = (float)Math.Sqrt(LengthSquared());
            return length == 0 ? this : this * (1 / length);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 v, float s) => new Vector2(v.x * s, v.y * s);
        public static Vector2 operator *(float s, Vector2 v) => v * s;
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);
    }

    public struct Rect2
    {
        public Vector2 Position, Size;

        public Rect2(float x, float y, float width, float height)
        {
            Position = new Vector2(x, y);
            Size = new Vector2(width, height);
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public static class GD
    {
        public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
    }

    public class Object
    {
        readonly List<(string signal, Object target, string method)> connections = new List<(string, Object, string)>();

        /// <summary>
        /// Each call adds an entry, so connecting the same signal, target and method twice makes
        /// the method run twice per emit; Godot refuses an existing connection with an error.
        /// </summary>
        public void Connect(string signal, Object target, string method) => connections.Add((signal, target, method));

        public void EmitSignal(string signal, params object[] args)
        {
            foreach (var c in connections.Where(c => c.signal == signal).ToList())
                c.target.GetType().GetMethod(c.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(c.target, args);
        }

        /// <summary>
        /// A field or property of that name in any case and visibility, as a scene sets exported values.
        /// </summary>
        public object Get(string property)
        {
            MemberInfo member = Member(property);
            return member is FieldInfo field ? field.GetValue(this) : (member as PropertyInfo)?.GetValue(this);
        }

        public void Set(string property, object value)
        {
            MemberInfo member = Member(property);
            if (member is FieldInfo field)
                field.SetValue(this, value);
            else
                (member as PropertyInfo)?.SetValue(this, value);
        }

        MemberInfo Member(string name)
        {
            // IgnoreCase lets "speed" match a member named Speed, while Godot's Get and Set match
            // property names exactly.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly;
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                MemberInfo member = (MemberInfo)type.GetField(name, flags) ?? type.GetProperty(name, flags);
                if (member != null)
                    return member;
            }
            return null;
        }
    }

    public class Node : Object
    {
        public enum PauseModeEnum { Inherit, Stop, Process }

        public string Name { get; set; }
        public PauseModeEnum PauseMode { get; set; }
        internal readonly List<Node> children = new List<Node>();
        Node parent;
        internal SceneTree tree;

        public Node()
        {
            Name = GetType().Name;
        }

        public virtual void _Ready() { }
        public virtual void _Process(float delta) { }
        public virtual void _PhysicsProcess(float delta) { }

        /// <summary>
        /// There is no check for a node that already has a parent or for a sibling with the same
        /// name. Godot reports the first as an error and renames the second.
        /// </summary>
        public void AddChild(Node node)
        {
            node.parent = this;
            children.Add(node);
            if (tree != null)
                node.Enter(tree);
        }

        // Entering the tree readies the children first, siblings in order, then the node itself.
        void Enter(SceneTree sceneTree)
        {
            tree = sceneTree;
            foreach (Node child in children.ToList())
                child.Enter(sceneTree);
            _Ready();
        }

        public List<Node> GetChildren() => children.ToList();
        public Node GetParent() => parent;
        public SceneTree GetTree() => tree;

        /// <summary>
        /// Paths only go down through child names here, and a node of another type gives null.
        /// Godot also takes ".." and absolute paths, and its generic GetNode throws on a wrong
        /// type.
        /// </summary>
        public T GetNode<T>(string path) where T : class
        {
            Node node = this;
            foreach (string name in path.Split('/'))
                node = node?.children.Find(child => child.Name == name);
            return node as T;
        }

        internal IEnumerable<Node> Walk() => children.SelectMany(child => child.Walk()).Prepend(this);

        // While paused, a node runs only where the nearest set pause mode up the tree is Process.
        internal bool CanProcess()
        {
            if (!tree.Paused)
                return true;
            for (Node node = this; node != null; node = node.parent)
                if (node.PauseMode != PauseModeEnum.Inherit)
                    return node.PauseMode == PauseModeEnum.Process;
            return false;
        }
    }

    /// <summary>
    /// No .tscn is read: the host gives each scene path a function that builds its node tree.
    /// </summary>
    public class SceneTree : Object
    {
        public Node Root { get; } = new Node { Name = "root" };
        public Node CurrentScene { get; private set; }
        public bool Paused { get; set; }
        internal float PhysicsDelta;
        readonly Dictionary<string, Func<Node>> scenes;
        string currentPath, pendingPath;

        public SceneTree(Dictionary<string, Func<Node>> scenes)
        {
            this.scenes = scenes;
            Root.tree = this;
        }

        public void ChangeScene(string path) => pendingPath = path;
        public void ReloadCurrentScene() => pendingPath = currentPath;

        /// <summary>
        /// One frame: physics, then idle, then the pending scene change; 'just pressed' input expires.
        /// </summary>
        public void Step(float delta)
        {
            PhysicsDelta = delta;
            foreach (Node node in Active())
                node._PhysicsProcess(delta);
            foreach (RigidBody2D body in Active().OfType<RigidBody2D>())
                body.Integrate(delta);
            foreach (Timer timer in Active().OfType<Timer>())
                timer.Advance(delta);
            foreach (Node node in Active())
                node._Process(delta);
            if (pendingPath != null)
            {
                if (CurrentScene != null)
                    Root.children.Remove(CurrentScene);
                currentPath = pendingPath;
                pendingPath = null;
                CurrentScene = scenes[currentPath]();
                Root.AddChild(CurrentScene);
            }
            Input.EndFrame();
        }

        List<Node> Active() => Root.Walk().Where(node => node.CanProcess()).ToList();
    }

    public static class Input
    {
        static readonly HashSet<string> pressed = new HashSet<string>(), justPressed = new HashSet<string>();

        public static bool IsActionPressed(string action) => pressed.Contains(action);
        public static bool IsActionJustPressed(string action) => justPressed.Contains(action);
        public static void ActionRelease(string action) => pressed.Remove(action);

        public static void ActionPress(string action)
        {
            if (pressed.Add(action))
                justPressed.Add(action);
        }

        internal static void EndFrame() => justPressed.Clear();
    }

    public class Timer : Node
    {
        public float WaitTime { get; set; } = 1;
        public bool OneShot { get; set; }
        bool running;
        float elapsed;

        public void Start(float timeSec = -1)
        {
            if (timeSec > 0)
                WaitTime = timeSec;
            running = true;
            elapsed = 0;
        }

        internal void Advance(float delta)
        {
            if (!running)
                return;
            elapsed += delta;
            while (running && elapsed >= WaitTime)
            {
                elapsed -= WaitTime;
                running = !OneShot;
                EmitSignal("timeout");
            }
        }
    }
}
