/*
 * Integer order indexes for steps. A gap of ten between values leaves room to insert a step
 * between neighbors, as project file associations at 325 sits between 320 and 330.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
    public static class StepOrderIndexes
    {
        public const int LEGACY_FAVORITES_STEP_INDEX = 200; // legacy
        
        public const int APPLICATIONS_STEP_INDEX = 300;
        public const int SOFTWARE_STORE_STEP_INDEX = 310;
        public const int SUPPORT_STEP_INDEX = 320;
        public const int PROJECT_FILES_ASSOCIATIONS_STEP_INDEX = 325;
        public const int TRAINING_STEP_INDEX = 330;
        public const int FORUM_STEP_INDEX = 340;
        public const int TECHGUIDE_STEP_INDEX = 350;
    }
}
