/*
 * A rectangular grid of cells centred on the world position of the grid's own graph node; each
 * cell is a GridNode with flat index y * XSize + x. Neighbour queries look at the eight
 * surrounding cells, skip removed (null) and unwalkable cells, and price straight steps at 100 and
 * diagonal steps at 144. Spatial queries turn world positions into cell indexes using the cell
 * size and the centring shift that SetNode applies. For JSON, walkability and positive static
 * weights are flattened into two obsolete-marked fields before serialization, then rebuilt into
 * new cells afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PathfindingSystem.DataStructures;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem.Hierarchical
{
    public class GridGraph : IIndexedGraph
    {
        private float _cellSize;
        private const int DiagonalCost = 144;
        private const int OrthogonalCost = 100;
        private int _xSize;
        private int _ySize;
        private GridNode[,] _nodes;

        [JsonIgnore] public const int MaxSize = 2500;
        [System.Obsolete("For serialization only")]
        [JsonProperty("n")] public int[] _nodesStorage;
        [JsonProperty("stw")][System.Obsolete("For serialization only")]public Dictionary<int, int> _staticWeights;

        [System.Obsolete]
        [JsonProperty("c")] public Node _node;

        public GridGraph(int xSize, int ySize, float cellSize)
        {
            _xSize = xSize;
            _ySize = ySize;
            _cellSize = cellSize;

            // Every cell starts as a walkable node placed by SetNode.
            _nodes = new GridNode[_xSize,_ySize];
            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    GridNode node = new GridNode();
                    node.Walkable = true;
                    SetNode(i, j, node);
                }
            }
        }


        public float CellSize { get { return _cellSize; } }

        public int XSize { get { return _xSize; } }
        public int YSize { get { return _ySize; } }

        public IEnumerable<Connection> GetConnections(Node fromNode)
        {
            var caller = fromNode as GridNode;
            // Returns null rather than an empty sequence for nodes that are not grid nodes or that
            // belong to another grid.
            if (caller == null || caller.ParentNode.InnerGraph != this)
                return null;
            // Clamps the 3x3 window at the borders, so a corner cell has at most three neighbours.
            int startIndexX = caller.Xindex > 0 ? caller.Xindex - 1 : caller.Xindex;
            int endIndexX = caller.Xindex < _xSize - 1 ? caller.Xindex + 1 : caller.Xindex;
            int startIndexY = caller.Yindex > 0 ? caller.Yindex - 1 : caller.Yindex;
            int endIndexY = caller.Yindex < _ySize - 1 ? caller.Yindex + 1 : caller.Yindex;
            var result = new List<Connection>();
            for (int x = startIndexX; x <= endIndexX; x++)
            {
                for (int y = startIndexY; y <= endIndexY; y++)
                {
                    if (x == caller.Xindex && y == caller.Yindex)
                        continue;
                    if (_nodes[x,y] == null || !_nodes[x,y].Walkable)
                        continue;
                    // Sharing a row or column means a straight step costing 100; otherwise it is a
                    // diagonal step costing 144.
                    result.Add(new Connection
                    {
                        FromNode = caller,
                        ToNode = _nodes[x, y],
                        Cost = x == caller.Xindex || y == caller.Yindex ? OrthogonalCost : DiagonalCost
                    });
                }
            }
            
            return result;
        }

        [JsonIgnore]
        public IEnumerable<Node> Nodes
        {
            get
            {
                // Goes row by row, so the n-th item has flat index n, matching the indexer;
                // removed cells appear as null.
                for (int y = 0; y < _ySize; y++)
                {
                    for (int x = 0; x < _xSize; x++)
                        yield return _nodes[x, y];
                }
            }
        }

        public Node this[int index]
        {
            get
            {
                if (index >= _xSize*_ySize || index < 0)
                    throw new IndexOutOfRangeException();
                // Splits the flat index into a cell: with XSize 10, index 23 gives y = 2 and x =
                // 3.
                int y = index/_xSize;
                int x = (index - _xSize*y);
                return _nodes[x, y];

            }
        }

        public int NodesCount { get { return _xSize * _ySize; } }

        public void AddNode(Node node)
        {
            // Cells are placed only by SetNode, so this method adds nothing.
            Debug.LogError("Add nodes to grid with SetNode method");
        }

        public void RemoveNode(Node node)
        {
            var innerNode = node as GridNode;
            // Leaves the cell empty (null), and the neighbour and radius queries skip it.
            if (innerNode != null)
                SetNode(innerNode.Xindex, innerNode.Yindex, null);
        }

        public int IndexOf(Node node)
        {
            var innerNode = node as GridNode;
            // Returns -1 for nodes that are not grid nodes or are unwalkable. Otherwise it builds
            // the flat index from the node's own indexes, without checking that the node belongs
            // to this grid.
            if (innerNode == null || !innerNode.Walkable)
                return -1;
            return _xSize * innerNode.Yindex + innerNode.Xindex;
        }

        public Node GetNode()
        {
            // Created lazily and reused as the ParentNode of every placed cell.
            if (_node == null)
                _node = new GridNode { InnerGraph = this, IsGraph = true };
            return _node;
        }

        public IEnumerable<Node> GetNodesInRadius(Vector3 center, float radius)
        {
            var result = new List<Node>();
            float halfCellSize = CellSize*0.5f;
            Vector3 shift = new Vector3(_xSize*CellSize*0.5f - halfCellSize, 0f, _ySize*CellSize*0.5f - halfCellSize);
            // The world position of cell (0,0), found by undoing the centring shift that SetNode
            // applies.
            Vector3 originPosition = GetNode().WorldPosition - shift;
            Vector3 localPosition = center - originPosition;
            // Rounds to the nearest cell index; the result may fall outside the grid.
            int x = Mathf.RoundToInt(localPosition.x/CellSize);
            int y = Mathf.RoundToInt(localPosition.z/CellSize);

            // Radius in whole cells; a radius under half a cell gives 0, and then only the
            // centre cell is considered.
            int dist = Mathf.RoundToInt(radius/CellSize);
            int startIndexX = x - dist;
            startIndexX = startIndexX < 0 ? 0 : startIndexX;
            int endIndexX = x + dist;
            endIndexX = endIndexX >= _xSize ? _xSize - 1 : endIndexX;
            int startIndexY = y - dist;
            startIndexY = startIndexY < 0 ? 0 : startIndexY;
            int endIndexY = y + dist;
            endIndexY = endIndexY >= _ySize ? _ySize - 1 : endIndexY;

            // This is zero when dist is 0, which makes the shape test below accept only the centre
            // cell.
            float divider = dist > 0 ? 1.0f/dist : 0f;

            // A centre far outside the grid leaves an empty window and yields no nodes.
            if(startIndexX > _xSize || endIndexX < 0 || startIndexY > _ySize || endIndexY < 0)
                return result;
            for (int x1 = startIndexX; x1 <= endIndexX; x1++)
            {
                for (int y1 = startIndexY; y1 <= endIndexY; y1++)
                {
                    if (x1 >= _xSize || y1 >= _ySize) continue;
                    int xDist = Mathf.Abs(x - x1);
                    int yDist = Mathf.Abs(y - y1);

                    // Accepts cells by a limit on grid steps that grows toward the diagonals,
                    // giving a roughly round area. With dist 4, cell (4,0) has limit 4 and is
                    // kept. Cell (2,2) has limit 5 and is kept. Cell (3,2) has limit floor(4 +
                    // 0.75 * 0.4142 * 4) = 5 and is kept. Cell (3,3) has limit 5 but needs 6
                    // steps, so it is dropped.
                    int mmin = Mathf.FloorToInt(dist + (1.0f - Mathf.Clamp(Mathf.Abs(xDist - yDist)*divider, 0.0f, 1.0f))*0.4142f*dist);
                    if (xDist + yDist > mmin)
                        continue;
                    if (_nodes[x1, y1] != null && _nodes[x1, y1].Walkable)
                        result.Add(_nodes[x1, y1]);
                }
            }

            return result;
        }

        public bool ContainsNode(Node node)
        {
            return FindNode(node) != null;
        }

        public bool ContainsPosition(Vector3 worldPosition)
        {
            Vector3 localPosition = worldPosition - GetNode().WorldPosition;
            // The bounds on x and z around the grid node's position are inclusive, and height (y)
            // is ignored.
            if(Mathf.Abs(localPosition.x) <= XSize*CellSize*0.5f && Mathf.Abs(localPosition.z) <= YSize*CellSize*0.5f)
                return true;
            return false;
        }

        public Node GetClosestNode(Vector3 worldPosition)
        {
            Node node = null;
            float minDist = float.MaxValue;
            // Checks every cell and skips null and unwalkable ones, so a grid with no walkable
            // cell returns null.
            foreach (Node item in Nodes)
            {
                if (item == null || !item.Walkable)
                    continue;
                float d = (item.WorldPosition - worldPosition).sqrMagnitude;
                if (d < minDist)
                {
                    minDist = d;
                    node = item;
                }
            }
            if (node != null && node.IsGraph)
                node = node.InnerGraph.GetClosestNode(worldPosition);
            return node;
        }

        [OnSerializing]
        internal void BeforeSerializtion(StreamingContext context)
        {
            // Runs before writing, so the flattened fields match the current cells.
            SaveGridData();
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            RestoreGridData();
        }

        private void RestoreGridData()
        {
            // Without stored data, the cells are left as they are.
            if (_nodesStorage == null)
                return;

            for (var i = 0; i < _nodesStorage.Length; i++)
            {
                // Each rebuilt cell gets walkability from the 1/0 value and its weight, or 0 when
                // its index is missing from the weight map. SetNode then gives it a position and
                // indexes.
                SetNode(i, new GridNode
                {
                    Walkable = _nodesStorage[i] == 1, 
                    Grid = this,
                    StaticWeight = _staticWeights != null && _staticWeights.ContainsKey(i) ? _staticWeights[i] : 0
                });
            }
        }

        private void SaveGridData()
        {
            _nodesStorage = new int[NodesCount];
            // Only weights above 0 are stored, keyed by flat index, and removed cells are saved as
            // unwalkable.
            _staticWeights = new Dictionary<int, int>();
            for (var i = 0; i < NodesCount; i++)
            {
                _nodesStorage[i] = this[i] != null && this[i].Walkable ? 1 : 0;
                if (this[i] != null && this[i].StaticWeight > 0)
                    _staticWeights.Add(i, this[i].StaticWeight);
            }
        }

        /// <summary>
        /// Uses the same 3x3 window and filters as GetConnections, but yields the cells lazily and
        /// without costs.
        /// </summary>
        public IEnumerable<GridNode> GetNeighbours(int xIndex, int yIndex)
        {
            int startIndexX = xIndex == 0 ? 0 : xIndex - 1;
            int endIndexX = xIndex == XSize-1 ? XSize-1 : xIndex + 1;
            int startIndexY = yIndex == 0 ? 0 : yIndex - 1;
            int endIndexY = yIndex == YSize - 1 ? YSize - 1 : yIndex + 1;

            for (int x = startIndexX; x <= endIndexX; x++)
            {
                for (int y = startIndexY; y <= endIndexY; y++)
                {
                    if (x == xIndex && y == yIndex)
                        continue;
                    if (_nodes[x, y] == null || !_nodes[x, y].Walkable)
                        continue;
                    yield return _nodes[x,y];
                }
            }
        }

        public GridNode GetNode(int x, int y)
        {
            // Indexes at or past the grid size give null.
            if (x < _xSize && y < _ySize)
                return _nodes[x, y];
            return null;
        }

        private GridNode FindNode(Node node)
        {
            // A linear scan by reference, used by ContainsNode, so that check makes one pass over
            // all cells.
            for (int x = 0; x < _xSize; x++)
            {
                for (int y = 0; y < _ySize; y++)
                {
                    if (_nodes[x, y] == node)
                        return _nodes[x,y];
                }
            }
            return null;
        }

        public void SetNode(int x, int y, GridNode node)
        {
            // Indexes at or past the grid size are ignored without an error.
            if (x < _xSize && y < _ySize)
            {
                if (node == null)
                {
                    _nodes[x, y] = null;
                    return;
                }
                float halfCellSize = CellSize *0.5f;
                Vector3 shift= new Vector3(_xSize*CellSize*0.5f - halfCellSize, 0f, _ySize*CellSize*0.5f - halfCellSize);
                node.ParentNode = GetNode();
                // Centres the grid on its node: with XSize 4 and cell size 1 the shift is 1.5, so
                // x = 0 sits at -1.5 and x = 3 sits at 1.5.
                node.LocalPosition = new Vector3(x*CellSize, 0f, y*CellSize) - shift;
                node.Xindex = x;
                node.Yindex = y;
                _nodes[x, y] = node;
            }
        }

        private void SetNode(int index, GridNode node)
        {
            if (index >= _xSize * _ySize || index < 0)
                throw new IndexOutOfRangeException();
            // Uses the same flat-index split as the indexer.
            int y = index / _xSize;
            int x = (index - _xSize * y);
            SetNode(x,y,node);
        }
    }
}
