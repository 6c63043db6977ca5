/*
 * Drives the game through Host one frame at a time and checks it through the scripts' static
 * Instance fields, Global's static state and the tile names held by PathFinding's map. Each test
 * builds its own new Host, and most get one through Level. Level presses space on the start
 * screen, so the supermarket is built at the end of that frame, then runs one more frame.
 * StartChase moves the child by setting Position directly, skipping MoveAndSlide, then runs one
 * frame so the game can react. Node and Tile resolve node paths and world points against the level
 * that is loaded at the time.
 */
using System.Linq;
using Godot;
using Xunit;

// One class, so the tests run one at a time: the game keeps static state.
public class GameTests
{
    static Host Level()
    {
        var host = new Host();
        // The space press changes the scene at the end of this frame, so the supermarket is
        // current afterwards.
        host.Run("space", 1);
        // Global refreshes the tiles on the frame after the level starts.
        host.Run("wait", 1);
        return host;
    }

    /// <summary>
    /// A point outside the map reads cell -1, which this TileSet names "".
    /// </summary>
    static string Tile(float x, float y)
    {
        TileMap map = PathFinding.Instance.Map;
        Vector2 cell = map.WorldToMap(new Vector2(x, y));
        return map.TileSet.TileGetName(map.GetCell((int)cell.x, (int)cell.y));
    }

    /// <summary>
    /// Paths are relative to the level node, such as "ShoppingCart" or
    /// "GUI/Top/Pin/AngerBar/LeftSteam".
    /// </summary>
    static T Node<T>(string path) where T : class => TestChild.Instance.GetParent().GetNode<T>(path);

    static void StartChase(Host host, Vector2 childPosition)
    {
        TestChild.Instance.Position = childPosition;
        host.Run("wait", 1);
    }

    [Fact]
    public void SpaceOnTheStartScreenLoadsTheLevelAndThenNothingMore()
    {
        var host = new Host();
        Assert.Equal("StartScene", host.Tree.CurrentScene.Name);
        host.Run("space", 1);
        Node level = host.Tree.CurrentScene;
        Assert.Equal("Supermarket", level.Name);

        // Holding or pressing space again: no new load, and no restart while the caught screen is hidden.
        host.Run("space", 30);
        // After the 30-frame hold is released, this press is just-pressed again, yet neither a
        // second load nor a restart happens.
        host.Run("space", 1);
        Assert.Same(level, host.Tree.CurrentScene);
        Assert.False(GUI.Caught.Visible);
    }

    [Fact]
    public void ArrowKeysWalkTheChildAtItsSpeedWithFootsteps()
    {
        var host = Level();
        TestChild child = TestChild.Instance;
        var anim = child.GetNode<AnimationPlayer>("AnimationPlayer");
        foreach (var (key, step, animation) in new[] { ("right", new Vector2(40, 0), "walk_right"), ("down", new Vector2(0, 40), "walk_down"),
            ("left", new Vector2(-40, 0), "walk_left"), ("up", new Vector2(0, -40), "walk_up") })
        {
            Vector2 from = child.Position;
            host.Run(key, 3);
            // At speed 800 for 3 frames of 1/60 s, the child covers 800 × 3 / 60 = 40 px on open
            // floor.
            Assert.True((child.Position - from - step).LengthSquared() < 0.01f, key);
            Assert.Equal(animation, anim.CurrentAnimation);
        }
        var footsteps = child.GetNode<Footsteps>("Footsteps");
        Assert.True(footsteps.Playing);
        Assert.StartsWith("res://Sounds/Footstep", ((Resource)footsteps.Stream).ResourcePath);

        host.Run("wait", 1);
        // One frame with no key held is enough to switch to Idle.
        Assert.Equal("Idle", anim.CurrentAnimation);
    }

