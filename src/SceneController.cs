using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// The game's controller, on the "SceneController" GameObject (with the main Camera and the
    /// tk2dCamera), kept across scenes. It drives the actions and the back key every frame, switches
    /// touch input, owns the dialog pool, loads the saved data when it wakes and saves it when the app
    /// goes to the background or quits.
    /// </summary>
    public class SceneController : MonoBehaviour
    {
        /// <summary>
        /// The controller (set when it wakes).
        /// </summary>
        public static SceneController Instance { get; private set; }

        /// <summary>
        /// True while the application quits: objects being torn down then leave the actions alone.
        /// </summary>
        public static bool IsShuttingDown { get; private set; }

        /// <summary>
        /// Runs every action of the game.
        /// </summary>
        private readonly ActionManager _actionManager = new ActionManager();

        /// <summary>
        /// The dialog pool, made on first use.
        /// </summary>
        private DialogsPool _dialogsPool;

        /// <summary>
        /// Runs every action of the game; advanced in Update.
        /// </summary>
        public ActionManager ActionManager
        {
            get { return _actionManager; }
        }

        /// <summary>
        /// The dialog pool, made on first use.
        /// </summary>
        public DialogsPool DialogsPool
        {
            get
            {
                if (_dialogsPool == null)
                {
                    _dialogsPool = new DialogsPool();
                }
                return _dialogsPool;
            }
        }

        /// <summary>
        /// Whether touch input reaches the game (off during transitions, ads and dialog animations).
        /// </summary>
        public bool TouchEnabled
        {
            get { return TouchScript.TouchManager.Instance.Enabled; }
            set { TouchScript.TouchManager.Instance.Enabled = value; }
        }

        /// <summary>
        /// The tk2d camera on this object.
        /// </summary>
        public tk2dCamera tk2dCamera
        {
            get { return GetComponent<tk2dCamera>(); }
        }

        /// <summary>
        /// Becomes the instance and loads the saved data. This is done on waking, not in Start, because
        /// the first scene is built (and reads the data) before the first frame's Start.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            IsShuttingDown = false;
            GameData.Instance.LoadFromFile();
            BotManager.Instance.LoadFromFile();
            FacebookHelper.Init();
        }

        /// <summary>
        /// Advances the actions and hands the back key to the back button handler.
        /// </summary>
        private void Update()
        {
            _actionManager.Update(Time.deltaTime);
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BackButtonHelper.Instance.HandleBackButton();
            }
        }

        /// <summary>
        /// Saves when the app goes to the background.
        /// </summary>
        /// <param name="paused">True when the app is paused</param>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save();
            }
        }

        /// <summary>
        /// Marks the shutdown and saves.
        /// </summary>
        private void OnApplicationQuit()
        {
            IsShuttingDown = true;
            Save();
        }

        /// <summary>
        /// Saves the game data, the bots and, while a level is being played, the session.
        /// </summary>
        private void Save()
        {
            GameData.Instance.SaveToFile();
            BotManager.Instance.SaveToFile();
            var gameplay = Gameplay.Instance;
            if (gameplay != null && gameplay.CurLevel != null && gameplay.CurLevel.State == Level.GameState.Game)
            {
                Storage.Save(gameplay, Gameplay.SESSION_SAVE, Storage.DataType.XML);
            }
        }
    }
}
