using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class containing all details relevant to navigation
/// This class centralises all code that depends on the navigation system.
/// </summary>
public class PathFinding : Navigation2D
{
    public static PathFinding Instance;

    public TileMap Map;

    /// <summary>
    /// Tile ids resolved by name in _Ready; the tile set must contain "[Floor]" and "[Floor]
    /// Blocked".
    /// </summary>
    private int blockedFloor;
    private int emptyFloor;

    //Objects that can be blocking tiles in the navigation system
    public List<IObstacle> Obstacles = new List<IObstacle>();

    public override void _Ready()
    {
        Instance = this;
        Map = GetNode<TileMap>("Tiles");
        blockedFloor = Map.TileSet.FindTileByName("[Floor] Blocked");
        emptyFloor = Map.TileSet.FindTileByName("[Floor]");
    }

    /// <summary>
    /// Returns a list of positions to follow
    /// </summary>
    /// <param name="end">Position to head towards</param>
    /// <returns></returns>
    public Vector2[] GetPath(Vector2 start,Vector2 end)
    {
        // The third argument asks Navigation2D to optimise the returned path.
        return GetSimplePath(start, end, true);
    }

    /// <summary>
    /// Called when an obstacle is used. It blocks the tile instantaneously in the navigation system
    /// </summary>
    /// <param name="position"></param>
    public void Block(Vector2 position)
    {
        Vector2 mapPos = Map.WorldToMap(position);
        int cell = Map.GetCell((int)mapPos[0], (int)mapPos[1]);
        // Non-floor tiles such as walls are never replaced.
        if (Map.TileSet.TileGetName(cell).Contains("[Floor]"))
        {
            Map.SetCell((int)mapPos[0], (int)mapPos[1], blockedFloor);
        }
    }

    public bool IsSameTile(Vector2 positionA, Vector2 positionB)
    {
        return Map.WorldToMap(positionA) == Map.WorldToMap(positionB);
    }

    /// <summary>
    /// Called when everything has to be updated. Could be for example when the game restarts.
    /// </summary>
    public void Refresh()
    {
        // Re-evaluates every used cell; called once after each scene start from Global.
        Refresh(Map.GetUsedCells().Cast<Vector2>());
    }

    public void RefreshWorld(IEnumerable<Vector2> positions)
    {
        // World positions are converted to map cells before evaluation.
        Refresh(positions.Select(pos => Map.WorldToMap(pos)));
    }

    //Refreshes all tiles wherever an obstacle is blocking
    public void Refresh(IEnumerable<Vector2> positions)
    {
        foreach (Vector2 position in positions)
        {
            int cell = Map.GetCell((int)position[0],(int)position[1]);
            // Empty cells (-1) are skipped.
            if (cell == -1)
            {
                continue;
            }
            else if (Map.TileSet.TileGetName(cell).Contains("[Floor]"))
            {
                // Obstacles are tested with the cell's world position from MapToWorld, compared
                // through IsSameTile.
                Vector2 positionWorld = Map.MapToWorld(position);
                bool blocked = false;
                foreach (IObstacle obstacle in Obstacles)
                {
                    if (obstacle.IsBlocking(positionWorld))
                    {
                        blocked = true;
                        break;
                    }
                }
                // Blocked when any registered obstacle blocks the cell.
                Map.SetCell((int)position[0], (int)position[1], blocked?blockedFloor:emptyFloor);
            }
        }
    }
}
