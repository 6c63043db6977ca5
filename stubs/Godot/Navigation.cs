// Stand-in for the Godot 3 engine: tile maps and navigation over their cells.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class NavigationPolygon : Resource
    {
    }

    public class TileSet : Resource
    {
        readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, NavigationPolygon> navigation = new Dictionary<int, NavigationPolygon>();

        public void CreateTile(int id) => names[id] = "";
        public void TileSetName(int id, string name) => names[id] = name;
        public string TileGetName(int id) => names.TryGetValue(id, out string name) ? name : "";
        public int FindTileByName(string name) => names.Where(tile => tile.Value == name).Select(tile => tile.Key).DefaultIfEmpty(-1).First();
        public void TileSetNavigationPolygon(int id, NavigationPolygon navigationPolygon) => navigation[id] = navigationPolygon;
        public NavigationPolygon TileGetNavigationPolygon(int id) => navigation.TryGetValue(id, out NavigationPolygon polygon) ? polygon : null;
    }

    public class TileMap : Node2D
    {
        public Vector2 CellSize { get; set; } = new Vector2(64, 64);
        public TileSet TileSet { get; set; }
        readonly Dictionary<(int, int), int> cells = new Dictionary<(int, int), int>();

        public int GetCell(int x, int y) => cells.TryGetValue((x, y), out int tile) ? tile : -1;
        public void SetCell(int x, int y, int tile) => cells[(x, y)] = tile;
        public List<Vector2> GetUsedCells() => cells.Keys.Select(cell => new Vector2(cell.Item1, cell.Item2)).ToList();
        public Vector2 WorldToMap(Vector2 worldPosition) => new Vector2((float)Math.Floor(worldPosition.x / CellSize.x), (float)Math.Floor(worldPosition.y / CellSize.y));
        public Vector2 MapToWorld(Vector2 mapPosition) => new Vector2(mapPosition.x * CellSize.x, mapPosition.y * CellSize.y);
    }

    public class Navigation2D : Node2D
    {
        /// <summary>
        /// The shortest way over the cells whose tile has a navigation polygon, in steps to the four
        /// neighbours: start, the centres of the cells between, end; empty when there is none.
        /// </summary>
        public Vector2[] GetSimplePath(Vector2 start, Vector2 end, bool optimize)
        {
            // The optimize flag is ignored, and the route is a breadth-first walk over the first
            // TileMap child's grid, so this throws with no TileMap child. Godot's Navigation2D
            // instead builds its path over the navigation polygons and smooths it when optimize is
            // true.
            List<TileMap> maps = GetChildren().OfType<TileMap>().ToList();
            TileMap map = maps[0];
            (int x, int y) Cell(Vector2 position) => ((int)map.WorldToMap(position).x, (int)map.WorldToMap(position).y);
            (int x, int y) from = Cell(start), to = Cell(end);
            var cameFrom = new Dictionary<(int x, int y), (int x, int y)> { [from] = from };
            var queue = new Queue<(int x, int y)>(new[] { from });
            while (queue.Count > 0 && !cameFrom.ContainsKey(to))
            {
                var cell = queue.Dequeue();
                foreach (var next in new[] { (cell.x + 1, cell.y), (cell.x - 1, cell.y), (cell.x, cell.y + 1), (cell.x, cell.y - 1) })
                {
                    if (!cameFrom.ContainsKey(next) && (next == to || maps.Any(m => m.TileSet.TileGetNavigationPolygon(m.GetCell(next.Item1, next.Item2)) != null)))
                    {
                        cameFrom[next] = cell;
                        queue.Enqueue(next);
                    }
                }
            }
            if (!cameFrom.ContainsKey(to))
                return new Vector2[0];
            var path = new List<Vector2> { end };
            for (var cell = cameFrom[to]; cell != from; cell = cameFrom[cell])
                path.Add(map.MapToWorld(new Vector2(cell.x, cell.y)) + map.CellSize * 0.5f);
            path.Add(start);
            path.Reverse();
            return path.ToArray();
        }
    }
}