    [Fact]
    public void TheChildPushesTheCartOnlyToItsOwnSide()
    {
        var host = Level();
        var cart = Node<ShoppingCart>("ShoppingCart");
        Assert.Equal("[Floor] Blocked", Tile(160, 544));

        // From its right, pushing it left: the cart is not a left cart and does not move.
        TestChild.Instance.Position = new Vector2(230, 544);
        // From x 230 the gap to the cart's edge is 230 − 160 − (16 + 24) = 30 px, closed within 3
        // frames at about 13.3 px a frame. The remaining frames push without moving the cart.
        host.Run("left", 10);
        Assert.Equal(new Vector2(160, 544), cart.Position);
        Assert.False(cart.GetNode<ShoppingCart_rolling>("ShoppingCart_rolling").Playing);

        // From x 100 the gap is 20 px, so contact begins in the second frame, and Host.Step plays
        // the impact on that frame.
        TestChild.Instance.Position = new Vector2(100, 544);
        host.Run("right", 10);
        Assert.True(cart.GetNode<Random_shoppingcart_impact>("Random_shoppingcart_impact").Playing);
        var rolling = cart.GetNode<ShoppingCart_rolling>("ShoppingCart_rolling");
        Assert.True(rolling.Playing);
        // The loop steps up to 600 frames, 10 s, waiting for the rolling sound's Stop.
        for (int frames = 0; rolling.Playing && frames < 600; frames++)
            host.Step();
        Assert.False(rolling.Playing);
        // x > 192 means the cart's centre left column 2, which spans 128 to 191, so its blocked
        // mark must move with it.
        Assert.True(cart.Position.x > 192);
        Assert.Equal(544, cart.Position.y);
        Assert.Equal("[Floor] Blocked", Tile(cart.Position.x, 544));
        Assert.Equal("[Floor]", Tile(160, 544));
    }

    [Fact]
    public void SpaceKnocksOverTheObstacleOnlyNextToIt()
    {
        var host = Level();
        var obstacle = Node<StateObstacle>("StateObstacle");
        Assert.Equal("[Floor] Blocked", Tile(800, 224));
        Assert.Equal("[Floor]", Tile(864, 224));

        // The child is still at its start (288, 96), far from the obstacle, so space does nothing.
        host.Run("space", 1);
        Assert.False(obstacle.IsOn);
        Assert.False(obstacle.GetNode<RandomPlayer>("Debris_sound").Playing);

        // At x 720 the child is 80 px from the obstacle's centre, inside the radius-96 Activation
        // circle plus the child's 16. Pressing through Input makes the action just-pressed for
        // this one Step.
        TestChild.Instance.Position = new Vector2(720, 224);
        Input.ActionPress("ui_accept");
        host.Step();
        Assert.True(obstacle.IsOn);
        Assert.True(obstacle.GetNode<Sprite>("OnSprite").Visible);
        Assert.False(obstacle.GetNode<Sprite>("OffSprite").Visible);
        Assert.False(obstacle.GetNode<CollisionShape2D>("OnCollision").Disabled);
        Assert.True(obstacle.GetNode<CollisionShape2D>("OffCollision").Disabled);
        Assert.True(obstacle.GetNode<RandomPlayer>("Debris_sound").Playing);
        // Stopping by hand matters because stub sounds never end on their own. The held key then
        // must not knock the obstacle again over 5 frames.
        obstacle.GetNode<RandomPlayer>("Debris_sound").Stop();
        host.Run("wait", 5);
        Input.ActionRelease("ui_accept");
        Assert.False(obstacle.GetNode<RandomPlayer>("Debris_sound").Playing);
        Assert.Equal("[Floor]", Tile(800, 224));
        // Knocking the obstacle over moves the blocked mark from cell (12, 3) to OnFallen's cell
        // (13, 3).
        Assert.Equal("[Floor] Blocked", Tile(864, 224));
    }

