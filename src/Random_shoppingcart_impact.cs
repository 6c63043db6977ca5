/*
 * Plays a random clip from the exported sounds each time PlayRandomSound is called.
 */
using Godot;

public class Random_shoppingcart_impact : AudioStreamPlayer2D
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

    public void PlayRandomSound()
    {
       
        // Next's upper bound is exclusive, so any index in the array can be picked and none past
        // it.
        soundToPlay = Global.RNG.Next(0, listLength);
        this.Stream = sounds[soundToPlay];
        Play();
    }
    

}
