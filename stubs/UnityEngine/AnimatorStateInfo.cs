// Stands in for the Unity engine's AnimatorStateInfo.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        int m_Name;
        float m_NormalizedTime;

        internal AnimatorStateInfo(int nameHash, float normalizedTime) { m_Name = nameHash; m_NormalizedTime = normalizedTime; }

        public int nameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }
}
