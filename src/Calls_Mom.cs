/*
 * Plays a randomly chosen call from the exported sounds, first after five seconds and then every
 * three to five seconds.
 */
using Godot;

public class Calls_Mom : AudioStreamPlayer2D
{
    [Export]
    public AudioStreamSample[] sounds;
     
    int listLength;
    int soundToPlay = 0;


    int timeToWait = 5;
    float time = 0;

    public override void _Ready()
    {
        listLength = sounds.Length;
    }

    public override void _Process(float delta)
    {
        time = time + delta;
        if (time > timeToWait)
        {
            PlayCalls();
            // Next's upper bound is exclusive, so the next wait is 3, 4 or 5 seconds; the reset
            // below drops any time past the wait.
            timeToWait = Global.RNG.Next(3, 6);
            time = 0f;
        }
    }
     

    public void PlayCalls()
    {
       
        soundToPlay = Global.RNG.Next(0, listLength);
        this.Stream = sounds[soundToPlay];
        Play();
    }

}
