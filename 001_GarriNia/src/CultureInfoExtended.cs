/*
 * Maps a culture's two-letter language code to a Windows locale number from a small table that the
 * static constructor fills once. Any language missing from the table gets 1033.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GarriNia
{


	public class CultureInfoExtended : CultureInfo
	{
		private static readonly Dictionary<string, int> languageCodes;

		public int LCID
		{
			get
			{
				if (languageCodes.ContainsKey(TwoLetterISOLanguageName))
					return languageCodes[TwoLetterISOLanguageName];
				else
					return 1033;
			}
		}

		public CultureInfoExtended(string name) : base(name) { }

		static CultureInfoExtended()
		{
			languageCodes = new Dictionary<string, int>();
			languageCodes.Add("en", 1033);
			languageCodes.Add("es", 1034);
            languageCodes.Add("ru", 1049);
            languageCodes.Add("zh", 2052);
       }
    }
}
