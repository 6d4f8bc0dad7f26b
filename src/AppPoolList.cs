/*
 * Builds a sorted collection of a server's application pools, keyed by display name. CreateList
 * asks IISManager for each pool's property collection and reads bitness and identity settings from
 * it into an AppPool. It then appends a bitness suffix to the display name and records the names
 * of the first 32-bit pool, the first 64-bit pool and a default pool for the Get helpers. Both
 * constructors run CreateList, and it can be called again to rebuild the list. Some failures are
 * rethrown with a message chosen by the IIS major version.
 */
using System;
using System.DirectoryServices;
using System.Collections;

namespace ValviRix
{
    public class AppPoolList : System.Collections.Generic.SortedList <string, AppPool>
    {
        //A list of application pools, with easy methods to query them.

        //Reserved pool names.
        public string DefaultPoolName;
        /// <summary>
        /// Holds a display name, suffix included, that is a key of this list. It is set only by the
        /// first 32-bit pool in enumeration order.
        /// </summary>
        public string First32BitPoolName;    //If any 32-bit pools exist.
        /// <summary>
        /// Like First32BitPoolName, but set by the first 64-bit pool.
        /// </summary>
        public string First64BitPoolName;    //If any 64-bit pools exist.

        public AppPool GetDefaultPool()
        {
            // Each Get helper returns null until CreateList has recorded a matching pool.
            return !string.IsNullOrEmpty(this.DefaultPoolName) ? this[DefaultPoolName] : null;
        }

        public AppPool GetFirst32BitPool()
        {
            return !string.IsNullOrEmpty(this.First32BitPoolName) ? this[First32BitPoolName] : null;
        }

        public AppPool GetFirst64BitPool()
        {
            return !string.IsNullOrEmpty(this.First64BitPoolName) ? this[First64BitPoolName] : null;
        }

        public AppPoolList(string serverName)
        {
            CreateList(serverName, false);
        }

        public AppPoolList(string serverName, bool optionTrace)
        {
            CreateList(serverName, optionTrace);
        }

