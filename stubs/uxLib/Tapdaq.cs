// Stand-in for uxLib's Tapdaq cross-promotion module (namespace uxLib.Tapdaq): loading and showing an
// interstitial print what happens.
using System;

namespace uxLib.Tapdaq
{
    public class uxTapdaqSettings
    {
    }

    public class uxTapdaq
    {
        private static readonly uxTapdaq _instance = new uxTapdaq();
        private bool _loaded;

        public static uxTapdaq Instance
        {
            get { return _instance; }
        }

        /// <summary>Loads an interstitial for a placement tag (null: the default placement).</summary>
        public void LoadInterstitial(string tag)
        {
            _loaded = true;
            Console.WriteLine("[tapdaq] interstitial loaded ({0})", tag ?? "default");
        }

        /// <summary>Shows the loaded interstitial; it has to be loaded again before the next show.</summary>
        public void ShowInterstitial(string tag)
        {
            Console.WriteLine(_loaded ? "[tapdaq] interstitial shown ({0})" : "[tapdaq] no interstitial loaded ({0})", tag ?? "default");
            _loaded = false;
        }
    }
}
