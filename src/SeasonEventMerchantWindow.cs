/*
 * Shows the active season event's merchant: a countdown to the event end, weapon thumbnails taken
 * from the event's theme paths, chest panels, and a HUD limited to the event's two key resources.
 * Open fetches the active event, and without one only the HUD change and the hidden background
 * take effect. Thumbnails and chest panels are set up on the first Initialize only; later opens
 * just refresh the chests' resource info. The thumbnails are destroyed on scene exit. Chests call
 * ShowRewards after a payment, which records the spend, closes the windows and opens the rewards
 * window. Close restores the full HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;


public class SeasonEventMerchantWindow : FENLAREXWindow {

    public Text time;
    /// <summary>
    /// Read in parallel with weapons: thumbnail i loads weapons[i], so weapons must have at least
    /// as many entries.
    /// </summary>
    public SeasonEventMerchantWindowWeapons[] weaponsThumbsnails;
    /// <summary>
    /// Replaced by the event's theme weapon paths when an active event exists.
    /// </summary>
    public string [] weapons;
    public SeasonEventMerchantWindowChest[] chests;
    public ChestRewardGenerator rewardGenerator;
    public Image eventBackground;

    /// <summary>
    /// True until the first Initialize with an active event. Nothing shown sets it back, so later
    /// opens only update resources.
    /// </summary>
    bool runThumbanails = true;
    SerializableSeasonEvent seasonEvent;

    public override void Open()
    {
        base.Open();
        // Stays hidden until ImageDonwloaded receives a texture and assigns the sprite.
        eventBackground.gameObject.SetActive(false);
        EventTracker.Instance.EventSeasonMerchant();
        seasonEvent = SeasonEventsManager.Instance.GetActiveSeasonEvent();
        if (seasonEvent != null)
        {
            weapons = seasonEvent.GetThemeWeaponsPaths();
        }
        ResourceTypes normalChestResourceType = SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.NormalKey);
        ResourceTypes specialChestResourceType = SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.SpecialKey);
        // Only these two resource types show on the HUD until Close calls RestoreResources.
        CityHud.Instance.EnableSpecificResources(new ResourceTypes[] { normalChestResourceType, specialChestResourceType });
        if (seasonEvent != null)
        {
            // The download finishes later, possibly after the window has closed, which is why the
            // callback checks IsOpened.
            ImageDownloader.Instance.GetImage(seasonEvent.imgUrl, ImageDonwloaded, true);
        }
        if (seasonEvent != null)
        {
            Initialize();
            // Runs UpdateTimer immediately and then once every second.
            InvokeRepeating("UpdateTimer", 0, 1);
        }
    }
    public override void Close(bool _withAnimation = true)
    {
        CityHud.Instance.RestoreResources();
        base.Close(_withAnimation);
    }
    void Initialize()
    {
        if (runThumbanails)
        {
            // Subscribed together with the one-time thumbnail creation; DeleteThumbnails removes
            // the handler itself.
            GameFSM.SceneExit += DeleteThumbnails;
            InitializeWeapons();
            InitializeChests();
            runThumbanails = false;
        }
        else
        {
            UpdateResources();
        }

    }

    /// <summary>
    /// Instantiates a 3d snapshot of the weapon using its path with a thumbnail to display it on the user screen.
    /// </summary>
    public void InitializeWeapons()
    {
        for (int i = 0; i < weaponsThumbsnails.Length; i++)
        {
            weaponsThumbsnails[i].Initialize(weapons[i]);
        }
    }

    /// <summary>
    /// Each weapon thumbnail object must also carry a Thumbnail component.
    /// </summary>
    public void DeactivateWeapons()
    {
        for (int i = 0; i < weaponsThumbsnails.Length; i++)
        {
            weaponsThumbsnails[i].GetComponent<Thumbnail>().DestroyThumbnail();
        }
    }

    /// <summary>
    /// Initializes the fields for the chest rewards.
    /// </summary>
    public void InitializeChests()
    {
        for (int i = 0; i < chests.Length; i++)
        {
            chests[i].Initialize(seasonEvent, this);
        }
    }

    public void UpdateResources()
    {
        for (int i = 0; i < chests.Length; i++)
        {
            chests[i].UptadeResourcesInfo();
        }
    }
    public void DeactivateChest()
    {
        for (int i = 0; i < chests.Length; i++)
        {
            chests[i].thumbnail.DestroyThumbnail();
        }
    }

    public void DeleteThumbnails()
    {
        // Unsubscribing first means one scene exit triggers the cleanup only once per
        // subscription.
        GameFSM.SceneExit -= DeleteThumbnails;
        DeactivateChest();
        DeactivateWeapons();
    }

    /// <summary>
    /// Called from the UI, to close the window and go to the Rewards window.
    /// </summary>
    public void ShowRewards(string _chestKind, FENLAREXResourcesCollection[] _cost, string _chestPath, ChestReward.ChestRewardInfo _chestContent)
    {
        // The cost is recorded before closing. Close restores the HUD, CloseAll closes the other
        // windows, and the reward is generated from the chest contents and the fighters' tweaked
        // metalevel.
        EventTracker.Instance.RemoveResources(_cost,EventTracker.ResourcesEventsTypes.SeasonMerchant, _chestKind);
        this.Close();
        FENLAREXWindow.CloseAll();
        CityHud.Instance.OpenMerchantsRewardsWindow(rewardGenerator.GenerateReward(_chestContent, GameFSM.gameData.GetFightersTweakedMetalevel(), _chestPath, true), _chestPath);
        
    }

    /// <summary>
    /// Called from a method invoke each second.
    /// </summary>
    public void UpdateTimer()
    {
        // Remaining seconds between the event end and the server clock, not the device clock.
        var diff = (seasonEvent.EndDateTime - TimeManager.Instance.GetServerTime()).TotalSeconds;
        time.text = GetPendingTime(diff);
    }
    /// <summary>
    /// Time calculator in the format: 10d 21h 03m 45s
    /// </summary>
    public string GetPendingTime(double _seconds)
    {
        // For example, 937425 seconds is 10 days plus 73425, which gives 20h, 23m and 45s, so the
        // text is "10d 20h 23m 45s". For 3725 seconds the day part is omitted and the text is "01h
        // 02m 05s".
        System.TimeSpan timespan = System.TimeSpan.FromSeconds(_seconds);
        string timeText = string.Empty;
        int days = timespan.Days;
        int hours = timespan.Hours;

        if (days > 0)
        {
            timeText = days + "d ";
        }

        if (hours < 10)
        {
            timeText += "0";
        }
        timeText += hours + "h ";

        if (timespan.Minutes < 10)
        {
            timeText += "0";
        }

        timeText += timespan.Minutes + "m ";

        if (timespan.Seconds < 10)
        {
            timeText += "0";
        }

        timeText += timespan.Seconds + "s";

        return timeText;
    }

    public void ImageDonwloaded(Texture2D _image)
    {
        // Unity's overloaded equality makes this true for a destroyed window, so a late download
        // does nothing once the window is destroyed or closed.
        if (this == null || !IsOpened)
        {
            return;
        }

        // Uses the whole texture with a centered pivot.
        var sprite = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height), new Vector2(0.5f, 0.5f));
        if (sprite != null)
        {
            eventBackground.gameObject.SetActive(true);
            eventBackground.sprite = sprite;
        }

    }

}
