/*
 * Manages the player's resources on top of the generic ResourcesManager, and looks up icon data
 * for each resource type from a ScriptableObject table. Awake publishes the manager as a static
 * instance. Initialize loads resources from game data and then applies the scrambled data. The
 * first initialization also registers a handler for clan orb donations. A donation is first
 * consumed on the server, and only then is it added as a clan orb resource and the game saved. The
 * small serializable subclasses fix the generic resource types to ResourceTypes.
 */
using Reborn;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FENLAREXResourcesDefinition : ScriptableObject
{
    public FENLAREXResourcesIcons[] resourcesArray;

    /// <summary>
    /// Scans the table linearly and returns the first entry whose type matches, so when several
    /// entries share a type the earliest one wins; returns null when nothing matches.
    /// </summary>
    public FENLAREXResourcesIcons GetResource(ResourceTypes _type)
    {
        foreach (FENLAREXResourcesIcons resourceData in resourcesArray)
        {
            if (resourceData.type == _type)
            {
                return resourceData;
            }
        }

        return null;
    }
}

[Serializable]
public class FENLAREXResourcesCollection : ResourcesCollection<ResourceTypes>
{
    public FENLAREXResourcesCollection()
    {
        // Used for deserialization.
    }

    /// <summary>
    /// Forwards the type and amount unchanged to the generic collection constructor.
    /// </summary>
    public FENLAREXResourcesCollection(ResourceTypes _type, int _cost) : base(_type, _cost)
    {
    }
}

[Serializable]
public class FENLAREXResourcesIcons : ResourcesIcons<ResourceTypes>
{

}

[Serializable]
public class FENLAREXResourceOptions : ResourcesOptions<ResourceTypes>
{

}

[Serializable]
public class FENLAREXResourcesStepEquation : ResourcesHCStepEquation
{
}

public class FENLAREXResourcesManager : ResourcesManager<ResourceTypes>
{
    public FENLAREXResourcesDefinition resourcesDefinition;
    public FENLAREXResourceOptions[] resourceOptions;

    /// <summary>
    /// Assigned in Awake, so if several managers exist the last one to wake is the one exposed.
    /// </summary>
    public static FENLAREXResourcesManager Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    /// <summary>
    /// Null game data is ignored entirely. Capacities start as an empty dictionary, and the
    /// scrambled data is applied after the base initialization so that it overrides the plain
    /// resource values.
    /// </summary>
    public void Initialize(GameData _gameData)
    {
        if (_gameData != null)
        {
            Initialize(_gameData.resources, new Dictionary<string, int>());
            OverwriteScrambledData(_gameData.scrambledData, _gameData.resources);
        }
    }

    /// <summary>
    /// Same two steps as Initialize, in the same order, but it goes through the overwrite path and
    /// does not register the donation handler again.
    /// </summary>
    public void OverwriteResources(GameData _gameData)
    {
        if (_gameData != null)
        {
            OverwriteResources(_gameData.resources);

            OverwriteScrambledData(_gameData.scrambledData, _gameData.resources);
        }
    }

    /// <summary>
    /// The orb handler is registered only while Initialized is false, and that check runs before
    /// base.Initialize, so later calls do not subscribe it again.
    /// </summary>
    public override void Initialize(Dictionary<string, int> _resources, Dictionary<string, int> _capacities)
    {
        if (!Initialized)
        {
            FENLAREXOnlineManager.Instance.AddRecievedOrbsCallback(OnClanOrbsReceive);
        }

        base.Initialize(_resources, _capacities);
    }

    /// <summary>
    /// Gives the base manager the options set in the inspector.
    /// </summary>
    protected override ResourcesOptions<ResourceTypes>[] GetResourceOptions()
    {
        return resourceOptions;
    }

    public FENLAREXResourcesIcons GetResourceIcon(ResourceTypes _type)
    {
        return resourcesDefinition.GetResource(_type);
    }

    /// <summary>
    /// Copies the base LastPayment list into an array of the concrete collection type. For example,
    /// a two-entry payment becomes a new array of two new objects holding the same type and
    /// quantity. Returns null when there is no last payment.
    /// </summary>
    public FENLAREXResourcesCollection[] GetLastPayment()
    {
        FENLAREXResourcesCollection[] lastPayment = null;

        if (LastPayment != null)
        {
            lastPayment = new FENLAREXResourcesCollection[LastPayment.Count];

            for (int i = 0; i < LastPayment.Count; i++)
            {
                ResourcesCollection<ResourceTypes> resource = LastPayment[i];

                lastPayment[i] = new FENLAREXResourcesCollection(resource.type, resource.quantity);
            }
        }

        return lastPayment;
    }

    /// <summary>
    /// The donation is acknowledged on the server before anything is granted. It is identified by
    /// its id when it has one, otherwise by its timestamp and the "OrbDonation" kind. Resources are
    /// added only in the success callback, so a failed consume grants nothing.
    /// </summary>
    public void OnClanOrbsReceive(OrbDonation donation)
    {
        if (!string.IsNullOrEmpty(donation.id))
        {
            FENLAREXOnlineManager.Instance.ConsumeMessage(donation.id, (success) =>
            {
                if (success)
                {
                    OnClanOrbsConsumed(donation);
                }
            });
        }
        else
        {
            FENLAREXOnlineManager.Instance.ConsumeMessage(donation.timestamp, "OrbDonation", (success) =>
            {
                if (success)
                {
                    OnClanOrbsConsumed(donation);
                }
            });
        }
    }

    /// <summary>
    /// Maps each orb colour to its clan orb resource. A colour outside the four cases adds nothing,
    /// but the game is still saved.
    /// </summary>
    private void OnClanOrbsConsumed(OrbDonation donation)
    {
        switch (donation.orbColor)
        {
            case OrbManager.OrbColor.BLUE:
                TryAdd(ResourceTypes.CLAN_BLUE_ORB, donation.amount);
                break;
            case OrbManager.OrbColor.PINK:
                TryAdd(ResourceTypes.CLAN_PINK_ORB, donation.amount);
                break;
            case OrbManager.OrbColor.GREEN:
                TryAdd(ResourceTypes.CLAN_GREEN_ORB, donation.amount);
                break;
            case OrbManager.OrbColor.ORANGE:
                TryAdd(ResourceTypes.CLAN_ORANGE_ORB, donation.amount);
                break;
        }

        SaveGameManager.Instance.SaveGame();
    }
}
