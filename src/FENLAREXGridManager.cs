using UnityEngine;

/// <summary>
/// The city's square placement grid: width x height cells of squareSize starting at this object's
/// position. Objects stand with their centre on their footprint's centre; each taken cell
/// remembers the object that holds it.
/// </summary>
public class FENLAREXGridManager : MonoBehaviour
{
    public float squareSize = 1f;
    public int width = 64;
    public int height = 64;

    private Transform[,] cells;

    public void CreateGrid()
    {
        this.cells = new Transform[this.width, this.height];
    }

    /// <summary>
    /// The lower-left cell of a footprint whose centre is at _position.
    /// </summary>
    private void GetCorner(Vector3 _position, Vector2 _size, out int _x, out int _y)
    {
        Vector3 local = _position - this.transform.position;
        _x = Mathf.RoundToInt(local.x / this.squareSize - _size.x * 0.5f);
        _y = Mathf.RoundToInt(local.z / this.squareSize - _size.y * 0.5f);
    }

    private Vector3 GetCenter(int _x, int _y, Vector2 _size, float _height)
    {
        Vector3 origin = this.transform.position;
        return new Vector3(origin.x + (_x + _size.x * 0.5f) * this.squareSize, _height, origin.z + (_y + _size.y * 0.5f) * this.squareSize);
    }

    /// <summary>
    /// True when every cell of the footprint is inside the grid and free (or held by _owner).
    /// </summary>
    private bool IsFree(int _cornerX, int _cornerY, Vector2 _size, Transform _owner)
    {
        for (int x = _cornerX; x < _cornerX + (int)_size.x; x++)
        {
            for (int y = _cornerY; y < _cornerY + (int)_size.y; y++)
            {
                if (x < 0 || y < 0 || x >= this.width || y >= this.height)
                {
                    return false;
                }
                if (this.cells[x, y] != null && this.cells[x, y] != _owner)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Aligns the object to the cells without taking them.
    /// </summary>
    public void SnapToGrid(Transform _object, Vector2 _size)
    {
        int x, y;
        this.GetCorner(_object.position, _size, out x, out y);
        _object.position = this.GetCenter(x, y, _size, _object.position.y);
    }

    /// <summary>
    /// True when the object's footprint leaves the grid or overlaps another object.
    /// </summary>
    public bool CheckIntersection(Transform _object, Vector2 _size)
    {
        int x, y;
        this.GetCorner(_object.position, _size, out x, out y);
        return !this.IsFree(x, y, _size, _object);
    }

    /// <summary>
    /// Puts the object on the free spot nearest to where it is (searching ring by ring) and, with
    /// _mark, takes its cells. False when no spot fits.
    /// </summary>
    public bool PlaceObjectInGrid(Transform _object, Vector2 _size, float _yOffset, bool _mark)
    {
        int startX, startY;
        this.GetCorner(_object.position, _size, out startX, out startY);
        // A spot outside the grid starts the search from the nearest spot inside it.
        startX = Mathf.Clamp(startX, 0, Mathf.Max(0, this.width - (int)_size.x));
        startY = Mathf.Clamp(startY, 0, Mathf.Max(0, this.height - (int)_size.y));
        int maxRadius = Mathf.Max(this.width, this.height);
        for (int radius = 0; radius <= maxRadius; radius++)
        {
            for (int dx = -radius; dx <= radius; dx++)
            {
                for (int dy = -radius; dy <= radius; dy++)
                {
                    if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) != radius)
                    {
                        continue;
                    }
                    if (!this.IsFree(startX + dx, startY + dy, _size, _object))
                    {
                        continue;
                    }
                    _object.position = this.GetCenter(startX + dx, startY + dy, _size, this.transform.position.y + _yOffset);
                    if (_mark)
                    {
                        this.RemoveObjectFromGrid(_object, _size);
                        this.Mark(startX + dx, startY + dy, _size, _object);
                    }
                    return true;
                }
            }
        }
        return false;
    }

    private void Mark(int _cornerX, int _cornerY, Vector2 _size, Transform _owner)
    {
        for (int x = _cornerX; x < _cornerX + (int)_size.x; x++)
        {
            for (int y = _cornerY; y < _cornerY + (int)_size.y; y++)
            {
                this.cells[x, y] = _owner;
            }
        }
    }

    /// <summary>
    /// Frees every cell the object holds.
    /// </summary>
    public void RemoveObjectFromGrid(Transform _object, Vector2 _size)
    {
        for (int x = 0; x < this.width; x++)
        {
            for (int y = 0; y < this.height; y++)
            {
                if (this.cells[x, y] == _object)
                {
                    this.cells[x, y] = null;
                }
            }
        }
    }
}
