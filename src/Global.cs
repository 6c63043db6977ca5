/*
 * Holds the game state, score and random generator shared by the other scripts, and runs the
 * start, restart and game-over transitions. Start resets ticks, state and score and schedules one
 * navigation refresh for the next frame. GameOver pauses the tree and shows the caught screen, and
 * Restart unpauses and reloads the scene.
 */
using Godot;

public class Global : Node
{
    private static Global instance;
    public static GameState State = GameState.Calm;
    private bool lateReset = false;
    public static float Score = 0;


    public static System.Random RNG = new System.Random();

    public override void _Ready()
    {
        instance = this;
        
    }

    public override void _Process(float delta)
    {
        // Runs once after each Start, a frame late, so obstacles that added themselves to
        // PathFinding in their _Ready are already in its list.
        if(!lateReset)
        {
            lateReset = true;
            PathFinding.Instance?.Refresh();
        }
    }

    public static void Start()
    {
        GlobalTimer.Instance.NTicks = 0L;
        State = GameState.Calm;
        Score = 0f;
        GUI.Instance.Setup();
        instance.lateReset = false;
        GlobalTimer.Instance.NTicks = 0L;
    }

    public static void Restart()
    {
        // GameOver leaves the tree paused, so it is unpaused before the reload.
        instance.GetTree().Paused = false;
        instance.GetTree().ReloadCurrentScene();
        Start();
    }

    public static void GameOver()
    {
        instance.GetTree().Paused = true;
        State = GameState.Caught;
        GUI.Caught.GameOver();
        instance.GetNode<AudioStreamPlayer>("GameOverSound").Play();
    }

    public static void MomWalks()
    {
        MomSpeech.Instance.Text = "Come back here!";
        MomSpeech.Instance.LastTimeSpeech = GlobalTimer.Instance.NTicks;
        // Start(-1) keeps the timer's configured wait time.
        GlobalTimer.Instance.Start(-1);
    }

    public enum GameState
    {
        Calm,
        Fleeing,
        Caught
    }
}
