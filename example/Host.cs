// The engine's part, done for the Godot 3 stand-in: it builds the game's two scenes in code,
// autoloads Global, runs frames at 60 a second with the typed keys held, and tells what the game
// shows. Art and sound are blank placeholders; a sample's ResourcePath names it.
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

public class Host
{
    /// <summary>
    /// These paths are keys into the SceneTree's builder map; no file is read for them.
    /// </summary>
    public const string StartScenePath = "res://Scenes/StartScene.tscn";
    public const string SupermarketPath = "res://Scenes/Supermarket.tscn";

    /// <summary>
    /// Typed words become input actions. An unknown word throws KeyNotFoundException from the
    /// lookup in Run before any key is pressed, and Program catches that.
    /// </summary>
    static readonly Dictionary<string, string> Actions = new Dictionary<string, string>
    {
        ["left"] = "ui_left", ["right"] = "ui_right", ["up"] = "ui_up", ["down"] = "ui_down", ["space"] = "ui_accept"
    };

    public readonly SceneTree Tree;
    /// <summary>
    /// Counts Step calls, including the one in the constructor, so a new Host reports frame 1.
    /// </summary>
    public long Frame;
    /// <summary>
    /// The number of frames in a row the child's animation has started with "walk"; it drives the
    /// footstep cadence in Step.
    /// </summary>
    int walkFrames;
    /// <summary>
    /// Whether the previous Step's move ended with a slide against the cart, so the impact sound
    /// plays only on the frame that contact begins.
    /// </summary>
    bool touchingCart;

    public Host()
    {
        // A builder runs each time its path becomes current, so ChangeScene or ReloadCurrentScene
        // always gets a new node tree.
        Tree = new SceneTree(new Dictionary<string, Func<Node>> { [StartScenePath] = BuildStartScene, [SupermarketPath] = BuildSupermarket });
        var global = new Global { Name = "Global" };
        Add(global, "GameOverSound", new AudioStreamPlayer { Stream = Sample("GameOver") });
        // Root is already in the tree, so Global is readied here, before any scene exists. It
        // stays a sibling of every scene, reachable from the root as "Global/GameOverSound".
        Tree.Root.AddChild(global);
        // ChangeScene only records the path; the start scene is built at the end of the next
        // Tree.Step.
        Tree.ChangeScene(StartScenePath);
        // Without this frame CurrentScene would stay null and Status would throw.
        Step();
    }

    /// <summary>
    /// Holds the keys ("wait" for none; several joined with +) for that many frames.
    /// </summary>
    public void Run(string keys, int frames)
    {
        // "wait" holds nothing, and "left+up" becomes ui_left and ui_up.
        string[] actions = keys == "wait" ? new string[0] : keys.Split('+').Select(key => Actions[key]).ToArray();
        // Keys are pressed once before the frames, so IsActionJustPressed is true only in the
        // first frame, because Input.EndFrame clears it after each Step.
        foreach (string action in actions)
            Input.ActionPress(action);
        for (int i = 0; i < frames; i++)
            Step();
        // Releasing afterwards means the next Run starts with nothing held, and the same key
        // counts as just pressed again.
        foreach (string action in actions)
            Input.ActionRelease(action);
    }

    public void Step()
    {
        Tree.Step(1f / 60);
        Frame++;
        // This is null when the current scene has no child named TestChild, as with the start
        // scene built here, because the stub's GetNode returns null for a missing name.
        var child = Tree.CurrentScene.GetNode<TestChild>("TestChild");
        // Nothing below runs on the start screen or while paused. Otherwise walkFrames counts
        // walking frames from 0, so a footstep plays on the 1st, 16th, 31st and later frames of a
        // walk, and any animation not starting with "walk" resets the count.
        if (child == null || Tree.Paused)
            return;
        // The walk animations' call track: a footstep every 15 frames of walking.
        if (!child.GetNode<AnimationPlayer>("AnimationPlayer").CurrentAnimation.StartsWith("walk"))
            walkFrames = 0;
        else if (walkFrames++ % 15 == 0)
            child.GetNode<Footsteps>("Footsteps").PlayFootsteps();
        // The cart's contact: an impact sound when the child's move runs into it.
        var cart = Enumerable.Range(0, child.GetSlideCount()).Select(i => child.GetSlideCollision(i).Collider).OfType<ShoppingCart>().FirstOrDefault();
        // The slide collisions come from the child's last MoveAndSlide in this frame. Pushing
        // against the cart frame after frame sounds only once, until contact breaks.
        if (cart != null && !touchingCart)
            cart.GetNode<Random_shoppingcart_impact>("Random_shoppingcart_impact").PlayRandomSound();
        touchingCart = cart != null;
    }

