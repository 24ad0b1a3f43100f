// Stand-in for the Unity engine's Material (plain: renders nothing; textures are stored by name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value) { _textures[name] = value; }

        public Texture GetTexture(string name) { return _textures.TryGetValue(name, out Texture t) ? t : null; }
    }
}