    [Fact]
    public void TheMomWaitsThenChasesTheChildRoundTheWallAndCallsHim()
    {
        var host = Level();
        TestMom mom = TestMom.Instance;
        // 301 frames is just over 5 s, through which the mom stays put while the state is Calm.
        host.Run("wait", 301);
        Assert.Equal(Global.GameState.Calm, Global.State);
        Assert.Equal(new Vector2(96, 96), mom.Position);
        Assert.True(mom.GetNode<Calls_Mom>("Calls_Mom").Playing);

        // (688, 96) lies in cell (10, 1), right of the wall, so the mom's route must go below row
        // 6.
        StartChase(host, new Vector2(688, 96));
        Assert.Equal(Global.GameState.Fleeing, Global.State);
        Assert.Equal("Come back here!", MomSpeech.Instance.Text);
        int frames = 0;
        for (; Global.State == Global.GameState.Fleeing && frames < 1200; frames++)
        {
            host.Step();
            // Every frame of the chase, the mom's centre must sit on a walkable "[Floor]" cell.
            Assert.Equal("[Floor]", Tile(mom.Position.x, mom.Position.y));
        }
        Assert.Equal(Global.GameState.Caught, Global.State);
        // The wall from the top to row 6 sends her below it.
        Assert.True(frames > 60);
        Assert.Equal((float)TestMom.introSpeed, mom.Get("speed"));
    }

    [Fact]
    public void TheMomIsSlowForTheIntroThenFasterWithTheScore()
    {
        StartChase(Level(), new Vector2(5000, 5000));
        // Tick is called directly, without stepping a frame.
        GlobalTimer.Instance.NTicks = 98;
        GlobalTimer.Instance.Tick();
        Assert.Equal((float)TestMom.introSpeed, TestMom.Instance.Get("speed"));
        Assert.NotEqual("Right now young man!", MomSpeech.Instance.Text);

        Global.Score = 250;
        GlobalTimer.Instance.Tick();
        // With Score 250 the expected speed is baseSpeed + 250 / 2.5 = baseSpeed + 100.
        Assert.Equal(TestMom.baseSpeed + Global.Score / 2.5f, TestMom.Instance.Get("speed"));
        Assert.Equal("Right now young man!", MomSpeech.Instance.Text);
        MomSpeech.Instance.Text = "";
        GlobalTimer.Instance.Tick();
        // A later tick must not repeat the line once it has been cleared.
        Assert.Equal("", MomSpeech.Instance.Text);
    }

    [Fact]
    public void APasserbyHoldsTheMomOnceUntilSheIsForgotten()
    {
        var host = Level();
        TestMom mom = TestMom.Instance;
        Assert.Equal("[Floor] Blocked", Tile(416, 480));
        StartChase(host, new Vector2(960, 600));

        // (352, 416) is 64 px off the passerby on both axes, about 90.5 px away, inside SpeakRange
        // 96 plus the mom's 16.
        mom.Position = new Vector2(352, 416);
        host.Run("wait", 1);
        Assert.Contains(MomSpeech.Instance.Text, MomSpeech.SentenceDistract);
        host.Run("wait", 110);
        Assert.Equal(new Vector2(352, 416), mom.Position);
        host.Run("wait", 20);
        // With DistractTime 2 s, or 120 frames, she is still held after 111 frames and moving
        // after 131.
        Assert.NotEqual(new Vector2(352, 416), mom.Position);

        // Back in range before ForgetTime: she is not held again.
        mom.Position = new Vector2(352, 416);
        host.Run("wait", 1);
        Assert.True(mom.distractedTime <= 0);
        Assert.NotEqual(new Vector2(352, 416), mom.Position);
    }

