/*
 * Stores and reads small typed values in the Android preferences of the given Activity, keyed by
 * string. Each call fetches the activity's private store afresh, so nothing is cached between
 * calls. Reads use type-specific getters that return the caller's default when the key is absent.
 * Each write goes through its own editor and is committed before the method returns.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Android.Content;
using Android.App;
#endregion
namespace Engine
{
    public static class gameSettings
    {

        public static void saveSettings()
        {
        }

        public static void loadSettings()
        {
        }





        /// <summary>
        /// Only checks presence.
        /// </summary>
        public static bool keyExists(string Key, Activity act)
        {
            // Private preferences obtained through GetPreferences belong to this activity alone,
            // so a key written through another Activity is not seen here.
            ISharedPreferences prefs = act.GetPreferences(FileCreationMode.Private);

            return prefs.Contains(Key);
        }




        /// <summary>
        /// The overloads differ only in the default's type, which picks the getter; the generic
        /// parameter plays no part in the lookup.
        /// </summary>
        public static string GetValueOrDefault<T>(string Key, string defaultValue, Activity act)
        {
            ISharedPreferences prefs = act.GetPreferences(FileCreationMode.Private);

            return prefs.GetString(Key, defaultValue);
        }

        public static bool GetValueOrDefault<T>(string Key, bool defaultValue, Activity act)
        {
            ISharedPreferences prefs = act.GetPreferences(FileCreationMode.Private);

            return prefs.GetBoolean(Key, defaultValue);
        }

        public static int GetValueOrDefault<T>(string Key, int defaultValue, Activity act)
        {
            ISharedPreferences prefs = act.GetPreferences(FileCreationMode.Private);

            return prefs.GetInt(Key, defaultValue);
        }

        public static float GetValueOrDefault<T>(string Key, float defaultValue, Activity act)
        {
            ISharedPreferences prefs = act.GetPreferences(FileCreationMode.Private);

            return prefs.GetFloat(Key, defaultValue);
        }



        public static void DeleteKey(string Key, Activity act)
        {
            ISharedPreferences prefs = act.GetPreferences(FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = prefs.Edit();

            prefEditor.Remove(Key);
            // Commit writes synchronously before the method returns; its success flag is not
            // passed back to the caller.
            prefEditor.Commit();
        }


        /// <summary>
        /// Writes value under Key with the putter that matches its runtime type. Returns true only
        /// when the key was absent beforehand, so overwriting an existing key returns false even if
        /// the value changed.
        /// </summary>
        public static bool AddOrUpdateValue(string Key, Object value, Activity act)
        {
            bool valueChanged = false;
            ISharedPreferences prefs = act.GetPreferences(FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = prefs.Edit();

            // Checked before the write so the answer reflects the state before this call.
            valueChanged = !prefs.Contains(Key);

            // Boxed values are matched by exact type. A double or any other unlisted type reaches
            // none of the branches, so no entry is written, though the commit still runs.
            if (value is float)
            {
                prefEditor.PutFloat(Key, (float)value);
            }
            else if (value is bool)
            {
                prefEditor.PutBoolean(Key, (bool)value);
            }
            else if (value is int)
            {
                prefEditor.PutInt(Key, (int)value);
            }
            else if (value is long)
            {
                prefEditor.PutLong(Key, (long)value);
            }
            else if (value is string)
            {
                prefEditor.PutString(Key, ((string)value));
            }

            prefEditor.Commit();

            return valueChanged;
        }


    }
}
