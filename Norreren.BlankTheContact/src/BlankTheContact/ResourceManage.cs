using Norreren.ElviLin.Properties;

namespace Norreren.BlankTheContact
{
    /// <summary>
    /// The add-in's strings, read from its own resources.
    /// </summary>
    internal static class ResourceManage
    {
        internal static string GetAppString(string key)
        {
            return Resources.ResourceManager.GetString(key, Resources.GetResourceCulture());
        }
    }
}
