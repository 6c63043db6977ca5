/*
 * Contract PathFinding uses to ask whether an obstacle blocks a position's tile.
 */
using Godot;

public interface IObstacle
{
    bool IsBlocking(Vector2 position);
}
