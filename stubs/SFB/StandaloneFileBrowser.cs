// Stand-in for StandaloneFileBrowser: no dialog is shown; it answers the path of the console's last `file`
// command, else it is cancelled.
namespace SFB
{
    public static class StandaloneFileBrowser
    {
        internal static string answer;

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            return string.IsNullOrEmpty(answer) ? new string[0] : new[] { answer };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return answer ?? "";
        }
    }
}
