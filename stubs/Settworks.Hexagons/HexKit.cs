// Stand-in for the Settworks.Hexagons library: HexKit (rings, offset rectangles, straight lines,
// rays, spreading by cost and shortest paths) and its result types HexPathNode, HexBRPQNode and
// HexRayHit. Written from the game's callers; costs are given by the caller per step, 0 meaning the
// cell cannot be entered. Ties are broken in a fixed order, so results repeat exactly.
using System;
using System.Collections.Generic;

/// <summary>A cell reached by a search, with the cost of the cheapest way found to it and where it came from
/// (the library declares it outside its namespace; the game uses it without importing Settworks.Hexagons).</summary>
public class HexPathNode
{
    public Settworks.Hexagons.HexCoord Location;
    public uint PathCost;
    public HexPathNode Parent;
}

namespace Settworks.Hexagons
{
    /// <summary>A search node as kept in the searches' priority queue: its step count and priority besides the path data.</summary>
    public class HexBRPQNode : HexPathNode
    {
        internal int Steps;
        internal uint Priority;
        internal int order;

        public HexBRPQNode(HexCoord _location, int _steps, uint _priority, HexPathNode _parent, uint _pathCost)
        {
            this.Location = _location;
            this.Steps = _steps;
            this.Priority = _priority;
            this.Parent = _parent;
            this.PathCost = _pathCost;
        }
    }

    /// <summary>A cell touched by a ray of HexKit.Radiate, with the ray's cost so far.</summary>
    public struct HexRayHit
    {
        public HexCoord Location;
        public int Cost;

        internal HexRayHit(HexCoord _location, int _cost)
        {
            this.Location = _location;
            this.Cost = _cost;
        }
    }

    public static class HexKit
    {
        #region Shapes

        /// <summary>The cells exactly `_radius` steps from the centre, counter-clockwise from corner `_first` (the centre itself for 0).</summary>
        public static IEnumerable<HexCoord> Ring(HexCoord _center, int _radius, int _first = 0)
        {
            List<HexCoord> cells = new List<HexCoord>();
            if (_radius <= 0)
            {
                cells.Add(_center);
                return cells;
            }
            HexCoord cell = _center + HexCoord.NeighborStep(_first + 4).Scale(_radius);
            for (int side = 0; side < 6; side++)
            {
                HexCoord step = HexCoord.NeighborStep(_first + side);
                for (int i = 0; i < _radius; i++)
                {
                    cells.Add(cell);
                    cell = cell + step;
                }
            }
            return cells;
        }

