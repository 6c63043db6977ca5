/*
 * Plays one randomly chosen clip from the exported sounds whenever PlayFootsteps is called.
 */
using Godot;

public class Footsteps : AudioStreamPlayer2D
{
    [Export]
    public AudioStreamSample[] sounds;
     
    int listLength;
    int soundToPlay = 0;
    

    public override void _Ready()
    {
        listLength = sounds.Length;
    }

    public override void _Process(float delta)
    {
    }

    public void PlayFootsteps()
    {
       
        // An empty sounds array makes Next(0, 0) return 0, and the indexing then throws.
        soundToPlay = Global.RNG.Next(0, listLength);
        this.Stream = sounds[soundToPlay];
        Play();
    }
    

}
