/*
 * Checks that the first hit in a played first combat shows on screen. A handler on every fighter's
 * life module records the first life drop and its size. Once the fight reaches that hit, the
 * struck fighter's life bar must be visible and show its life percentage. An active floating label
 * must show the rounded, negated damage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>COMBAT-15: a hit in a played combat shows on the fighter: its life bar falls to its life's share and a
    /// damage label with the amount rises over it.</summary>
    public class FighterFeedbackTests : CombatTestBase
    {
        [Fact]
        public void FirstHit_LowersTheLifeBar_AndShowsTheDamageLabel()
        {
            Random.InitState(15);
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            PlaceFighter(cm, FighterTypes.SWORD_SHIELD, new Vector3(-3f, 0f, 0f));
            LifeModule hit = null;
            float damage = 0f;
            // Handlers go on both sides before the start, because the first hit can land on either
            // side.
            foreach (AbstractFighter fighter in cm.GetFighters(true).Concat(cm.GetFighters(false)))
            {
                fighter.MyLifeModule.OnLifeChange += (_who, _current, _previous, _percentage) =>
                {
                    // Only the first decrease is kept; later changes and any rise in life are
                    // ignored.
                    if (hit == null && _current < _previous)
                    {
                        hit = _who;
                        damage = _previous - _current;
                    }
                };
            }
            cm.StartCombat();

            Assert.True(StepUntil(() => hit != null, 3000));

            AbstractFighter target = cm.GetFighters(true).Concat(cm.GetFighters(false)).Single(f => f.MyLifeModule == hit);
            LifeBar bar = Object.FindObjectsOfType<LifeBar>().Single(b => b.Fighter == target);
            Assert.True(bar.gameObject.activeSelf);
            Assert.True(bar.slider.value < 1f);
            Assert.Equal(hit.GetPercentage(), bar.slider.value);
            // A drop from 100 to 82.6 gives a damage of 17.4, which is shown as -17.
            string amount = Mathf.RoundToInt(-damage).ToString();
            // Trailing exclamation marks on the label are ignored.
            Assert.Contains(Object.FindObjectsOfType<FloatingLabel>(), l => l.gameObject.activeSelf && l.myLabel.text.TrimEnd('!') == amount);
        }
    }
}
