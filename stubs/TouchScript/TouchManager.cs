// Stand-in for TouchScript's TouchManager: the ordered touch layers and the on/off switch that
// TouchDevice obeys.
using System.Collections.Generic;
using TouchScript.Layers;

namespace TouchScript
{
    public class TouchManager
    {
        private static TouchManager _instance;
        private readonly List<CameraLayer2D> _layers = new List<CameraLayer2D>();

        public static TouchManager Instance
        {
            get { return _instance ?? (_instance = new TouchManager()); }
        }

        /// <summary>
        /// Touch input on or off; a touch that starts while off is dropped.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Layers in hit-test order (index 0 first).
        /// </summary>
        public IList<CameraLayer2D> Layers
        {
            get { return _layers; }
        }

        /// <summary>
        /// Inserts the layer at index (moving it if it is already in the list).
        /// </summary>
        public void AddLayer(CameraLayer2D layer, int index)
        {
            _layers.Remove(layer);
            _layers.Insert(System.Math.Clamp(index, 0, _layers.Count), layer);
        }

        public void ChangeLayerIndex(int at, int to)
        {
            var layer = _layers[at];
            _layers.RemoveAt(at);
            _layers.Insert(to, layer);
        }
    }
}
