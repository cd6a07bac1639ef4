using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ShopScratchProbe : GameTest
    {
        private readonly ITestOutputHelper output;
        public ShopScratchProbe(ITestOutputHelper _output) { this.output = _output; }

        [Fact]
        public void Probe()
        {
            this.Boot();
            this.output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            this.output.WriteLine("shop " + (ShopManager.Instance != null) + " " + (ShopManager.Instance != null ? ShopManager.Instance.ShopItems.Count : -1));
            this.output.WriteLine("windows " + (GladiatorShopWindows.Instance != null));
            this.output.WriteLine("gamedata " + (GameFSM.gameData != null));
            this.output.WriteLine("ads " + (UnityEngine.Object.FindObjectOfType<FENLAREXAdsManager>() != null));
            this.output.WriteLine("offers " + (UnityEngine.Object.FindObjectOfType<ShopOffersManager>() != null));
            this.output.WriteLine("savings " + (UnityEngine.Object.FindObjectOfType<HardCoinsSavingsController>() != null));
            this.output.WriteLine("chestgen " + (UnityEngine.Object.FindObjectOfType<ChestRewardGenerator>() != null));
            this.output.WriteLine("tutorial " + (UnityEngine.Object.FindObjectOfType<Tutorial>() != null));
            this.output.WriteLine(Host.Program.Tree().Length.ToString());
        }
    }
}
