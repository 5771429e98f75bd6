using System.Windows.Forms;

namespace LorroZo.Utils
{
    /// <summary>
    /// Opens the compiled help file chosen in the settings (SettingsStore.HelpfileLocation), at its
    /// table of contents or at one topic by its context id.
    /// </summary>
    public static class HelpProvider
    {
        public static void ShowHelpTableOfContents()
        {
            Help.ShowHelp(null, SettingsStore.HelpfileLocation, HelpNavigator.TableOfContents);
        }

        public static void ShowHelpTopic(string topicId)
        {
            Help.ShowHelp(null, SettingsStore.HelpfileLocation, HelpNavigator.TopicId, topicId);
        }
    }
}
