// Stand-in for the Unity engine's SceneManager (plain: a scene is a builder registered by the host).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly float[] Steps = { 0.15f, 0.3f, 0.45f, 0.6f, 0.75f, 0.9f };
        private static readonly List<Load> _loads = new List<Load>();
        private static Scene _active = new Scene("", -1);

        private class Load
        {
            public AsyncOperation op;
            public int index;
            public int step;
        }

#pragma warning disable CA2255 // the stand-in hooks into Player when the assembly loads
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Hook()
        {
            Player.SceneStep = Step;
            Player.OnReset += () => { _loads.Clear(); _active = new Scene("", -1); };
        }

        public static Scene GetActiveScene() { return _active; }

        /// <summary>Loads a registered scene over several frames; activation waits for allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            int index = Player.SceneIndex(sceneName);
            if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered.");
            else _loads.Add(new Load { op = op, index = index });
            return op;
        }

        // Loads queue in order: the first one holds the rest while its activation is not allowed.
        private static void Step()
        {
            if (_loads.Count == 0) return;
            Load load = _loads[0];
            if (load.step < Steps.Length) { load.op.progress = Steps[load.step++]; return; }
            if (!load.op.allowSceneActivation) return;
            _loads.RemoveAt(0);
            Player.UnloadScene();
            _active = new Scene(Player.SceneName(load.index), load.index);
            Player.Build(Player.SceneBuilder(load.index));
            load.op.progress = 1f;
            load.op.isDone = true;
        }
    }
}
