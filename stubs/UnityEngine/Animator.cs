// Stands in for the Unity engine's Animator: it stores parameters and the played state, and animates nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        Dictionary<int, object> parameters = new Dictionary<int, object>();
        int stateHash;

        public static int StringToHash(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            return (int)Crc32.Compute(bytes, 0, bytes.Length);
        }

        public Vector3 deltaPosition { get { return Vector3.zero; } }

        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void Play(int stateNameHash) { stateHash = stateNameHash; }

        /// <summary>
        /// Ignores layerIndex and always gives normalizedTime 0; Unity reports that layer's state
        /// and its progress.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateHash, 0f);
        }
    }
}
