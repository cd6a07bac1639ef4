/*
 * Visualises hex lines on the combat grid. Each click draws the line from the fighter's cell to
 * the clicked cell and colours each cell by whether it can be stood on. It then tries a path
 * weighted toward that line, shortens the line at its first blocked cell when no path exists, and
 * marks end cells that border an opposing fighter. It subscribes in Start, so
 * CombatManager.Instance.Grid must exist by then, and each click ends with grid.ResetForNewRound.
 */
using System.Collections;
using System.Collections.Generic;
using Settworks.Hexagons;
using UnityEngine;

public class RectLineTester : MonoBehaviour
{
    public AbstractFighter fighter;

    #region Public Variables

    public bool superCover;

    #endregion

    #region Private Variables

    FENLAREXGrid grid;
    
    #endregion

    #region Monobehaviour

    private void Start()
    {
        grid = CombatManager.Instance.Grid;
        grid.OnCellClicked += Grid_OnCellClicked;
    }

    #endregion
    

    #region Private Methods

    private void Grid_OnCellClicked(HexCoord _targetCoord)
    {

        HexCoord firstCordInLine = fighter.GetPoint();
        grid.ClearColor();

        IEnumerable<HexCoord> lineIEnumerator = HexKit.Line(firstCordInLine, _targetCoord, superCover);
        // The line is copied into a list and the clicked coordinate appended, so the target is
        // always the last entry. The colouring loop below therefore recolours the green target
        // blue or black.
        List<HexCoord> hexCordsInLine = new List<HexCoord>(lineIEnumerator);
        hexCordsInLine.Add(_targetCoord);

        grid.GetCell(_targetCoord).Color = Color.green;
        List<HexCoord> pathCoords = new List<HexCoord>();
        //draw all the sparse line just to be easy for reference
        for (int i = 0; i < hexCordsInLine.Count; i++)
        {
            HexCoord cord = hexCordsInLine[i];
            FENLAREXGridCell cell = grid.GetCell(cord);
            // A cell is blocked if it is a trap, cannot be stayed on, or is inaccessible. Open
            // cells are labelled L plus their index in the line.
            bool cannotGoThere = cell.IsATrap() || !cell.CanStay || !cell.IsAccessible();
            if (cannotGoThere)
            {
                cell.Color = Color.black;
            }
            else
            {
                cell.Color = Color.blue;
                cell.cellText.text = "L" + i.ToString();
                pathCoords.Add(cord);
            }
        }

        if (!grid.IsInsideGrid(_targetCoord))
        {
            return;
        }

        FENLAREXGridCell targetCell = grid.GetCell(_targetCoord);
        // The target's occupant from the side opposite the fighter; the weight callback passes it
        // to IsAccessible.
        AbstractFighter fighterInTargetCell = targetCell.GetFighterIfAny(!fighter.IsPlayer);


        HexPathNode[] path;
        bool isValidPath = HexKit.Path(out path, firstCordInLine, _targetCoord, (_pathNode, _coord) =>
         {
             // Cells outside the grid, blocked cells and any cell not on the drawn line get weight
             // 0; only cells on the line weigh 1.
             uint weight = 1;
             FENLAREXGridCell cell = grid.GetCell(_coord);

             if (!grid.IsInsideGrid(_coord))
             {
                 return 0;
             }

             if (cell.IsATrap() || !cell.CanStay || !cell.IsAccessible(fighterInTargetCell))
             {
                 return 0;
             }

             bool cellInSparse = hexCordsInLine.Contains(_coord);
             if (cellInSparse)
             {
                 weight = 1;
             }
             else
             {
                 weight = 0;
             }
             return weight;
         }, true);

        if (!isValidPath)
        {
            // Without a valid path the line is cut at its first blocked cell. For [A, B, trap, D,
            // target] the scan stops at 2, and RemoveRange(2, 3) leaves [A, B]. With no blocked
            // cell, i reaches Count and nothing is removed.
            if (hexCordsInLine.Count > 0)
            {
                //not a valid path force it to be wahtever we have clos  to it
                bool foundFreeCell = false;
                int i = 0;
                while (!foundFreeCell && i < hexCordsInLine.Count)
                {
                    HexCoord cord = hexCordsInLine[i];
                    FENLAREXGridCell cell = grid.GetCell(cord);
                    bool cannotGoThere = cell.IsATrap() || !cell.CanStay || !cell.IsAccessible();
                    if (cannotGoThere)
                    {
                        foundFreeCell = true;
                    }
                    else
                    {
                        i++;
                    }
                }
                hexCordsInLine.RemoveRange(i, hexCordsInLine.Count - i);
            }
        }

        List<HexCoord> targetCoordinate = new List<HexCoord>();

        // Zero or one remaining cells fall back to the fighter's own cell; otherwise the last two
        // line cells are the candidate end points.
        if (hexCordsInLine.Count == 0)
        {
            targetCoordinate.Add(firstCordInLine);
        }
        if (hexCordsInLine.Count == 1)
        {
            targetCoordinate.Add(firstCordInLine);
        }
        else if (hexCordsInLine.Count >= 2)
        {
            targetCoordinate.Add(hexCordsInLine[hexCordsInLine.Count - 1]);
            targetCoordinate.Add(hexCordsInLine[hexCordsInLine.Count - 2]);
        }

        Dictionary<HexCoord, List<AbstractFighter>> fightersAtneighbours = new Dictionary<HexCoord, List<AbstractFighter>>();

        List<HexCoord> potentialTargets = new List<HexCoord>();
        for (int i = 0; i < targetCoordinate.Count; i++)
        {
            HexCoord coord = targetCoordinate[i];
            // Each candidate is keyed once even when several neighbours hold opposing fighters,
            // and those fighters accumulate in its list.
            List<HexCoord> neighbourCoords = new List<HexCoord>(coord.Neighbors(0));
            for (int j = 0; j < neighbourCoords.Count; j++)
            {
                FENLAREXGridCell cell = grid.GetCell(neighbourCoords[j]);
                AbstractFighter f = cell.GetFighterIfAny(!fighter.IsPlayer);
                if (f != null)
                {
                    if (!fightersAtneighbours.ContainsKey(coord))
                    {
                        fightersAtneighbours.Add(coord, new List<AbstractFighter>());
                        potentialTargets.Add(coord);
                    }
                    fightersAtneighbours[coord].Add(f);
                }
            }
        }

        foreach (KeyValuePair<HexCoord, List<AbstractFighter>> entry in fightersAtneighbours)
        {
            FENLAREXGridCell targetCellToColor = grid.GetCell(entry.Key);
            targetCellToColor.Color = Color.white;
        }

        grid.ResetForNewRound();
    }

    #endregion
}
