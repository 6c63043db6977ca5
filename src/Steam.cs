/*
 * Crops the steam sprite to a fraction of its width and shifts it outward, so it grows from a
 * fixed offset.
 */
using Godot;

public class Steam : Sprite
{
    private static float WIDTH = 384f;
    private static float OFFSET = 32f; //how far away the particles are placed

    [Export] 
    private bool flip;

    public void SetAnger(float value)
    {
        RegionRect = new Rect2(0, 0, value * WIDTH, 128);

        // For a value of 0.5, the crop is 192 wide and x is 32 + 96 = 128, or -128 when flipped.
        float newX = OFFSET + 0.5f * value * WIDTH;
        if (flip)
        {
            newX *= -1f;
        }

        Position = new Vector2(newX, 0);
    }
}
