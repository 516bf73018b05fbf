// Stand-in for uxLib's uxFoundation (namespace uxLib): where the game keeps its save files.
namespace uxLib
{
    public class uxFoundation
    {
        private static readonly uxFoundation _instance = new uxFoundation();

        public static uxFoundation Instance
        {
            get { return _instance; }
        }

        /// <summary>The save folder: Application.persistentDataPath.</summary>
        public string PersistentDataPath
        {
            get { return UnityEngine.Application.persistentDataPath; }
        }
    }
}
