// Stand-in for the localization package's Language class: reads Languages/<sheet>.txt beside the
// program once, a line "KEY=Text" per string, and answers the text, or the key when it is missing.
using System;
using System.Collections.Generic;
using System.IO;

public static class Language
{
	static Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

	public static string Get(string key, string sheet)
	{
		if (!sheets.TryGetValue(sheet, out var texts))
		{
			texts = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Languages", sheet + ".txt")))
			{
				int split = line.IndexOf('=');
				if (split > 0) texts[line.Substring(0, split)] = line.Substring(split + 1);
			}
			sheets[sheet] = texts;
		}
		return texts.TryGetValue(key, out var text) ? text : key;
	}
}