    public string Status()
    {
        string status = $"frame {Frame} | {Tree.CurrentScene.Name}";
        if (Tree.CurrentScene.Name != "Supermarket")
            return status;
        string caught = GUI.Caught.Visible ? CaughtLabel.Instance.Text.Replace("\n", " ") : "no";
        // The steam width is printed rounded to whole pixels, and line breaks in the speech and
        // the caught text are flattened to keep the status on one line.
        return status + $" | child {Show(TestChild.Instance)} | mom {Show(TestMom.Instance)} {Global.State} | {ScoreCounter.Instance.Text}"
            + $" | says \"{MomSpeech.Instance.Text.Replace("\n", " ")}\" | steam {GUI.Anger.GetNode<Steam>("RightSteam").RegionRect.Size.x:0} px"
            + $" | caught: {caught} | {(Tree.Paused ? "paused" : "running")}";
    }

    static string Show(KinematicBody2D body) => $"({body.Position.x:0}, {body.Position.y:0}) {body.GetNode<AnimationPlayer>("AnimationPlayer").CurrentAnimation}";

    static Node BuildStartScene() => new StartScene { Name = "StartScene" };

    // A floor of 16 x 10 cells of 64 px with a wall down column 8 from the top to row 6.
    static Node BuildSupermarket()
    {
        var level = new Node2D { Name = "Supermarket" };
        // Set finds the member by name, in any case, on GlobalTimer or a base type. At 0.1 s
        // against 1/60 s frames this comes to roughly every sixth frame.
        Add(level, "GlobalTimer", new GlobalTimer()).Set("WaitTime", 0.1f);

        var gui = Add(level, "GUI", new GUI());
        // GetNode matches children by Name, so these names form the path
        // "GUI/Top/Pin/AngerBar/RightSteam" that the tests and Status rely on.
        var bar = Add(Add(Add(gui, "Top", new Control()), "Pin", new Control()), "AngerBar", new AngerBar());
        Add(bar, "LeftSteam", new Steam()).Set("flip", true);
        Add(bar, "RightSteam", new Steam());
        // Process keeps this subtree running while the tree is paused (see Node.CanProcess), so
        // the caught screen still sees space.
        Add(Add(gui, "CaughtScreen", new CaughtScreen { PauseMode = Node.PauseModeEnum.Process }), "CaughtLabel", new CaughtLabel());
        Add(gui, "ScoreCounter", new ScoreCounter { Text = "Score = 0" });
        Add(gui, "MomSpeech", new MomSpeech());

        var tiles = new TileSet();
        // Ids 0, 1 and 2 follow this order. Id 1 is never placed by this builder, so the blocked
        // cells the tests read are written at run time.
        string[] names = { "[Floor]", "[Floor] Blocked", "Wall" };
        for (int id = 0; id < names.Length; id++)
        {
            tiles.CreateTile(id);
            tiles.TileSetName(id, names[id]);
        }
        // Only id 0 gets a navigation polygon, so GetSimplePath crosses "[Floor]" cells only,
        // apart from its target cell.
        tiles.TileSetNavigationPolygon(0, new NavigationPolygon());
        var map = Add(Add(level, "PathFinding", new PathFinding()), "Tiles", new TileMap { TileSet = tiles });
        // The map is 16 x 10 cells, 1024 x 640 px. Cells (8, 0) to (8, 6), world x 512 to 575 and
        // y 0 to 447, are wall id 2.
        for (int x = 0; x < 16; x++)
            for (int y = 0; y < 10; y++)
                map.SetCell(x, y, x == 8 && y < 7 ? 2 : 0);

        // At (160, 544) the cart stands in cell (2, 8), with a radius-24 circle.
        var cart = Add(level, "ShoppingCart", new ShoppingCart(), 160, 544);
        cart.Set("IsLeft", false);
        Circle(cart, 24);
        Add(cart, "Position", new Position2D());
        Add(cart, "ShoppingCart_rolling", new ShoppingCart_rolling { Stream = Sample("CartRolling") });
        Add(cart, "Random_shoppingcart_impact", new Random_shoppingcart_impact()).Set("sounds", Samples("CartImpact", 2));

        // At (800, 224) the obstacle is in cell (12, 3). OnFallen lies 64 px right, in cell (13,
        // 3).
        var obstacle = Add(level, "StateObstacle", new StateObstacle(), 800, 224);
        Add(obstacle, "OnSprite", new Sprite());
        Add(obstacle, "OffSprite", new Sprite());
        // The stub's body shape is the first enabled CollisionShape2D child, so whichever of
        // OnCollision and OffCollision is enabled decides the obstacle's circle, with OnCollision
        // first if both are.
        Circle(obstacle, 24, "OnCollision");
        Circle(obstacle, 24, "OffCollision");
        Circle(Add(obstacle, "Activation", new Area2D()), 96);
        Add(obstacle, "Debris_sound", new RandomPlayer()).Set("sounds", Samples("Debris", 3));
        Add(obstacle, "OnFallen", new Position2D(), 64, 0);
        Add(obstacle, "OffStanding", new Position2D());

        var passerby = Add(level, "Passerby", new Passerby(), 416, 480);
        passerby.Set("DistractTime", 2f);
        passerby.Set("ForgetTime", 5f);
        Circle(passerby, 16);
        Circle(Add(passerby, "SpeakRange", new Area2D()), 96);

        // The mom starts in cell (1, 1) and the child in cell (4, 1), both left of the wall
        // column.
        var mom = Add(level, "TestMom", new TestMom(), 96, 96);
        mom.Set("speed", 700f);
        mom.Set("PushFactor", 5f);
        Circle(mom, 16);
        Add(mom, "AnimationPlayer", new AnimationPlayer());
        Add(mom, "Calls_Mom", new Calls_Mom()).Set("sounds", Samples("MomCall", 3));

        var child = Add(level, "TestChild", new TestChild(), 288, 96);
        child.Set("speed", 800f);
        child.Set("PushFactor", 5f);
        Circle(child, 16);
        Add(child, "AnimationPlayer", new AnimationPlayer());
        Add(child, "Footsteps", new Footsteps()).Set("sounds", Samples("Footstep", 4));
        return level;
    }

    /// <summary>
    /// x and y apply only to Node2D nodes. During a build the level is detached, so every _Ready in
    /// it runs later, when SceneTree.Step adds the level to Root, children before parents.
    /// </summary>
    static T Add<T>(Node parent, string name, T node, float x = 0, float y = 0) where T : Node
    {
        node.Name = name;
        if (node is Node2D node2D)
            node2D.Position = new Vector2(x, y);
        parent.AddChild(node);
        return node;
    }

    static void Circle(Node body, float radius, string name = "CollisionShape2D") =>
        Add(body, name, new CollisionShape2D { Shape = new CircleShape2D { Radius = radius } });

    static AudioStreamSample Sample(string name) => new AudioStreamSample { ResourcePath = $"res://Sounds/{name}.wav" };

    /// <summary>
    /// Numbering starts at 1, so Samples("Footstep", 4) gives Footstep1 to Footstep4.
    /// </summary>
    static AudioStreamSample[] Samples(string name, int count) => Enumerable.Range(1, count).Select(i => Sample(name + i)).ToArray();
}
