/*
 * Builds the in-game menu's entries. Action entries carry null values. Sound and Music reuse the
 * Option objects from MainOptions, so changing them in either menu changes both.
 */
namespace Constructor
{
	public class GameOptions : Options
	{
		public const string SaveOption = "Save";
        public const string ResumeOption = "Resume";
		public const string ResetOption = "Clear the Board";
        public const string LeaveOption = "Exit to Main";

		public GameOptions()
		{
			options["Controls"] = new Option("Controls", null);
			options[SaveOption] = new Option(SaveOption, null);
			options["Load"] = new Option("Load", null);
            options[ResumeOption] = new Option(ResumeOption, null);
			options["Sound"] = MainOptions.Instance["Sound"];
			options["Music"] = MainOptions.Instance["Music"];
			options[ResetOption] = new Option(ResetOption, null);
			options[LeaveOption] = new Option(LeaveOption, null);
		}
	}
}
