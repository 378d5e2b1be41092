/*
 * Sets up the single main-menu option table by filling the inherited options map, keyed by the
 * label constants below. Entries holding null are plain actions, and the rest carry a current
 * setting: board size, difficulty, and on or off switches for sound and music.
 */
using System;

namespace Constructor
{
    public sealed class MainOptions : Options
    {
        public enum BoardSize
        {
            Small, Medium, Large
        }

        public static MainOptions Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Created when the type is initialized; the private constructor allows no other instance.
        /// </summary>
        private static readonly MainOptions instance =  new MainOptions();

        /// <summary>
        /// Each constant is both the menu label and the lookup key. SoundProxy reads the Sound and
        /// Music entries by these keys and unboxes them as Options.Switch, so those values must
        /// stay Switch.
        /// </summary>
        public const string StartOption = "Build Something New";
        public const string BoardSizeOption = "Board Size";
        public const string ResumeOption = "Resume Last Creation";
        public const string LoadSavedOption = "Load";
        public const string ChallengeOption = "Play Challenge Mode";
        public const string DifficultyOption = "Difficulty";
        public const string HelpOption = "Help";
        public const string AwardsOption = "Awards";
        public const string SoundOption = "Sound";
        public const string MusicOption = "Music";
        public const string ControlsOption = "Controls";
        public const string BuyGameOption = "Unlock Full Version";
        public const string ThankYouOption = "A Thank-You Note";
        public const string QuitOption = "Quit";
     
        /// <summary>
        /// The defaults are a small board, Easy difficulty, and sound and music both on.
        /// </summary>
        private MainOptions() {
            options[StartOption] = new Option(StartOption, null);
            options[BoardSizeOption] = new Option(BoardSizeOption, BoardSize.Small);
            options[ResumeOption] = new Option(ResumeOption, null);
            options[LoadSavedOption] = new Option(LoadSavedOption, null);
            options[ChallengeOption] = new Option(ChallengeOption, null);
            options[DifficultyOption] = new Option(DifficultyOption, Difficulty.Easy);
            options[HelpOption] = new Option(HelpOption, null);
            options[AwardsOption] = new Option(AwardsOption, null);
            options[SoundOption] = new Option(SoundOption, Switch.On);
            options[MusicOption] = new Option(MusicOption, Switch.On);
            options[ControlsOption] = new Option(ControlsOption, null);
            options[BuyGameOption] = new Option(BuyGameOption, null);
            options[ThankYouOption] = new Option(ThankYouOption, null);
            options[QuitOption] = new Option(QuitOption, null);
        }

    }
}
