// Stand-in for the script host's settings class (ScriptHookVDotNet): a small working ini reader and
// writer of [SECTION] and Key=value lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GTA
{
    public class ScriptSettings
    {
        string strFileName;
        Dictionary<string, Dictionary<string, string>> dcSections = new Dictionary<string, Dictionary<string, string>>();

        public static ScriptSettings Load(string filename)
        {
            ScriptSettings ssSettings = new ScriptSettings { strFileName = filename };
            string strSection = string.Empty;

            // A missing file makes ReadAllLines throw here, whereas the script host's class gives
            // empty settings.
            foreach (string _line in File.ReadAllLines(filename))
            {
                string strLine = _line.Trim();
                int iEquals = strLine.IndexOf('=');

                if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                {
                    strSection = strLine.Substring(1, strLine.Length - 2).Trim();
                }
                else if (iEquals > 0)
                {
                    ssSettings.SetValue(strSection, strLine.Substring(0, iEquals).Trim(), strLine.Substring(iEquals + 1).Trim());
                }
            }

            return ssSettings;
        }

        /// <summary>
        /// Converts the stored text to T, an enum by its name; gives defaultValue where the key is absent.
        /// </summary>
        public T GetValue<T>(string section, string name, T defaultValue)
        {
            Dictionary<string, string> dcKeys;
            string strValue;

            if (!dcSections.TryGetValue(section, out dcKeys) || !dcKeys.TryGetValue(name, out strValue))
                return defaultValue;

            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), strValue, true);

            // Text that does not convert throws here, whereas the script host's class returns
            // defaultValue.
            return (T)Convert.ChangeType(strValue, typeof(T), CultureInfo.InvariantCulture);
        }

        public void SetValue<T>(string section, string name, T value)
        {
            if (!dcSections.ContainsKey(section))
                dcSections[section] = new Dictionary<string, string>();

            dcSections[section][name] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void Save()
        {
            StringBuilder sbText = new StringBuilder();

            foreach (KeyValuePair<string, Dictionary<string, string>> _section in dcSections)
            {
                if (sbText.Length > 0)
                    sbText.Append('\n');

                sbText.Append('[').Append(_section.Key).Append("]\n");

                foreach (KeyValuePair<string, string> _key in _section.Value)
                {
                    sbText.Append(_key.Key).Append('=').Append(_key.Value).Append('\n');
                }
            }

            File.WriteAllText(strFileName, sbText.ToString());
        }
    }
}
