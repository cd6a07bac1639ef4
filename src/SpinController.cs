/*
 * Builds and scores the spin wheel for the active season event, one round at a time, from its
 * SpinConfigurator. Init must run first, because it creates the piece lists and reads the round
 * count. NextRound advances actualRound from -1 and builds that round's slices, separators and
 * glows, giving each prize a reward unless it is a dead slice. GenerateAndGetRewardAngle then
 * picks a slice by weight, shrinking dead slices as retries in the round grow, and returns an
 * angle inside it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinController : MonoBehaviour
{
    public SpinPiece spinPieceTemplate;
    public SpinPieceGlow spinPieceGlowTemplate;
    /// <summary>
    /// Counts retries across the whole run and is reset only by GoBackSpin, while roundRetries also
    /// resets each round.
    /// </summary>
    public int actualRetrys = 0;
    public GameObject separator;
    public ChestRewardGenerator rewardGenerator;
    /// <summary>
    /// Evaluated at the round's retry count to scale dead slice weights; a value of 0.5 halves
    /// their chance.
    /// </summary>
    public AnimationCurve deadReductionChancesByRetry;

    public SpinConfigurator SpinConfigurator
    {
        get;
        private set;
    }

    /// <summary>
    /// -1 before the first round; NextRound moves it to 0.
    /// </summary>
    public int actualRound = -1;
    private int maxRounds;
    private List<SpinPiece> roundSpinPieces;
    private List<SpinPieceGlow> roundSpinGlowPieces;
    private List<GameObject> separatorList;
    private int roundRetries;

    public void Init()
    {
        roundSpinPieces = new List<SpinPiece>();
        roundSpinGlowPieces = new List<SpinPieceGlow>();
        separatorList = new List<GameObject>();

        this.SpinConfigurator = SeasonEventsManager.Instance.ActiveSeasonEvent.SpinConfiguratorSO;
        maxRounds = this.SpinConfigurator.rounds.Count;
    }

    public void StartNewRound()
    {
        GenerateRoundRewards(actualRound);
    }

    public void GenerateRoundRewards(int _round)
    {
        if (this.SpinConfigurator != null)
        {
            // The previous round's objects are destroyed first, so only one round's wheel exists
            // at a time.
            ClearSpin();

            // _round must be a valid index into rounds.
            SpinRound round = this.SpinConfigurator.rounds[_round];

            float accumulativeInitSlice = 0;
            // Separator angles start at -180 and advance by each piece's share of 360 degrees, so
            // each separator sits at the start of its prize's slice; a realPieceWeight of 0.25
            // moves the next separator 90 degrees on.
            float accumulativeInitAngle = -180;

            // The sum of visual weights, handed to each piece as sumRoundWeight.
            float totalSliceWeight = 0;
            foreach (SpinPrize spinPrize in round.prizes)
            {
                totalSliceWeight += spinPrize.visualWeight;
            }


            foreach (SpinPrize spinPrize in round.prizes)
            {
                /////////////separator
                GameObject separatorInstance = GameObject.Instantiate(separator);
                separatorInstance.gameObject.SetActive(true);
                separatorInstance.transform.SetParent(this.transform.parent, false);
                separatorInstance.transform.localEulerAngles = new Vector3(0, accumulativeInitAngle, 0);
                separatorInstance.transform.localPosition = new Vector3(0, -0.25f, 0);
                separatorList.Add(separatorInstance);
                /////////////separator  

                SpinPiece spinPieceInstance = GameObject.Instantiate(spinPieceTemplate);
                SpinPieceGlow spinPieceGlowInstance = GameObject.Instantiate(spinPieceGlowTemplate);
                spinPieceGlowInstance.gameObject.SetActive(true);
                spinPieceGlowInstance.transform.SetParent(this.transform, false);

                RewardCollection rewardInstance = null;

                if(!spinPrize.isDead)
                {
                    RewardsRegistry rewardRegistry = GenerateRewardRegistry(spinPrize);

                    // Only the first reward in order is shown on the piece; dead slices and empty
                    // registries leave it null.
                    if (rewardRegistry.HasRewards())
                    {
                        rewardInstance = rewardRegistry.GetAllRewardsInOrder()[0];
                    }
                }

                spinPieceInstance.rewardCollection = rewardInstance;
                spinPieceInstance.prize = spinPrize;
                spinPieceInstance.gameObject.SetActive(true);
                // Set before the piece is added, so it holds the piece's 0-based position in the
                // round.
                spinPieceInstance.totalPieces = roundSpinPieces.Count;
                spinPieceInstance.sumRoundWeight = totalSliceWeight;
                spinPieceInstance.Glow = spinPieceGlowInstance;
                spinPieceInstance.transform.SetParent(this.transform, false);

                // realPieceWeight is read only after ConfigureSpinPiece has run with the fields
                // assigned above.
                spinPieceInstance.ConfigureSpinPiece(accumulativeInitSlice);
                accumulativeInitSlice += spinPieceInstance.realPieceWeight * 360f;
                accumulativeInitAngle += spinPieceInstance.realPieceWeight * 360f;


                roundSpinGlowPieces.Add(spinPieceGlowInstance);
                roundSpinPieces.Add(spinPieceInstance);
            }

        }

    }

    /// <summary>
    /// Wraps the prize's item or loot table in a one-roll chest reward of the prize's rarity and
    /// generates it at the fighters' tweaked metalevel.
    /// </summary>
    private RewardsRegistry GenerateRewardRegistry(SpinPrize _prize)
    {
        string itemOrPath = _prize.itemOrLootTable;
        ChestReward.ChestRewardInfo _rewards = new ChestReward.ChestRewardInfo();
        ChestReward.ItemOrLootTable loottable = new ChestReward.ItemOrLootTable();
        loottable.itemOrPath = itemOrPath;
        loottable.quantityOrRolls = 1;
        loottable.rarity = _prize.rarity;
        _rewards.ramdomContent.Add(loottable);

        int level = GameFSM.gameData.GetFightersTweakedMetalevel();

        return rewardGenerator.GenerateReward(_rewards, level);
    }

    private float GetDeadSliceWeightReduction()
    {
        float chancesReduced = deadReductionChancesByRetry.Evaluate(roundRetries);

        return chancesReduced;
    }

    /// <summary>
    /// Draws a weighted slice, counting dead slices at realWeight times the curve value. With
    /// weights dead 50, 30 and 20 and a curve value of 0.5, the total is 75; a draw of 40 passes
    /// the dead slice at 25 and stops at the 30 slice, since 55 is at least 40. Returns 0 when
    /// nothing is selected.
    /// </summary>
    public int GenerateAndGetRewardAngle()
    {
        int selectedAngle = 0;
        float totalWeight = 0;
        foreach (SpinPiece spinPiece in roundSpinPieces)
        {
            if (spinPiece.prize.isDead)
            {
                totalWeight += spinPiece.prize.realWeight * GetDeadSliceWeightReduction();
            }
            else
            {
                totalWeight += spinPiece.prize.realWeight;
            }
        }

        float randomWeight = Random.Range(0, totalWeight);

        SpinPiece selectedSlice = null;

        float accumulativeSlice = 0;

        // The walk uses pieces sorted by descending realWeight; the sort reorders roundSpinPieces
        // itself, so GetSpinPieces reflects the new order afterwards.
        List<SpinPiece> pieces = OrderPrizesListByWeight(roundSpinPieces);
        foreach (SpinPiece spinPiece in pieces)
        {
            if (spinPiece.prize.isDead)
            {
                accumulativeSlice += spinPiece.prize.realWeight * GetDeadSliceWeightReduction();
            }
            else
            {
                accumulativeSlice += spinPiece.prize.realWeight;
            }

            if (randomWeight <= accumulativeSlice)
            {
                selectedSlice = spinPiece;
                accumulativeSlice = 0;
                randomWeight = 0;
                break;
            }
        }

        if (selectedSlice != null)
        {
            // Keeps the angle 15% of the slice width away from each edge: a slice from 30 to 90
            // yields an angle between 39 and 81, truncated to an int.
            float safeMargin = (selectedSlice.initRadialPos - selectedSlice.finalRadialPos) * 0.15f;
            selectedAngle = (int)Random.Range(selectedSlice.finalRadialPos + safeMargin, selectedSlice.initRadialPos - safeMargin);
        }

        return selectedAngle;
    }

    /// <summary>
    /// A swap sort into descending realWeight that also swaps equal weights. It reorders and
    /// returns the list passed in.
    /// </summary>
    public List<SpinPiece> OrderPrizesListByWeight(List<SpinPiece> _spinPieces)
    {
        List<SpinPiece> orderedListPieces = new List<SpinPiece>();

        orderedListPieces = _spinPieces;

        for (int i = 0; i < orderedListPieces.Count; i++)
        {
            for (int j = i + 1; j < orderedListPieces.Count; j++)
            {
                SpinPiece index = orderedListPieces[i];
                SpinPiece index2 = orderedListPieces[j];
                int comparison = index.prize.realWeight.CompareTo(index2.prize.realWeight);
                if (comparison <= 0)
                {
                    SpinPiece auxiliarIndex = index;
                    orderedListPieces[i] = orderedListPieces[j];
                    orderedListPieces[j] = auxiliarIndex;
                }
            }

        }

        return orderedListPieces;
    }

    public void ClearSpin()
    {
        foreach (SpinPiece spinPiece in roundSpinPieces)
        {
            GameObject.Destroy(spinPiece.gameObject);
        }

        roundSpinPieces.Clear();

        foreach (SpinPieceGlow spinPieceGlow in roundSpinGlowPieces)
        {
            GameObject.Destroy(spinPieceGlow.gameObject);
        }

        roundSpinGlowPieces.Clear();

        foreach (GameObject separatorGO in separatorList)
        {
            GameObject.Destroy(separatorGO);
        }

        separatorList.Clear();
    }

    public void NextRound()
    {
        actualRound++;
        roundRetries = 0;
        // With three rounds, indices 0 to 2 are built; the call that reaches 3 builds nothing and
        // IsFinalRound becomes true.
        if (!IsFinalRound())
        {
            StartNewRound();
        }
    }

    public bool IsFinalRound()
    {
        // True one past the last round index, not on the last round itself.
        return actualRound == maxRounds;
    }

    public List<SpinPiece> GetSpinPieces()
    {
        return roundSpinPieces;
    }

    public void ResetSpin()
    {
        // Returns to round -1 and then advances, so the wheel restarts at round 0 with both retry
        // counters cleared.
        GoBackSpin();
        NextRound();
    }

    public void GoBackSpin()
    {
        actualRound = -1;
        actualRetrys = 0;
        roundRetries = 0;
        ClearSpin();
    }

    public void AddRetry()
    {
        actualRetrys++;
        // Both counters rise; roundRetries feeds the dead slice reduction until the next round
        // resets it.
        roundRetries++;
    }
}
