/*
 * Singleton configuration store that keeps the whole INI text in a single PlayerPrefs entry,
 * STORED_PREFS.
 */
using Priteza.WP.Serialization;
using UnityEngine;

namespace FrontEnd.UnityGL.Interaction.Storage
{
    class PlayerPrefsPersistantStorageProvider : IniPersistantConfigurationProviderBase
    {
        private static PlayerPrefsPersistantStorageProvider persistantStorageProvider;

        public static PlayerPrefsPersistantStorageProvider Instance
        {
            get
            {
                if (persistantStorageProvider == null)
                {
                    persistantStorageProvider = new PlayerPrefsPersistantStorageProvider();
                }
                return persistantStorageProvider;
            }
        }

        /// <summary>
        /// The base class receives the INI parsed from the stored text, which is empty on the first
        /// run.
        /// </summary>
        private PlayerPrefsPersistantStorageProvider() : base(LoadIni())
        {
        }

        static IniFile LoadIni()
        {
            var iniFile = new IniFile();
            iniFile.Load(PlayerPrefs.GetString("STORED_PREFS", string.Empty));
            return iniFile;
        }

        protected override void Save()
        {
            // Writes the serialized INI back under the same key that LoadIni reads.
            PlayerPrefs.SetString("STORED_PREFS", IniFile.Save());
        }
    }
}
