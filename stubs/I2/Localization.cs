// Stand-in for I2 Localization's Localize and LocalizationManager: the game ships no translations, so a term translates to itself.
namespace I2.Loc
{
	public class Localize : UnityEngine.MonoBehaviour
	{
		/// <summary>The translation being applied, which OnModifyLocalization callbacks may edit.</summary>
		public static string MainTranslation;
	}

	public static class LocalizationManager
	{
		public static string GetTermTranslation(string Term)
		{
			return Term;
		}
	}
}
