/*
 * Exposes the window texts as properties, each of which looks up one named entry through a single
 * shared resource manager. Nothing is cached: every read calls GetString again, so the text
 * follows the current UI culture at the moment of the read, and a key that is not found comes back
 * as null.
 */
using System.Resources;

namespace WMConnectionRegistryModifier
{
    /// <summary>
    /// The texts of the window and its notices, read from Strings.resx.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// The base name is taken from the Strings type's full name within its own assembly, so the
        /// resource file's name has to match that type name.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager(typeof(Strings));

        internal static string FormTitle { get { return resourceManager.GetString("FormTitle"); } }
        internal static string PleaseSelect { get { return resourceManager.GetString("PleaseSelect"); } }
        internal static string Btn3g { get { return resourceManager.GetString("Btn3g"); } }
        internal static string BtnPHS { get { return resourceManager.GetString("BtnPHS"); } }
        internal static string BtnCPL { get { return resourceManager.GetString("BtnCPL"); } }
        internal static string BtnClose { get { return resourceManager.GetString("BtnClose"); } }
        internal static string Noti3G { get { return resourceManager.GetString("Noti3G"); } }
        internal static string NotiPHS { get { return resourceManager.GetString("NotiPHS"); } }
    }
}
