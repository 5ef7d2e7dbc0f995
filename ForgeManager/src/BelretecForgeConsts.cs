namespace ForgeManager
{
    class BelretecForgeConsts
    {
#if true
        internal const string DevAPIBasePath = "https://developer-dev.api.autodesk.com/";
        internal const string DevClientId = "YOUR_DEV_CLIENT_ID";
        internal const string DevProfilePageFormat = "https://accounts-dev.autodesk.com/users/{0}/view";
        internal const string DevLogoutPage = "https://accounts-dev.autodesk.com/Authentication/LogOut";
#endif
#if true //internal_staging
        internal const string StagingAPIBasePath = "https://developer-stg.api.autodesk.com/";
        internal const string StagingClientId = "YOUR_STAGING_CLIENT_ID";
        internal const string StagingProfilePageFormat = "https://accounts-staging.autodesk.com/users/{0}/view";
        internal const string StagingLogoutPage = "https://accounts-staging.autodesk.com/Authentication/LogOut";
#endif
        internal const string ProductionAPIBasePath = "https://developer.api.autodesk.com/";
        internal const string ProductionClientId = "YOUR_PRODUCTION_CLIENT_ID";
        internal const string ProductionProfilePageFormat = "https://accounts.autodesk.com/users/{0}/view";
        internal const string ProductionLogoutPage = "https://accounts.autodesk.com/Authentication/LogOut";

        internal const string ForgeAPIBasePath = "ProductionAPIBasePath";

        internal const string CallbackUrl = "http://127.0.0.1:80";
        internal const string BucketName = "autodesk-360-conversion-dwg-alg";
        internal const string ChannelName = "conversion-dwg-alg";
    }
}
