/*
 * Passes one anger fraction from GUI to both steam sprites.
 */
using Godot;

public class AngerBar : Node2D
{
    public void SetAnger(float value)
    {
        GetNode<Steam>("LeftSteam").SetAnger(value);
        GetNode<Steam>("RightSteam").SetAnger(value);
    }
}
