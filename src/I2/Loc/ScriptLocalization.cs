/*
 * Exposes translated strings for fixed terms by forwarding to
 * LocalizationManager.GetTermTranslation. The Get overloads differ only in which arguments the
 * caller chooses and which are filled with fixed values. Each property passes its own name as the
 * term and calls Get on every read, so this class stores nothing and each read reflects
 * LocalizationManager's state at that moment.
 */
using I2.Loc;

namespace I2.Loc {
	public static class ScriptLocalization
	{
		public static string Get (string Term)
		{
			// Only this overload lets right-to-left fixing follow
			// LocalizationManager.IsRight2Left, read at call time; the other overloads use the
			// caller's flag.
			return LocalizationManager.GetTermTranslation (Term, LocalizationManager.IsRight2Left);
		}
		
		public static string Get (string Term, bool FixForRTL)
		{
			// Fixed values fill in what the caller omits: 0 for the maximum line length and false
			// for ignoreNumbers and the last flag.
			return LocalizationManager.GetTermTranslation (Term, FixForRTL, 0, false, false);
		}

		public static string Get (string Term, bool FixForRTL, int maxLineLengthForRTL)
		{
			return LocalizationManager.GetTermTranslation (Term, FixForRTL, maxLineLengthForRTL, false, false);
		}

		public static string Get (string Term, bool FixForRTL, int maxLineLengthForRTL, bool ignoreNumbers)
		{
			// The last argument stays false in every overload that passes it, so callers cannot
			// set it through this class.
			return LocalizationManager.GetTermTranslation (Term, FixForRTL, maxLineLengthForRTL, ignoreNumbers, false);
		}
		
	    /// <summary>
	    /// Each property uses the one-argument Get, so its right-to-left handling follows the
	    /// current language setting.
	    /// </summary>
	    public static string celebration_1 { get { return Get("celebration_1"); } }
	    public static string celebration_2 { get { return Get("celebration_2"); } }
	    public static string celebration_3 { get { return Get("celebration_3"); } }
	    public static string celebration_4 { get { return Get("celebration_4"); } }
	    public static string celebration_5 { get { return Get("celebration_5"); } }
	    public static string celebration_6 { get { return Get("celebration_6"); } }
	    public static string celebration_7 { get { return Get("celebration_7"); } }
	    public static string celebration_8 { get { return Get("celebration_8"); } }
	    public static string levels_selected { get { return Get("levels_selected"); } }
	    public static string loading_tip_1 { get { return Get("loading_tip_1"); } }
	    /// <summary>
	    /// Listed in text order, so tip 10 comes before tip 2.
	    /// </summary>
	    public static string loading_tip_10 { get { return Get("loading_tip_10"); } }
	    public static string loading_tip_2 { get { return Get("loading_tip_2"); } }
	    public static string loading_tip_3 { get { return Get("loading_tip_3"); } }
	    public static string loading_tip_4 { get { return Get("loading_tip_4"); } }
	    public static string loading_tip_5 { get { return Get("loading_tip_5"); } }
	    public static string loading_tip_6 { get { return Get("loading_tip_6"); } }
	    public static string loading_tip_7 { get { return Get("loading_tip_7"); } }
	    public static string loading_tip_8 { get { return Get("loading_tip_8"); } }
	    public static string loading_tip_9 { get { return Get("loading_tip_9"); } }
	    public static string modal_msg_1 { get { return Get("modal_msg_1"); } }
	    public static string modal_msg_2 { get { return Get("modal_msg_2"); } }
	    public static string modal_msg_3 { get { return Get("modal_msg_3"); } }
	    public static string modal_msg_4 { get { return Get("modal_msg_4"); } }
	    public static string modal_msg_5 { get { return Get("modal_msg_5"); } }

	}
}
