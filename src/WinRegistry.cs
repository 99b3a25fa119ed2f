/*
 * Stores and reads settings under a fixed subkey of the current user's registry hive. Each name is
 * hashed and each value encrypted through GamePlayerPrefs. Integers take the same string path as
 * decimal text.
 */
using UnityEngine;
using Microsoft.Win32;

public class WinRegistry : MonoBehaviour
    {
        /// <summary>
        /// Opens the subkey and creates it when absent, so even a read with write set to false
        /// creates a missing key.
        /// </summary>
        private RegistryKey softKey(bool write = true)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey key = currentUser.OpenSubKey(string.Format(@"SOFTWARE\Ixtavel\IxtavelVRFJ"), write);
            if (key == null)
            {
                key = currentUser.CreateSubKey(string.Format(@"SOFTWARE\Ixtavel\IxtavelVRFJ"));
            }
            return key;
        }

        public void RegistryStringValue(string key, string value)
        {
            string _key = GamePlayerPrefs.GetHash(key);
            string _value = GamePlayerPrefs.Encrypt(value);
            using (RegistryKey regKey = this.softKey(true))
            {
                regKey.SetValue(_key, _value);
            }
        }

        public string GetStringValue(string key)
        {
            string _key = GamePlayerPrefs.GetHash(key);
            string key_value;
            using (RegistryKey regKey = softKey(false))
            {
                key_value = (string)regKey.GetValue(_key);
            }
            // A missing value and an empty string both come back as null, without being decrypted.
            if (string.IsNullOrEmpty(key_value))
            {
                return null;
            }
            return GamePlayerPrefs.Decrypt(key_value);
        }

        public void RegistryIntValue(string key, int value)
        {
            string _value = value.ToString();
            RegistryStringValue(key, _value);
        }

        public int GetIntValue(string key)
        {
            string str = GetStringValue(key);
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int i = 0;
            // On a parse failure TryParse leaves 0, so a missing or non-numeric value reads as 0;
            // a stored "42" gives 42.
            int.TryParse(str, out i);
            return i;
        }
}
