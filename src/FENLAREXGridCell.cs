using Settworks.Hexagons;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hex cell of the combat grid: its coordinate, its kind (floor, wall, portal, traps), the
/// trap placed on it, and the fighter that reserved it as the end of a push, dash or jump.
/// Shows a colour and a text for the grid overlay.
/// </summary>
public class FENLAREXGridCell : MonoBehaviour
{
    public enum CellTypes
    {
        FLOOR,
        WALL,
        PORTAL,
        TRAP_STAY,
        TRAP_CANT_STAY
    }

    public CellTypes celltype = CellTypes.FLOOR;

    /// <summary>
    /// A pushed fighter stopping on this cell ends against the border, half a cell further.
    /// </summary>
    public bool endsJustInTheBorder;

    public HexCoord hexCoord;

    public Text cellText;

    public TrapController AssignedTrap { get; private set; }

    private AbstractFighter reservedBy;
    private Renderer myRenderer;
    private Color color = Color.white;

    public Color Color
    {
        get
        {
            return this.color;
        }
        set
        {
            this.color = value;
            if (this.myRenderer == null)
            {
                this.myRenderer = this.GetComponentInChildren<Renderer>();
            }
            if (this.myRenderer != null)
            {
                this.myRenderer.material.color = value;
            }
        }
    }

    /// <summary>
    /// A fighter can end its movement here (walls and bottomless traps only let it pass).
    /// </summary>
    public bool CanStay
    {
        get { return this.celltype != CellTypes.WALL && this.celltype != CellTypes.TRAP_CANT_STAY; }
    }

    public void Initialize(bool _showGrid)
    {
        this.myRenderer = this.GetComponentInChildren<Renderer>();
        this.reservedBy = null;
        if (this.cellText != null)
        {
            this.cellText.text = string.Empty;
            this.cellText.gameObject.SetActive(_showGrid);
        }
    }

    public void SetHexCoord(HexCoord _hexCoord)
    {
        this.hexCoord = _hexCoord;
    }

    /// <summary>
    /// Places a trap on the cell; it becomes a trap cell of the given kind.
    /// </summary>
    public void AssignTrap(TrapController _trap, bool _canStay)
    {
        this.AssignedTrap = _trap;
        this.celltype = _canStay ? CellTypes.TRAP_STAY : CellTypes.TRAP_CANT_STAY;
    }

    public bool IsATrap()
    {
        return this.celltype == CellTypes.TRAP_STAY || this.celltype == CellTypes.TRAP_CANT_STAY;
    }

    public bool IsAccessible()
    {
        return this.IsAccessible(null);
    }

    /// <summary>
    /// Accessible for this fighter: not a wall, not reserved by another fighter and no other living
    /// fighter standing on it.
    /// </summary>
    public bool IsAccessible(AbstractFighter _fighter)
    {
        return this.celltype != CellTypes.WALL && (this.reservedBy == null || this.reservedBy == _fighter)
            && this.GetFighterIfAny(true, _fighter) == null && this.GetFighterIfAny(false, _fighter) == null;
    }

    public void Reserve(AbstractFighter _fighter)
    {
        this.reservedBy = _fighter;
    }

    public void CancelReserve(AbstractFighter _fighter)
    {
        if (this.reservedBy == _fighter)
        {
            this.reservedBy = null;
        }
    }

    /// <summary>
    /// The living fighter of that side standing on the cell, if any.
    /// </summary>
    public AbstractFighter GetFighterIfAny(bool _isPlayer)
    {
        return this.GetFighterIfAny(_isPlayer, null);
    }

    /// <summary>
    /// The living fighter of that side standing on the cell, other than the one excluded.
    /// </summary>
    public AbstractFighter GetFighterIfAny(bool _isPlayer, AbstractFighter _excluded)
    {
        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters(_isPlayer))
        {
            if (fighter != _excluded && !fighter.IsDead() && fighter.GetPoint() == this.hexCoord)
            {
                return fighter;
            }
        }
        return null;
    }

    /// <summary>
    /// Debug overlay of the AI: the weight of the cell as text and tint (green good, red bad).
    /// </summary>
    public void DrawWeight(float _weight)
    {
        if (this.cellText != null)
        {
            this.cellText.text = _weight.ToString("0.##");
        }
        this.Color = _weight >= 0f ? Color.Lerp(Color.white, Color.green, Mathf.Clamp01(_weight)) : Color.Lerp(Color.white, Color.red, Mathf.Clamp01(-_weight));
    }
}
