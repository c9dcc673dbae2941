// Stand-in for ArabicSupport's ArabicFixer, which no registry serves here. Fix shapes Arabic text for
// a renderer that draws left to right: each letter takes its isolated, initial, medial or final
// presentation form by its neighbours, lam with alef becomes their ligature, and the letters come
// out in reverse order.
using System;
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		// How many forms each letter from U+0621 to U+064A has (0: not a letter here). A letter with 4
		// joins the next one; one with 2 joins only the one before. The isolated forms follow each
		// other from U+FE80, each letter's forms in the order isolated, final, initial, medial.
		const string FormCounts = "122224242444442222444444440000004444444224";
		static readonly Dictionary<char, char> isolated = new Dictionary<char, char>();
		static readonly Dictionary<char, char> lamAlef = new Dictionary<char, char> { { '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' } };

		static ArabicFixer ()
		{
			char form = '\uFE80';
			for (int i = 0; i < FormCounts.Length; i++)
			{
				if (FormCounts[i] == '0') continue;
				isolated[(char)(0x0621 + i)] = form;
				form += (char)(FormCounts[i] - '0');
			}
		}

		// Tatweel, the joining stroke, joins both ways.
		static int Forms (char c) => c == '\u0640' ? 4 : c >= '\u0621' && c <= '\u064A' ? FormCounts[c - 0x0621] - '0' : 0;

		public static string Fix (string text)
		{
			StringBuilder shaped = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				bool joinsBefore = i > 0 && Forms(text[i - 1]) == 4 && Forms(c) > 1;
				if (c == '\u0644' && i + 1 < text.Length && lamAlef.TryGetValue(text[i + 1], out char ligature))
				{
					shaped.Append((char)(ligature + (joinsBefore ? 1 : 0)));
					i++;
					continue;
				}
				if (!isolated.TryGetValue(c, out char form))
				{
					shaped.Append(c);
					continue;
				}
				bool joinsAfter = Forms(c) == 4 && i + 1 < text.Length && Forms(text[i + 1]) > 1;
				shaped.Append((char)(form + (joinsBefore && joinsAfter ? 3 : joinsAfter ? 2 : joinsBefore ? 1 : 0)));
			}
			char[] letters = shaped.ToString().ToCharArray();
			Array.Reverse(letters);
			return new string(letters);
		}
	}
}
