/*
 * Static helpers shared across the applications: string emptiness checks, parsers that report
 * failure with a bool instead of throwing, one-shot timers that keep themselves alive until they
 * fire, launching the Windows shell, and reading and writing option values under a fixed per-user
 * registry key. The TryParse and TryGetOption methods take a ref argument and leave it unchanged
 * when they return false, except the string TryGetOption, which sets it to null for a value that
 * is not a string. SharedUtils and its two public nested classes have private constructors, so
 * they are used only through their static members.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

namespace EtiVo.Lib
{
	/// <summary>
	/// A he heterogenous grab bag of utilities used by the Eti* suite of applications
	/// </summary>
	public class SharedUtils
    {
		#region String Tests
        public static bool IsNullOrEmpty(string st)
        {
            // Null and "" both count as empty; a string of spaces does not.
            return st == null || st.Length == 0;
        }

		#endregion
		#region Parsing
        /// <summary> Not throwing, simple version with bail option on failure</summary> 
        public static object TryParseEnum(Type type, string value, object defaultValue)
        {
            // Enum.IsDefined with a string matches declared member names case-sensitively, so "1"
            // or a differently cased name falls back to defaultValue, and a null value makes
            // IsDefined throw instead of returning the default.
            if (Enum.IsDefined(type, value))
                return Enum.Parse(type, value);

            return defaultValue;
        }
        public static bool TryParse(string value, ref int result)
        {
            if (IsNullOrEmpty(value)) return false;
            try
            {
                // Parses with the invariant culture, so "-42" gives -42 while "1,000" fails; on
                // failure the exception is swallowed and result keeps its previous value because
                // the assignment never runs.
                result = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch 
            {
                return false;
            }
            return true;
        }
        public static bool TryParse(string value, ref short result)
        {
            if (IsNullOrEmpty(value)) return false;
            try
            {
                // Values outside the short range, such as "40000", fail here because short tops
                // out at 32767.
                result = short.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch 
            {
                return false;
            }
            return true;
        }
        public static bool TryParse(string value, ref bool result)
        {
            if (IsNullOrEmpty(value)) return false;
            try
            {
                // Any non-empty string succeeds: result becomes true only for "true" in any letter
                // case, and "yes" or "1" set it false while the method still returns true.
                result = String.Compare(value, "true", true) == 0;
            }
            catch 
            {
                return false;
            }
            return true;
        }
        public static bool TryParse(string value, ref long result)
        {
            if (IsNullOrEmpty(value)) return false;
            try
            {
                result = long.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch 
            {
                return false;
            }
            return true;
        }
        public static bool TryParse(string value, ref DateTime result)
        {
            if (IsNullOrEmpty(value)) return false;
            try
            {
                // DateTime.Parse with the invariant culture accepts many layouts and reads
                // "03/04/2005" month first.
                result = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch 
            {
                return false;
            }
            return true;
        }
        public static bool TryParseExact(string value, string format, ref DateTime result)
        {
            if (IsNullOrEmpty(value)) return false;
            try
            {
                // The value must match the format exactly; with "yyyyMMdd", "20050304" parses but
                // "2005-03-04" is rejected.
                result = DateTime.ParseExact(value, format, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch 
            {
                return false;
            }
            return true;
        }
		#endregion
        #region SelfSustainingTimers
        /// <summary>
        /// Holds just enough state to make a callback and then be removed
        /// </summary>
        public class SelfSustainingTimers
        {
            /// <summary>
            /// One pending job: the holder is its own key in the shared table, which keeps it and
            /// its Timer reachable until the callback has run.
            /// </summary>
            private class TimerHolder
            {
                internal System.Threading.Timer Timer;
                internal TimerCallback UserCallback;
                internal object Obj;

                // do the callback, remove self from list
                internal void Callback(Object o)
                {
                    // The timer's own state argument is ignored and the user callback gets Obj;
                    // removal runs only after the user callback returns.
                    if (UserCallback != null)
                        UserCallback(Obj);
                    RemoveHolder(this);
                }
            }
            /// <summary>
            /// Shared by all jobs and locked on each change, since removal happens on the timer's
            /// thread-pool thread.
            /// </summary>
            static readonly Hashtable m_timers = new Hashtable();

            /// <summary> Fire it off and be done </summary>
            public static void AddJob(TimerCallback callback, object obj, int due)
            {
                TimerHolder holder = new TimerHolder();
                holder.UserCallback = callback;
                holder.Obj = obj;
                lock(m_timers)
                {
                    // Registered before the timer is created, so the holder is already in the
                    // table whenever the callback can first run.
                    m_timers.Add(holder, holder);
                }

                // A period of Timeout.Infinite makes the timer fire once, due milliseconds from
                // now.
                holder.Timer = new Timer(holder.Callback, holder, due, Timeout.Infinite);
            }
            private static void RemoveHolder(TimerHolder holder)
            {
                lock(m_timers)
                {
                    m_timers.Remove(holder);
                    try
                    {
                        // Errors from Dispose are swallowed; the table entry has already been
                        // removed by this point.
                        holder.Timer.Dispose();
                    }
                    catch 
                    {
                    }
                }
            }
            #region constructors
            private SelfSustainingTimers()
            {
            }
            #endregion
        }
        #endregion
        #region Shell Stuff
        public static void ShellExecute(string name)
        {
            // The shell opens a folder, a file with its program, an address in the browser
            Process.Start("explorer.exe", "\"" + name + "\"");
        }
        public static void OpenDirectoryAndSelect(string selectedFile)
        {
            // Explorer's /select switch opens the containing folder with the given file
            // highlighted; the path is quoted so spaces survive.
            Process.Start("explorer.exe", "/select,\"" + selectedFile + "\"");
        }
        #endregion
        #region Registry
        /// <summary> Shared by the win and service apps </summary>
        public class RegistryOptions
        {
            #region Constants
            /// <summary>
            /// Every option lives under this key in HKEY_CURRENT_USER, optionally below a named
            /// subkey.
            /// </summary>
            private const string BaseKey = @"Software\Fennonix\EtiVo";
            #endregion
            private static RegistryKey GetKey(string subKey)
            {
                string sub = BaseKey;
                if (!IsNullOrEmpty(subKey))
                    sub = sub + @"\" + subKey;

                // Opened writable; when it is missing it is created, so callers normally get a key
                // they can write to.
                RegistryKey reg = Registry.CurrentUser.OpenSubKey(sub, true);
                if (reg == null)
                    reg = Registry.CurrentUser.CreateSubKey(sub);
                return reg;
            }
            /// <summary> Removes an option if present</summary>
            public static void RemoveOption(string subKey, string id)
            {
                // DeleteValue with false does nothing when id is absent instead of throwing.
                using (RegistryKey key = GetKey(subKey))
                    key.DeleteValue(id, false);
            }
            /// <summary> Creates or replaces an option</summary>
            public static void AddOption(string subKey, string id, object o)
            {
                // SetValue picks the registry kind from the runtime type, so an int is stored as a
                // DWORD, which the int TryGetOption reads back.
                using(RegistryKey key = GetKey(subKey))
                    key.SetValue(id, o);
            }
            /// <summary> Null if the option isn't present</summary>
            public static object GetOption(string subKey, string id)
            {
                using(RegistryKey key = GetKey(subKey))
                {
                    if (key == null) return null;
                    return key.GetValue(id);
                }
            }
            public static bool TryGetOption(string subKey, string id, ref string result)
            {
                object o = GetOption(subKey, id);
                if (o == null) return false;
                // A value of another kind, such as a DWORD, sets result to null and returns false.
                result = o as string;
                return result != null;
            }
            public static bool TryGetOption(string subKey, string id, ref int result)
            {
                object o = GetOption(subKey, id);
                if (o == null) return false;
                bool ret = false;
                // Only a boxed Int32 is accepted; a string "5" stored under the same id returns
                // false and leaves result untouched.
                if (o is Int32)
                {
                    result = (int)o;
                    ret = true;
                }
                return ret;
            }
            #region constructors
            private RegistryOptions()
            {
            }
            #endregion 
        }
        #endregion
        #region Constructors
        private SharedUtils()
        {
        }
        #endregion
    }
}