        /// <summary>The cells of the offset rectangle between two corner cells, row by row.</summary>
        public static IEnumerable<HexCoord> WithinRect(HexCoord _cornerA, HexCoord _cornerB)
        {
            UnityEngine.Vector2 a = _cornerA.Offset();
            UnityEngine.Vector2 b = _cornerB.Offset();
            int minX = (int)Math.Min(a.x, b.x);
            int maxX = (int)Math.Max(a.x, b.x);
            int minY = (int)Math.Min(a.y, b.y);
            int maxY = (int)Math.Max(a.y, b.y);
            List<HexCoord> cells = new List<HexCoord>();
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    cells.Add(HexCoord.AtOffset(x, y));
                }
            }
            return cells;
        }

        #endregion

        #region Lines and rays

        /// <summary>The cells a straight line between two cells passes through, both ends left out. With `_supercover`,
        /// where the line runs exactly between two cells both are given.</summary>
        public static IEnumerable<HexCoord> Line(HexCoord _from, HexCoord _to, bool _supercover = false)
        {
            List<HexCoord> cells = new List<HexCoord>();
            int n = HexCoord.Distance(_from, _to);
            const float nudge = 1e-4f;
            for (int i = 1; i < n; i++)
            {
                float t = (float)i / n;
                float q = _from.q + (_to.q - _from.q) * t;
                float r = _from.r + (_to.r - _from.r) * t;
                HexCoord a = HexCoord.Round(q + nudge, r + nudge);
                AddOnce(cells, a, _from, _to);
                if (_supercover)
                {
                    AddOnce(cells, HexCoord.Round(q - nudge, r - nudge), _from, _to);
                }
            }
            return cells;
        }

        private static void AddOnce(List<HexCoord> _cells, HexCoord _cell, HexCoord _from, HexCoord _to)
        {
            if (_cell != _from && _cell != _to && !_cells.Contains(_cell))
            {
                _cells.Add(_cell);
            }
        }

        /// <summary>Casts rays from the origin to every cell `_range` steps away. Each cell a ray enters is passed to
        /// `_cost`: null stops that ray, otherwise its cost is added and the ray goes on while the total stays within
        /// `_range`. Gives each cell reached once.</summary>
        public static IEnumerable<HexRayHit> Radiate(HexCoord _origin, int _range, Func<HexRayHit, int?> _cost)
        {
            List<HexRayHit> hits = new List<HexRayHit>();
            HashSet<HexCoord> seen = new HashSet<HexCoord>();
            foreach (HexCoord end in Ring(_origin, _range))
            {
                if (end == _origin)
                {
                    continue;
                }
                List<HexCoord> ray = new List<HexCoord>(Line(_origin, end));
                ray.Add(end);
                int total = 0;
                foreach (HexCoord cell in ray)
                {
                    int? cost = _cost(new HexRayHit(cell, total));
                    if (!cost.HasValue)
                    {
                        break;
                    }
                    total += cost.Value;
                    if (total > _range)
                    {
                        break;
                    }
                    if (seen.Add(cell))
                    {
                        hits.Add(new HexRayHit(cell, total));
                    }
                }
            }
            return hits;
        }

        #endregion

        #region Searches

        /// <summary>The queue of a search: cheapest first, then (for paths) nearest the goal, then first queued.</summary>
        private sealed class Frontier
        {
            private readonly SortedSet<HexBRPQNode> queue = new SortedSet<HexBRPQNode>(Comparer<HexBRPQNode>.Create(Compare));
            private int sequence;

            private static int Compare(HexBRPQNode _a, HexBRPQNode _b)
            {
                int c = _a.Priority.CompareTo(_b.Priority);
                if (c == 0)
                {
                    c = _a.PathCost.CompareTo(_b.PathCost) * -1;
                }
                return c != 0 ? c : _a.order.CompareTo(_b.order);
            }

            public int Count { get { return this.queue.Count; } }

            public void Push(HexBRPQNode _node)
            {
                _node.order = this.sequence++;
                this.queue.Add(_node);
            }

            public HexBRPQNode Pop()
            {
                HexBRPQNode node = this.queue.Min;
                this.queue.Remove(node);
                return node;
            }
        }

        /// <summary>Every cell reachable from the origin within `_range` of accumulated cost, cheapest first (the origin
        /// left out). `_cost` gives the cost of stepping from a reached node onto a neighbouring cell (0: blocked).
        /// With `_uniformOnEntry` a cell's cost is taken as the same from every side, so it is asked once.
        /// With `_permissive`, every node cheaper than `_range` still reaches its neighbours even when the step
        /// takes the total past `_range` (the caller limits it).</summary>
        public static IEnumerable<HexPathNode> Spread(HexCoord _origin, int _range, Func<HexPathNode, HexCoord, uint> _cost, bool _uniformOnEntry = false, bool _permissive = false)
        {
            List<HexPathNode> reached = new List<HexPathNode>();
            Dictionary<HexCoord, uint> best = new Dictionary<HexCoord, uint>();
            Dictionary<HexCoord, uint> entryCosts = new Dictionary<HexCoord, uint>();
            HashSet<HexCoord> settled = new HashSet<HexCoord>();
            Frontier frontier = new Frontier();
            frontier.Push(new HexBRPQNode(_origin, 0, 0u, null, 0u));
            best[_origin] = 0u;
            while (frontier.Count > 0)
            {
                HexBRPQNode node = frontier.Pop();
                if (!settled.Add(node.Location))
                {
                    continue;
                }
                if (node.Location != _origin)
                {
                    reached.Add(node);
                }
                if (node.PathCost >= _range)
                {
                    continue;
                }
                foreach (HexCoord next in node.Location.Neighbors())
                {
                    if (settled.Contains(next))
                    {
                        continue;
                    }
                    uint step = StepCost(node, next, _cost, _uniformOnEntry, entryCosts);
                    if (step == 0u)
                    {
                        continue;
                    }
                    uint total = node.PathCost + step;
                    if (!_permissive && total > _range)
                    {
                        continue;
                    }
                    uint known;
                    if (best.TryGetValue(next, out known) && known <= total)
                    {
                        continue;
                    }
                    best[next] = total;
                    frontier.Push(new HexBRPQNode(next, node.Steps + 1, total, node, total));
                }
            }
            return reached;
        }

        /// <summary>The cheapest path from `_start` to `_goal` (A*), as the nodes after the start up to the goal.
        /// `_cost` gives the cost of stepping from a reached node onto a neighbouring cell (0: blocked). False, and a
        /// null path, when the goal cannot be reached.</summary>
        public static bool Path(out HexPathNode[] _path, HexCoord _start, HexCoord _goal, Func<HexPathNode, HexCoord, uint> _cost, bool _uniformOnEntry = false)
        {
            _path = null;
            Dictionary<HexCoord, uint> best = new Dictionary<HexCoord, uint>();
            Dictionary<HexCoord, uint> entryCosts = new Dictionary<HexCoord, uint>();
            HashSet<HexCoord> settled = new HashSet<HexCoord>();
            Frontier frontier = new Frontier();
            frontier.Push(new HexBRPQNode(_start, 0, (uint)HexCoord.Distance(_start, _goal), null, 0u));
            best[_start] = 0u;
            // A search never needs to wander further than this from the start and goal.
            int limit = HexCoord.Distance(_start, _goal) + 64;
            while (frontier.Count > 0)
            {
                HexBRPQNode node = frontier.Pop();
                if (!settled.Add(node.Location))
                {
                    continue;
                }
                if (node.Location == _goal)
                {
                    List<HexPathNode> nodes = new List<HexPathNode>();
                    for (HexPathNode n = node; n != null && n.Location != _start; n = n.Parent)
                    {
                        nodes.Add(n);
                    }
                    nodes.Reverse();
                    _path = nodes.ToArray();
                    return true;
                }
                foreach (HexCoord next in node.Location.Neighbors())
                {
                    if (settled.Contains(next) || HexCoord.Distance(_start, next) > limit)
                    {
                        continue;
                    }
                    uint step = StepCost(node, next, _cost, _uniformOnEntry, entryCosts);
                    if (step == 0u)
                    {
                        continue;
                    }
                    uint total = node.PathCost + step;
                    uint known;
                    if (best.TryGetValue(next, out known) && known <= total)
                    {
                        continue;
                    }
                    best[next] = total;
                    frontier.Push(new HexBRPQNode(next, node.Steps + 1, total + (uint)HexCoord.Distance(next, _goal), node, total));
                }
            }
            return false;
        }

        private static uint StepCost(HexPathNode _from, HexCoord _to, Func<HexPathNode, HexCoord, uint> _cost, bool _uniformOnEntry, Dictionary<HexCoord, uint> _entryCosts)
        {
            uint cost;
            if (_uniformOnEntry && _entryCosts.TryGetValue(_to, out cost))
            {
                return cost;
            }
            cost = _cost(_from, _to);
            if (_uniformOnEntry)
            {
                _entryCosts[_to] = cost;
            }
            return cost;
        }

        #endregion
    }
}
