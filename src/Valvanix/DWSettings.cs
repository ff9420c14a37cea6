// Own user settings (background music, vibrate): kept for the run, as the engine stand-in has no device storage.
using System.Collections.Generic;

namespace Valvanix
{
    public enum SettingName
    {
        BGM,
        Vibrate
    }

    public class DWSettings
    {
        private static DWSettings _instance;

        private readonly Dictionary<SettingName, string> _values = new Dictionary<SettingName, string>
        {
            { SettingName.BGM, "True" },
            { SettingName.Vibrate, "True" }
        };

        public static DWSettings Instance
        {
            get { return _instance ?? (_instance = new DWSettings()); }
        }

        public string GetConfigureInfo(SettingName name)
        {
            string value;
            return _values.TryGetValue(name, out value) ? value : string.Empty;
        }

        public bool GetConfigAsBool(SettingName name)
        {
            bool value;
            return bool.TryParse(GetConfigureInfo(name), out value) && value;
        }

        public void SetConfigureInfo(SettingName name, string value)
        {
            _values[name] = value;
        }

        public void SaveAllSetting()
        {
            foreach (KeyValuePair<SettingName, string> pair in _values)
                DW.Log("[DWSettings] " + pair.Key + "=" + pair.Value);
        }
    }
}
