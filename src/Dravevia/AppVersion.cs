/*
 * Reports whether the config entry "AndroidLatestVersion" names a version strictly newer than the
 * running one, parsing both with System.Version so that components compare numerically; for
 * example, 1.10 counts as newer than 1.2. With no entry it returns false, and a malformed string
 * makes the Version constructor throw.
 */
using System;

namespace Dravevia
{
    public static class AppVersion
    {
        public static bool IsNewerVersionAvailable()
        {
            string str = AndroidUtils.bundleVersionNum;
            Version version = new Version( str );
            Dev.Log( "AppVersion.IsNewerVersionAvailable: thisVersion=" + version );
            const string key = "AndroidLatestVersion";
            if( ConfigHandler.KeyExists( key ) )
            {
                str = ConfigHandler.GetString( key );
                Version latestVersion = new Version( str );
                Dev.Log( "AppVersion.IsNewerVersionAvailable: latestVersion=" + latestVersion );
                return latestVersion > version;
            }
            return false;
        }
    }
}
