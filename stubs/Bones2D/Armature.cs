// Stand-in for Bones2D's Armature, a UGUI skeletal (DragonBones-style) animation renderer (plain: draws nothing).
using UnityEngine;

namespace Bones2D
{
    /// <summary>A skeleton whose animIndex selects the playing clip; the stand-in keeps the index and logs each switch.</summary>
    public class Armature : MonoBehaviour
    {
        private float _animIndex;

        /// <summary>Index of the playing animation clip.</summary>
        public float animIndex
        {
            get { return _animIndex; }
            set
            {
                Debug.Log("Armature " + name + ": animIndex " + _animIndex + " -> " + value);
                _animIndex = value;
            }
        }
    }
}