    [Fact]
    public void ScoreGrowsWithDistanceAndTheSteamWidensToItsCap()
    {
        var host = Level();
        StartChase(host, new Vector2(5000, 5000));
        for (int tick = 0; tick < 3; tick++)
        {
            float score = Global.Score;
            long ticks = GlobalTimer.Instance.NTicks;
            // Steps at most 10 frames, waiting for the next tick of the 0.1 s timer.
            for (int frames = 0; frames < 10 && GlobalTimer.Instance.NTicks == ticks; frames++)
                host.Step();
            // Each tick adds coef times the child–mom distance, checked to 3 decimal places.
            Assert.Equal(score + GlobalTimer.Instance.coef * TestChild.Instance.Position.DistanceTo(TestMom.Instance.Position), Global.Score, 3);
        }
        Assert.Equal($"Score = {(int)Global.Score}", ScoreCounter.Instance.Text);
        var left = Node<Steam>("GUI/Top/Pin/AngerBar/LeftSteam");
        var right = Node<Steam>("GUI/Top/Pin/AngerBar/RightSteam");
        // The steam width is Score / 500 × 384; at Score 1000 it is capped at 384.
        Assert.Equal(Global.Score / 500 * 384, right.RegionRect.Size.x, 3);
        Assert.Equal(right.RegionRect.Size.x, left.RegionRect.Size.x);
        // The left steam mirrors the right one about the bar's centre.
        Assert.Equal(-right.Position.x, left.Position.x);

        Global.Score = 1000;
        host.Run("wait", 1);
        Assert.Equal(384, right.RegionRect.Size.x);
    }

    [Fact]
    public void TheMomAsksForAShoppingItemAndLinesClearAfter40Ticks()
    {
        var host = Level();
        string[] questions = MomSpeech.ShoppingList.Select((item, i) => $"Where {(MomSpeech.ShoppingListIsPlural[i] ? "are" : "is")} the {item}?").ToArray();
        Assert.Contains(MomSpeech.Instance.Text, questions);

        StartChase(host, new Vector2(5000, 5000));
        // The loop stops one tick before DurationSpeech, when the chase line must still be
        // showing. The next loop's last tick clears it.
        for (int frames = 0; frames < 300 && GlobalTimer.Instance.NTicks < MomSpeech.DurationSpeech - 1; frames++)
            host.Step();
        Assert.Equal("Come back here!", MomSpeech.Instance.Text);
        for (int frames = 0; frames < 10 && GlobalTimer.Instance.NTicks < MomSpeech.DurationSpeech; frames++)
            host.Step();
        Assert.Equal("", MomSpeech.Instance.Text);
    }

    [Fact]
    public void CaughtPausesTheGameAndSpaceStartsAFreshLevel()
    {
        var host = Level();
        StartChase(host, new Vector2(688, 96));
        host.Run("wait", 12);
        // The mom is placed 88 px left of the child at (688, 96), close enough for the next frame
        // to catch him.
        TestMom.Instance.Position = new Vector2(600, 96);
        host.Run("wait", 1);
        Assert.True(Global.Score > 0);
        Vector2 caughtAt = TestMom.Instance.Position;
        Assert.True(host.Tree.Paused);
        Assert.Equal(Global.GameState.Caught, Global.State);
        Assert.True(GUI.Caught.Visible);
        Assert.Contains(CaughtLabel.Instance.Text, CaughtLabel.DefeatSentences.Select(line => line + "\nPress Space to restart."));
        Node level = host.Tree.CurrentScene;
        Assert.True(level.GetParent().GetNode<AudioStreamPlayer>("Global/GameOverSound").Playing);

        host.Run("wait", 30);
        // While paused, 30 frames leave the mom where she caught the child.
        Assert.Equal(caughtAt, TestMom.Instance.Position);

        // Space reaches the caught screen because its pause mode is Process; the extra frame lets
        // the reloaded level run once.
        host.Run("space", 1);
        host.Run("wait", 1);
        Assert.NotSame(level, host.Tree.CurrentScene);
        Assert.False(host.Tree.Paused);
        Assert.False(GUI.Caught.Visible);
        Assert.Equal(0, Global.Score);
        Assert.Equal(Global.GameState.Calm, Global.State);
        Assert.Equal(new Vector2(96, 96), TestMom.Instance.Position);
        // The fresh level's obstacle is standing again, so its own cell (12, 3) is blocked.
        Assert.Equal("[Floor] Blocked", Tile(800, 224));
    }
}
