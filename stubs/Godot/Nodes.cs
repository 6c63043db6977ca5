// Stand-in for the Godot 3 engine: canvas items, labels, sprites, animation and sound.
// Nothing is drawn; a sound that plays prints one line naming its player and stream.
namespace Godot
{
    public class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;
        public void Show() => Visible = true;
        public void Hide() => Visible = false;
    }

    public class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public int ZIndex { get; set; }
        public Vector2 GlobalPosition => Position + (GetParent() is Node2D parent ? parent.GlobalPosition : Vector2.Zero);
    }

    public class Control : CanvasItem
    {
    }

    public class Label : Control
    {
        public string Text { get; set; } = "";
    }

    public class RichTextLabel : Control
    {
        public string Text { get; set; } = "";
    }

    public class CanvasLayer : Node
    {
    }

    public class Sprite : Node2D
    {
        public Rect2 RegionRect { get; set; }
    }

    public class Position2D : Node2D
    {
    }

    public class AnimationPlayer : Node
    {
        public string CurrentAnimation { get; private set; } = "";
        public void Play(string name) => CurrentAnimation = name;
    }

    public class Resource : Object
    {
        public string ResourcePath { get; set; }
    }

    public class AudioStream : Resource
    {
    }

    public class AudioStreamSample : AudioStream
    {
    }

    public class AudioStreamPlayer : Node
    {
        public AudioStream Stream { get; set; }
        public bool Playing { get; private set; }

        public void Play()
        {
            // Playing stays true until Stop because no stream ever ends here; Godot clears it and
            // emits finished when a non-looping stream runs out.
            Playing = true;
            GD.Print("sound ", Name, ": ", Stream?.ResourcePath);
        }

        public void Stop() => Playing = false;
    }

    public class AudioStreamPlayer2D : Node2D
    {
        public AudioStream Stream { get; set; }
        public bool Playing { get; private set; }

        public void Play()
        {
            Playing = true;
            GD.Print("sound ", Name, ": ", Stream?.ResourcePath);
        }

        public void Stop() => Playing = false;
    }
}
