// Stand-in for Syncfusion's licence registration (not served by any registry). It checks no key, accepts
// none and unlocks nothing: the call only keeps the program's start as it is written.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
