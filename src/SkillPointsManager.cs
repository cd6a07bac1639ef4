using System;
using UnityEngine;

/// <summary>
/// The skill points of one side. The side starts a combat with its initial points, gains points
/// each time one of its fighters starts a step and each time an opponent dies, and spends them on
/// active skills. OnPointsModified(new, old, silently) tells the HUD.
/// </summary>
public class SkillPointsManager : MonoBehaviour
{
    public event Action<int, int, bool> OnPointsModified;

    [SerializeField]
    private int initialSkillPoints = 3;
    [SerializeField]
    private int pointsPerStep = 1;
    [SerializeField]
    private int pointsPerKill = 1;
    [SerializeField]
    private int pointsPerNewRound = 2;
    [SerializeField]
    private int maxSkillPoints = 20;

    public int SkillPoints { get; private set; }

    private AbstractFighter[] ownFighters = new AbstractFighter[0];
    private AbstractFighter[] opponentFighters = new AbstractFighter[0];

    /// <summary>
    /// Starts a combat (or a round) for the side; with _reset the points go back to the initial
    /// amount, otherwise the side keeps what it had.
    /// </summary>
    public void Initialize(AbstractFighter[] _ownFighters, AbstractFighter[] _opponentFighters, bool _reset, int _round)
    {
        this.Unsubscribe();
        this.ownFighters = _ownFighters ?? new AbstractFighter[0];
        this.opponentFighters = _opponentFighters ?? new AbstractFighter[0];

        if (_reset)
        {
            this.SetPoints(this.initialSkillPoints, true);
        }
        else
        {
            this.SetPoints(this.SkillPoints, true);
        }

        TurnsManager.OnTurnStepStarts += this.HandleOnTurnStepStarts;
        foreach (AbstractFighter opponent in this.opponentFighters)
        {
            opponent.MyLifeModule.OnKill += this.HandleOnOpponentKilled;
        }
    }

    public void IncreasePointsForNewRound(int _round)
    {
        this.AddSkillPoints(this.pointsPerNewRound, false);
    }

    public void ResetSkillPoints()
    {
        this.SetPoints(0, true);
    }

    public void AddSkillPoints(int _points, bool _silently)
    {
        this.SetPoints(this.SkillPoints + _points, _silently);
    }

    public void SubstractSkillPoints(int _points)
    {
        this.SetPoints(this.SkillPoints - _points, false);
    }

    private void SetPoints(int _points, bool _silently)
    {
        int old = this.SkillPoints;
        this.SkillPoints = Mathf.Clamp(_points, 0, this.maxSkillPoints);
        if (this.OnPointsModified != null)
        {
            this.OnPointsModified(this.SkillPoints, old, _silently);
        }
    }

    private void HandleOnTurnStepStarts(ITurnTarget _target)
    {
        if (Array.IndexOf(this.ownFighters, _target as AbstractFighter) >= 0)
        {
            this.AddSkillPoints(this.pointsPerStep, false);
        }
    }

    private void HandleOnOpponentKilled(GameObject _who)
    {
        _who.GetComponent<LifeModule>().OnKill -= this.HandleOnOpponentKilled;
        this.AddSkillPoints(this.pointsPerKill, false);
    }

    private void Unsubscribe()
    {
        TurnsManager.OnTurnStepStarts -= this.HandleOnTurnStepStarts;
        foreach (AbstractFighter opponent in this.opponentFighters)
        {
            if (opponent != null)
            {
                opponent.MyLifeModule.OnKill -= this.HandleOnOpponentKilled;
            }
        }
    }

    private void OnDestroy()
    {
        this.Unsubscribe();
    }
}
