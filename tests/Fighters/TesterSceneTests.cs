using System.Collections.Generic;
using System.IO;
using System.Linq;
using Settworks.Hexagons;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The test harness scenes (--scene NAME) do what their code computes on their input: the statue counter and
    /// the presentation window on their GUI buttons, the fighters generator and the skin preview on their keys, the arena
    /// testers on a tapped cell.</summary>
    public class TesterSceneTests : FighterTestBase
    {
        [Fact]
        public void EachTesterScene_AnswersItsInput()
        {
            Random.InitState(5);
            this.BootCity();
            List<string> log = new List<string>();
            Application.logMessageReceived += (_text, _trace, _type) => log.Add(_text);
            TextWriter host = new StringWriter();

            Host.Program.OpenScene("OpenStatueTester");
            Host.Program.Command("gui STATUES", host);
            Assert.Equal(1000, System.Enum.GetNames(typeof(FighterTypes)).Sum(t => log.Where(l => l.StartsWith(t + ": ")).Sum(l => int.Parse(l.Substring(t.Length + 2)))));
            Host.Program.OpenScene("GladiatorPresentationWindowTester");
            Host.Program.Command("gui Show off", host);
            Assert.True(CityHud.Instance.gladiatorPresentationWindow.IsOpened);
            // Each shown gladiator's class is the unlock group of its own visual (not the first group's).
            HashSet<string> groups = new HashSet<string>();
            for (int i = 0; i < 4; i++)
            {
                Host.Program.Command("gui Complete", host);
                EngineLoop.Step(400);
                groups.Add(CityHud.Instance.gladiatorPresentationWindow.classNameLabel.text);
            }
            Assert.True(groups.Count > 1, string.Join(", ", groups));

            Host.Program.OpenScene("FightersGeneratorTester");
            Host.Program.Command("key Space", host);
            EngineLoop.Step(30);
            Assert.Equal(4, Object.FindObjectsOfType<CityFighter>().Length);
            Host.Program.OpenScene("SkinTester");
            Host.Program.Command("key Space", host);
            Assert.EndsWith("(Clone)(Clone)", Assert.Single(Object.FindObjectsOfType<FighterVisualAspectConfigurator>()).name);

            Host.Program.OpenScene("RectLineTester");
            Combat.ArenaTests.Tap(new HexCoord(2, 0).Position3D());
            FENLAREXGrid grid = Object.FindObjectOfType<FENLAREXGrid>();
            Assert.Equal(new[] { "L0", "L1" }, new[] { grid.GetCell(new HexCoord(1, 0)).cellText.text, grid.GetCell(new HexCoord(2, 0)).cellText.text });
            Host.Program.OpenScene("AITester");
            Combat.ArenaTests.Tap(new HexCoord(2, 0).Position3D());
            grid = Object.FindObjectOfType<FENLAREXGrid>();
            Assert.Equal(new HexCoord(2, 0), Object.FindObjectOfType<AITester>().fighter.GetPoint());
            Assert.Contains(Object.FindObjectsOfType<FENLAREXGridCell>(), _c => _c.cellText.text == "0");
        }
    }
}
