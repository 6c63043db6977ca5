/*
 * Starts or stops its sound only when the state changes, so calling it every frame does not
 * restart playback.
 */
using Godot;

public class ShoppingCart_rolling : AudioStreamPlayer2D
{
    public void PlaySound()
    {
        if (!Playing)
        {
            Play();
        }
    }

    public void StopSound()
    {
        if (Playing)
        {
            Stop();
        }
    }
}