        public void CreateList(string serverName, bool optionTrace)
        {
            // The recorded names are reset before enumeration, so a rebuild cannot keep names from
            // an earlier call.
            this.DefaultPoolName = null;
            this.First32BitPoolName = null;
            this.First64BitPoolName = null;

            try
            {
                // The keys of this result become each pool's RealName.
                System.Collections.Generic.SortedList<string, PropertyCollection> poolList = IISManager.EnumerateAppPools(serverName, optionTrace);
                // The list is cleared only once enumeration has returned, so earlier entries stay
                // if that call throws.
                this.Clear();
                foreach (System.Collections.Generic.KeyValuePair<string, PropertyCollection> entry in poolList)
                {

                    //Create an AppPool from this information.
                    AppPool pool = new AppPool();
                    pool.DisplayName = pool.RealName = entry.Key;
                    // These are the values a pool keeps when its properties lack the settings read
                    // below.
                    pool.TypeOfPool = AppPool.PoolType.Unknown;
                    pool.Properties = entry.Value;
                    pool.Identity = "";

                    // username stays null unless a WAMUserName value is seen, which decides the
                    // identity precedence after the loop.
                    string username = null;
                    string specialModeName = "";

                    //Look some properties up.
                    System.Collections.IEnumerator ienum = pool.Properties.PropertyNames.GetEnumerator();
                    while (ienum.MoveNext())
                    {
                        string propertyName = (string)ienum.Current;
                        PropertyValueCollection valColl = pool.Properties[propertyName];
                        // A property can carry several values, and a later value overwrites what
                        // an earlier one set.
                        foreach (object val in valColl)
                        {
                            if (propertyName == "Enable32BitAppOnWin64")
                            {
                                // A value that is not a bool leaves TypeOfPool as Unknown.
                                if (val.GetType() == typeof(bool))
                                {
                                    //Value is TRUE = 32-bit; value is FALSE = 64-bit.
                                    if ((bool)val)
                                    {
                                        pool.TypeOfPool = AppPool.PoolType.Bit32;
                                    }
                                    else
                                    {
                                        pool.TypeOfPool = AppPool.PoolType.Bit64;
                                    }
                                }
                            }
                            else if (propertyName == "AppPoolIdentityType")
                            {
                                //We can get this property and include it IN the Identity string.
                                int intval;
                                // A value that does not parse as an integer is skipped, and the
                                // next value is read.
                                if (!(int.TryParse(val.ToString(), out intval)))
                                {
                                    continue;
                                }

                                // For example, a value of 2 gives NETWORK SERVICE, and 7 gives
                                // "Unknown-7". A value of 3 gives an empty name, so the identity
                                // must come from Identity or WAMUserName.
                                switch (intval)
                                {
                                    case 0:
                                        specialModeName = @"NT AUTHORITY\SYSTEM";
                                        break;

                                    case 1:
                                        specialModeName = @"NT AUTHORITY\LOCAL SERVICE";
                                        break;

                                    case 2:
                                        specialModeName = @"NT AUTHORITY\NETWORK SERVICE";
                                        break;

                                    case 3:
                                        specialModeName = "";
                                        break;

                                    case 4:
                                        // This uses RealName, which never carries the bitness
                                        // suffix.
                                        specialModeName = @"IIS AppPool\" + pool.RealName;
                                        break;

                                    default:
                                        specialModeName = "Unknown-" + intval;
                                        break;
                                }
                            }
                            else if (propertyName == "Identity")
                            {
                                //If not null, we'll want to use this as the identity.
                                if (val != null)
                                {
                                    // A non-null Identity value is stored even when its text is
                                    // empty.
                                    pool.Identity = val.ToString();
                                }
                            }
                            else if (propertyName == "WAMUserName")
                            {
                                //If not null, we'll want to use this as the identity.
                                if (val != null)
                                {
                                    username = val.ToString();
                                }
                            }
                        } //end-foreach property value in collection
                    } //end-foreach property

                    //HACK: EnumDyn.COM gives us "username", but IIS7-WMI gives us "identity".
                    if (username != null){
                        // The WAMUserName fills an empty Identity; an Identity value, when
                        // present, is kept.
                        if (pool.Identity == ""){
                            // Precedence runs Identity first, then WAMUserName, then the name from
                            // AppPoolIdentityType. For example, an empty Identity with WAMUserName
                            // "x" gives "x".
                            pool.Identity = username;
                        }
                    }else if (pool.Identity == ""){
                        // With neither Identity nor WAMUserName, a type value of 2 gives NETWORK
                        // SERVICE. A type value of 3 or no type value gives an empty identity.
                        pool.Identity = specialModeName;
                    }

                    //Append the type to the display name.
                    switch (pool.TypeOfPool)
                    {
                        case AppPool.PoolType.Bit32:
                            // For example, "Classic" becomes "Classic (32-bit)", and that suffixed
                            // name is the key the pool is stored under. Unknown pools keep their
                            // plain name.
                            pool.DisplayName += " (32-bit)";
                            if (string.IsNullOrEmpty(this.First32BitPoolName))
                            {
                                // Only the first 32-bit pool sets this, so later ones leave it
                                // unchanged.
                                this.First32BitPoolName = pool.DisplayName;
                            }
                            break;

                        case AppPool.PoolType.Bit64:
                            pool.DisplayName += " (64-bit)";
                            if (string.IsNullOrEmpty(this.First64BitPoolName))
                            {
                                this.First64BitPoolName = pool.DisplayName;
                            }
                            break;
                    }

                    //Get the reserved pool names.
                    if (pool.DisplayName.ToUpper().StartsWith("DEFAULT"))
                    {
                        // The prefix check ignores case, and each match overwrites the last, so
                        // the last matching pool in enumeration order is recorded.
                        this.DefaultPoolName = pool.DisplayName;
                    }

                    //Add it to the SortedList.
                    this.Add(pool.DisplayName, pool);
                }
            }
            catch (Exception ex)
            {
                // On IIS 7 or later, any failure is rethrown with the original message appended.
                if (AppInfo.IISMajorVersion >= 7)
                {
                    throw new Exception(@"WARNING: Could not list application pools on this server: " + ex.Message);
                }
                else
                {
                    // On earlier versions, a message containing this code is replaced with
                    // guidance about the IIS compatibility feature.
                    if (ex.Message.IndexOf("0x80005000") >= 0)
                    {
                        throw new Exception("On IIS v7 (Windows Vista, Windows 7, Windows 2008R2 and later), this error occurs if you did not install the \"IIS Metabase and IIS 6 configuration compatibility\" feature when you installed IIS.  Please check your IIS configuration.");
                    }
                }
            }
        }
    }
}
