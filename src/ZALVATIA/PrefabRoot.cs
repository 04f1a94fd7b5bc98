using UnityEngine;
using System;
namespace ZALVATIA {
    /// <summary>
    /// This is an internal class used by PrefabLink that makes a prefab safe to be instanced.
    /// 
    /// PrefabRoot safely allows a constant configuration database to make internal references,
    /// accessed through unique localFileIDs.
    /// </summary>
    /// 
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public sealed class PrefabRoot : MonoBehaviour {
        // Output of filedIDs.
        [SerializeField] private int[] fileIDs;
        // filed object components.
        [SerializeField] private Component[] fileComponents;
        // Guid hashcode
        [SerializeField] private int prefabGuid;

        // Prefab Guid hashcode
        public int PrefabGuid {
            get { return prefabGuid; }
        }

        /// <summary>
        /// Return an instanced copy of the fileID component.
        /// </summary>
        /// <returns>The component.</returns>
        /// <param name="fileID">File ID.</param>
        public Component FindComponent(int fileID) {
            // Linear search; the first match wins, and null is returned for an unknown ID.
            for (int i=0; i < fileIDs.Length; i++) {
                if (fileIDs[i] == fileID)
                    return fileComponents[i];
            }
            return null;
        }

        /// <summary>
        /// Find component fileID originally assigned from a Unity Prefab instance.
        /// </summary>
        /// <returns>The file ID.</returns>
        /// <param name="comp">Comp.</param>
        public int FindFileID(Component comp) {
            // Returns 0 when the component is not listed, which then feeds 0 into the link hash.
            for (int i=0; i < fileComponents.Length; i++) {
                if (fileComponents[i] == comp)
                    return fileIDs[i];
            }
            return 0;
        }

        /// <summary>
        /// Drops the arrays so the listed components are no longer referenced once this is
        /// destroyed.
        /// </summary>
        public void OnDestroy() {
            ReleaseObjectReferences();
        }

        /// <summary>
        /// Releases the object references contained within this class instance.
        /// </summary>
        internal void ReleaseObjectReferences() {
            // After this call, FindComponent and FindFileID throw on the null arrays.
            this.fileIDs = null;
            this.fileComponents = null;
        }
    }
}
