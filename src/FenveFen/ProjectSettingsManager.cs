namespace FenveFen
{
	/// <summary>
	/// The game's settings; analytics_manager_debug makes AnalyticsManager print its messages.
	/// </summary>
	public class ProjectSettingsManager
	{
		public static ProjectSettingsManager settings = new ProjectSettingsManager();

		public bool analytics_manager_debug;
	}
}
