/*
 * Builds one EEPROM entry from split text: words[0] is the index, words[1] the name, words[2] a
 * byte 0–255. Convert throws on anything else.
 */
using System;

namespace TalbeNia.Service.EEPROM
{
	public struct EEPROMDataItem
	{
		public int Index;
		public string Name;
		public byte Data;

		public static EEPROMDataItem Parse(string[] words)
		{
			EEPROMDataItem result = new EEPROMDataItem();
			result.Index = Convert.ToInt32(words[0]);
			result.Name = words[1];
			result.Data = Convert.ToByte(words[2]);
			return result;
		}
	}
}
