/*
 * The enums group step numbers by tutorial, and each member has an explicit value. The value is
 * what gets reported, so gaps such as NewCombatTutorial starting at 2 or TrainingTutorial skipping
 * 1 and 2 are deliberate. Renumbering a member changes the reported data.
 */
namespace TutorialBases
{
    /// <summary>
    /// The analytics step numbers each tutorial reports (TutorialConsumableStage.RaiseEvent).
    /// </summary>
    public static class Events
    {
        public enum CaravanTutorial
        {
            STEP_1 = 1
        }

        public enum DialogAfterLevelUpTutorial
        {
            STEP_0 = 0
        }

        public enum FirstChallengeTutorial
        {
            STEP_1 = 1,
            STEP_2 = 2,
            STEP_3 = 3,
            STEP_4 = 4
        }

        public enum FirstEpicChallengeTutorial
        {
            STEP_1 = 1,
            STEP_2 = 2
        }

        public enum FirstHardChallengeTutorial
        {
            STEP_1 = 1,
            STEP_2 = 2
        }

        public enum MissionOneTutorial
        {
            STEP_1 = 1,
            STEP_2 = 2,
            STEP_3 = 3,
            STEP_4 = 4
        }

        public enum MultiplayerCombatTutorial
        {
            STEP_1 = 1
        }

        public enum NewCombatTutorial
        {
            STEP_2 = 2,
            STEP_3 = 3,
            STEP_4 = 4
        }

        /// <summary>
        /// STEP_5_1 follows STEP_5 as step 6.
        /// </summary>
        public enum TrainingTutorial
        {
            STEP_0 = 0,
            STEP_3 = 3,
            STEP_4 = 4,
            STEP_5 = 5,
            STEP_5_1 = 6
        }
    }
}
