// The host's part of the arena tester scenes (AITester, RectLineTester): their gladiator stands on the grid as a combat
// places one (CombatManager initializes its fighters on the grid), once the scene's objects are awake.
using UnityEngine;

namespace Host
{
    public class TesterGladiator : MonoBehaviour
    {
        private void Start()
        {
            this.GetComponent<AbstractFighter>().Initialize(FindObjectOfType<FENLAREXGrid>(), 1f, true);
        }
    }
}
