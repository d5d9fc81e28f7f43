// Stand-in for Xamarin.Essentials' VersionTracking (the served package throws off a phone): the current
// version is the version of the running app's assembly.
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion { get; private set; }

        public static void Track() => CurrentVersion = Application.Current?.GetType().Assembly.GetName().Version.ToString(3);
    }
}
