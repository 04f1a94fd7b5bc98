using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System;
namespace ZALVATIA {
	/// <summary>
	/// Marked so the nested template data is not serialized as an ordinary component; the class
	/// builds a disabled copy of the linked template under itself on Awake and applies the stored
	/// per-instance changes to it.
	/// </summary>
	[PrefabLinkNotSerializable]
	public sealed class PrefabLink : MonoBehaviour, IPoolRecycleable {
		#region Private Constants
		private const string prefabGameObjectContainerName = "[PrefabLink-GameObjects]";
		private const string prefabGameObjectRemovedName = "[PrefabLink-TempFolder]";
		/// <summary>
		/// Data saved at version 5 or lower hashes the root link by its own file ID and template
		/// Guid; newer data leaves the root out of its hash.
		/// </summary>
		private const int serilizedVersionConst = 6;
		/// <summary>
		/// Seed for the MurmurHash3 link hash; changing it alters every hash and breaks lookups
		/// against existing saved data.
		/// </summary>
		private const uint prefabLinkHashSeed = 0x561CCD1B;
		#endregion
		// The prefab game objects (flagged as HideAndDontSave)contained within
		// this object. New game objects may be created and active game objects destroyed,
		// parented to this Game Object. This is a flag to allow the prefab to be editable
		// in the editor context as well as in game when instantiated.
		[SerializeField] private int prefabLinkVersion;
		[SerializeField] private GameObject prefabLink;
		[SerializeField, HideInInspector] private string prefabLinkAssetGuid;
		[SerializeField] public GameObject prefabGameObjectContainer;
		// Collections of data used only at runtime.
		// Cached on instantiate.
		// NotSerialized
		[System.NonSerialized] internal GameObject prefabInstance;
		[System.NonSerialized] internal PrefabRoot prefabRoot;
		[System.NonSerialized] public PrefabLink parentPrefabLink;
		[System.NonSerialized] public Dictionary<int,PrefabLink> prefabLinkDictionary;
		static Dictionary<int,PrefabLinkAssemblyType> globalAssemblyTypePool;
		static Dictionary<int,string> globalStringPool = null;
		[SerializeField] public string[] stringPool;
		[SerializeField] public byte[] dataStream;
		[SerializeField] public PrefabComponentInfo[] prefabComponentInfo;
		[SerializeField] public ComponentFieldInfo[] componentFieldInfo;
		[SerializeField] public ComponentPropertyInfo[] componentPropertyInfo;
		[SerializeField] public ComponentPropertyModificationInfo[] componentPropertyModificationInfo;
		[SerializeField] public ComponentGameObjectInfo[] componentGameObjectInfo;
		[SerializeField] public PrefabGameObjectInfo[] prefabGameObjectInfo;
		[SerializeField] public UnityEngine.Object[] objectReferenceInfo;
		/// <summary>
		/// Unity may call the constructor off the main thread and more than once, so only the
		/// static pools are set up here and nothing touches the scene.
		/// </summary>
		public PrefabLink() {
			if (globalStringPool == null)
				InitialiseGlobalStringPool();
		}

		#region Implementation of IPoolRecycleable
		/// <summary>
		/// Pooled objects are warmed up through Awake, so the copy is built once at warmup. A
		/// second call does nothing because CreatePrefab returns early while prefabInstance is set.
		/// </summary>
		void IPoolRecycleable.PoolObject_Warmup()
		{
			// Setup script
			this.Awake();
		}

		void IPoolRecycleable.PoolObject_Start()
		{

		}

		void IPoolRecycleable.PoolObject_OnDestroy()
		{

		}
		#endregion

		#region Public Properties
		public GameObject PrefabInstance {
			get { return prefabInstance; }
		}
		public string PrefabLinkAssetGuid {
			get { return prefabLinkAssetGuid; }
		}
		public GameObject PrefabLinkObject {
			get {
				// Check if the link has been assigned in the inspector.
				// This is always prefered over an asset Guidreference.
				GameObject returnObject = this.prefabLink;
				// The inspector reference is checked first; the asset Guid lookup runs only when
				// that reference is null and a Guid is stored.
				if (returnObject == null && string.IsNullOrEmpty(prefabLinkAssetGuid) == false) {
					// We need to find the link using the Asset Guid.
					AssetRef outObj = AssetManager.FindAsset(prefabLinkAssetGuid);
					if (outObj != null)
						returnObject = outObj.Asset as GameObject;
				}
				return returnObject;
			}
		}
		#endregion

		#region Private & Internal Methods
		void InitialisePrefabLinkObject()
		{
			prefabLink = null;
			prefabLinkAssetGuid = null;
		}

		public void Awake() {
			// Create a new instance of the prefab and reposition the attached game objects.
			CreatePrefab(null, false);
			// Release object reference to the original prefab contained in the asset resource.
			ReleaseObjectReferences();
		}
		/// <summary>
		/// Destroys the built copy and the container of extra objects, then drops every reference
		/// so the serialized data can be freed.
		/// </summary>
		private void OnDestroy() {
			if (prefabInstance != null) {
				GameObject.Destroy(prefabInstance);
				prefabInstance = null;
			}
			if (prefabGameObjectContainer != null) {
				GameObject.Destroy(prefabGameObjectContainer);
				prefabGameObjectContainer = null;
			}
			ReleaseObjectReferences();
			InitialisePrefabLinkObject();
		}

		/// <summary>
		/// Called right after CreatePrefab in Awake. The per-instance data is no longer needed once
		/// it has been applied, so a second build on this object would have nothing to work from.
		/// </summary>
		private void ReleaseObjectReferences() {
			// Instance release
			GameObject instance = this.PrefabInstance;
			if (instance != null) {
				PrefabRoot prefabRoot = instance.GetComponent<PrefabRoot>();
				if (prefabRoot != null)
					prefabRoot.ReleaseObjectReferences();
			}
			// Release memory.
			this.prefabComponentInfo = null;
			this.componentFieldInfo = null;
			this.componentPropertyInfo = null;
			this.componentPropertyModificationInfo = null;
			this.componentGameObjectInfo = null;
			this.prefabGameObjectInfo = null;
			this.objectReferenceInfo = null;
			this.prefabLinkDictionary = null;
			this.prefabRoot = null;
			this.parentPrefabLink = null;
			this.stringPool = null;
			this.dataStream = null;
		}

		/// <summary>
		/// Builds the copy depth first: nested links are built before this link's dictionary and
		/// changes, because the hashes and lookups need their instances to exist.
		/// </summary>
		internal void CreatePrefab(PrefabLink parentPrefabLink, bool IgnoreRepositionGOs) {
			// Guard against building twice, for example after a pool warmup followed by Awake.
			if (prefabInstance != null)
				return;
			GameObject sourcePrefab = this.PrefabLinkObject;
			if (sourcePrefab != null) {
				// Instance a disabled copy of the source prefab. The awake function is called when the prefab is enabled.
				prefabInstance = Helper.InstantiateDisabled(sourcePrefab, null);
				GameObject prefabReInstance = prefabInstance;
				if (prefabReInstance != null) {
					this.parentPrefabLink = parentPrefabLink;
					prefabReInstance.name = sourcePrefab.name;
					// The copy is parented before the root is cached, because
					// CacheParentPrefabRoot walks up from this transform.
					Helper.SetParentLocal(prefabReInstance, this.transform);
					CacheParentPrefabRoot();
					// Process any child prefabLinks.
					PrefabLink[] list = prefabReInstance.GetComponentsInChildren<PrefabLink>(true);
					for (int i = 0; i < list.Length; i++) {
						PrefabLink prefabLink = list[i];
						// Children get this link as their parent link; BuildPrefabLinkHash uses
						// that chain to compute their hashes.
						prefabLink.CreatePrefab(this, IgnoreRepositionGOs);
					}
					BuildPrefabLinkDictionary();
					// Apply changes.
					ApplyModifications();
					// The copy was made disabled so that no Awake runs before the changes are in;
					// it now takes the source's own active state.
					prefabReInstance.SetActive(sourcePrefab.activeSelf);
					if (IgnoreRepositionGOs == false)
						RepositionGameObjects(prefabReInstance);
				} else {
					InitialisePrefabLinkObject();
				}
			}
		}

		/// <summary>
		/// Finds the nearest PrefabRoot from this transform upward and caches it; it stays null
		/// when there is none.
		/// </summary>
		private void CacheParentPrefabRoot()
		{
			if (this.prefabRoot == null) {
				PrefabRoot prefabRoot = null;
				for (Transform currentTransform = this.transform; currentTransform != null; currentTransform = currentTransform.parent) {
					prefabRoot = currentTransform.GetComponent<PrefabRoot>();
					if (prefabRoot != null)
						break;
				}
				this.prefabRoot = prefabRoot;
			}
		}

		/// <summary>
		/// Maps a hash of each link's path to the link. A hash of 0 means the instance or its
		/// parentage is missing, and such a link is left out. On a duplicate hash the first link
		/// wins and an error is logged.
		/// </summary>
		private void BuildPrefabLinkDictionary() {
			this.prefabLinkDictionary = new Dictionary<int,PrefabLink>();
			// Add this prefab link.
			int hash = BuildPrefabLinkHash(this, this);
			if (hash != 0)
				this.prefabLinkDictionary.Add(hash, this);
			// Add any child prefab links.
			PrefabLink[] list = PrefabInstance.GetComponentsInChildren<PrefabLink>(true);
			for (int i=0; i < list.Length; i++) {
				PrefabLink prefabLink = list[i];
				// Note: Now returns 0 if parentage is broken
				hash = BuildPrefabLinkHash(prefabLink, this);
				if (hash != 0) {
					// Add the PrefabLinkHash to the dictionary
					if (this.prefabLinkDictionary.ContainsKey(hash) == false) {
						this.prefabLinkDictionary.Add(hash, prefabLink);
					} else {
						DebugLog.Error("BuildPrefabLinkDictionary: Duplicate hash key in prefab " + base.name);
					}
				}
			}
		}

		/// <summary>
		/// Builds the prefab link hash.
		/// Uses a MurmurHash3 32-bit seeded final permutation.
		/// </summary>
		/// <returns>The prefab link hash.</returns>
		/// <param name="prefabLinkChild">Prefab link child.</param>
		/// <param name="thisPrefabLink">This prefab link.</param>
		public int BuildPrefabLinkHash(PrefabLink prefabLinkChild, PrefabLink thisPrefabLink) {
			// For safety only
			if (prefabLinkChild.PrefabInstance == null)
				return 0;
			// Compute a unique hash for gameobject based on the file Id and the prefab Guid.
			uint hash = prefabLinkHashSeed;
			int byteCount = 0;
			// The root's own hash is seeded-only for current data: with version 6 and the root
			// link, the loop is skipped and only the seed is finalised with a byte count of 0.
			if (prefabLinkChild != thisPrefabLink || this.prefabLinkVersion <= PrefabLink.serilizedVersionConst - 1) {
				while (true) {
					// Add hash for this prefabLink instance.
					PrefabRoot prefabRoot = prefabLinkChild.prefabRoot;
					if (prefabRoot != null) {
						Helper.MM3AddHash((uint)prefabRoot.FindFileID(prefabLinkChild), ref hash);
						Helper.MM3AddHash((uint)prefabRoot.PrefabGuid, ref hash);
						// Each link adds two 4-byte words, its file ID and its template Guid, so
						// byteCount grows by 8 per step; three levels give 24.
						byteCount += 4 << 1;
					}
					// Quit the search on reach this prefabLink or if a hierarchy hit is reached.
					if (prefabLinkChild == thisPrefabLink)
						break;
					// Next Parent in the search.
					PrefabLink parentLink = prefabLinkChild.parentPrefabLink;
					// Safety Test
					if (parentLink == null) {
						// Something may have changed the hierarchy after the original parentLink has been established. Do a manual search.
						// Assumes that the thisPrefabLink GameObject is activated.
						// This next chunk is quite nasty to check for unterminated parentPrefabLinks due to prefab hirearchy destruction. 
						Transform thisTransform = thisPrefabLink.transform;
						Transform childTR = prefabLinkChild.transform;
						Transform childTRParent = childTR.parent;
						while (childTR != thisTransform) {
							// We still have to verify the running parents PrefabLink linkage incase something has changed in the tree.
							// ie: A client modifying a staitc dungeon tile, or something somewhere changing the prefab structure.
							PrefabLink[] prefabLinks = childTRParent.GetComponents<PrefabLink>();
							PrefabLink prefabLink = System.Array.Find<PrefabLink>(prefabLinks, x=>x.prefabInstance != null && x.prefabInstance.transform == childTR);
							if (prefabLink) {
								// Add hash for this prefabLink instance.
								prefabRoot = prefabLink.prefabRoot;
								if (prefabRoot != null) {
									Helper.MM3AddHash((uint)prefabRoot.FindFileID(prefabLink), ref hash);
									Helper.MM3AddHash((uint)prefabRoot.PrefabGuid, ref hash);
									byteCount += 4 << 1;
								}
							}
							childTR = childTRParent;
							childTRParent = childTRParent.parent;
						}
						// Quit the search.
						break;
					}
					// Next search iteration.
					prefabLinkChild = parentLink;
				}
			}
			// Finalise the hash.
			hash = Helper.MM3Finalization(hash, byteCount);
			return (int)hash;
		}

		/// <summary>
		/// Returns the next dot-separated segment from startIndex and moves startIndex past the
		/// dot. For "a.b", the first call returns "a" (split 1, start 2) and the second returns "b"
		/// (split 3, start 4). A path with no dot is returned whole and marked as finished.
		/// </summary>
		private string SplitPropertyPath(string propertyPath, int propertyPathLength, ref int startIndex, ref int splitIndex) {
			// Check for a single property path.
			splitIndex = propertyPath.IndexOf('.', startIndex);
			if (startIndex <= 0 && splitIndex < 0) {
				splitIndex = propertyPathLength;
				startIndex = splitIndex + 1;
				return propertyPath;
			}
			// For property paths where the first index is 0 and contains multiple '.'.
			if (splitIndex < 0)
				splitIndex = propertyPathLength;
			string result = propertyPath.Substring(startIndex, splitIndex - startIndex);
			startIndex = splitIndex + 1;
			return result;
		}

		/// <summary>
		/// Finds a transform by name hash under a nested instance and caches every name seen. The
		/// key packs the link hash into the high 32 bits and adds the name hash, so link 1 with
		/// name hash 5 gives 0x100000005. A negative name hash borrows from the high half.
		/// </summary>
		private Transform GetPrefabModelTransform(int prefabLinkHash, int prefabGuid, Dictionary<long, Transform> transformDictionary) {
			Transform modelTransform = null;
			if (this.prefabLinkDictionary != null) {
				PrefabLink decendantPrefabLink = null;
				this.prefabLinkDictionary.TryGetValue(prefabLinkHash, out decendantPrefabLink);
				if (decendantPrefabLink != null && decendantPrefabLink.PrefabInstance != null) {
					long combinedHash = ((long)prefabLinkHash << 32);
					long id = combinedHash + prefabGuid;
					// On a cache miss the whole child hierarchy is scanned once; later lookups for
					// the same link hit the cache. When names repeat, the first match wins.
					if (transformDictionary.TryGetValue(id, out modelTransform) == false) {
						Transform[] transforms = decendantPrefabLink.PrefabInstance.GetComponentsInChildren<Transform>(true);
						for (int i = 0, count = transforms.Length; i < count; i++) {
							Transform currentTransform = transforms[i];
							int hashCode = currentTransform.name.GetHashCode();
							if (hashCode == prefabGuid && modelTransform == null)
								modelTransform = currentTransform;
							id = combinedHash + hashCode;
							if (transformDictionary.ContainsKey(id) == false)
								transformDictionary.Add(id, currentTransform);
						}
					}
				}
			}
			return modelTransform;
		}

		/// <summary>
		/// A nonzero fileID is looked up in the nested instance's PrefabRoot; a fileID of 0 falls
		/// back to matching by name hash.
		/// </summary>
		public GameObject GetGameObjectFromPrefabInfo(PrefabReferenceInfo prefabReferenceInfo, Dictionary<long, Transform> transformDictionary) {
			// Game object already exists.
			GameObject gameObject = null;
			int prefabLinkHash = prefabReferenceInfo.prefabLinkHash;
			int prefabGuid = prefabReferenceInfo.prefabGuid;
			int fileID = prefabReferenceInfo.fileID;
			if (fileID != 0) {
				// We must obtain the decendants prefabRoot instance for localFileID/prefabGuid lookup.
				PrefabLink decendantPrefabLink = null;
				this.prefabLinkDictionary.TryGetValue(prefabLinkHash, out decendantPrefabLink);
				PrefabRoot prefabRoot = decendantPrefabLink != null && decendantPrefabLink.PrefabInstance != null ? decendantPrefabLink.PrefabInstance.GetComponent<PrefabRoot>() : null;
				if (prefabRoot != null) {
					Component component = prefabRoot.FindComponent(fileID);
					if (component)
						gameObject = component.gameObject;
				}
			} else {
				Transform transform = GetPrefabModelTransform(prefabLinkHash, prefabGuid, transformDictionary);
				if (transform != null)
					gameObject = transform.gameObject;
			}
			return gameObject;
		}
		/// <summary>
		/// The result is cached in prefabComponentInfo.component. ApplyModifications clears that
		/// cache first, so an object from an earlier build is never reused.
		/// </summary>
		public Component GetComponentFromPrefabInfo(PrefabComponentInfo prefabComponentInfo, Dictionary<long, Transform> transformDictionary) {
			// Get or create the component.
			Component component = prefabComponentInfo.component;
			if (component == null) {
				int prefabLinkHash = prefabComponentInfo.prefabLinkHash;
				int prefabGuid = prefabComponentInfo.prefabGuid;
				int fileID = prefabComponentInfo.fileID;
				if (fileID != 0) {
					// We must obtain the decendants prefabRoot instance for localFileID/prefabGuid lookup.
					PrefabLink decendantPrefabLink = null;
					this.prefabLinkDictionary.TryGetValue(prefabLinkHash, out decendantPrefabLink);
					PrefabRoot prefabRoot = decendantPrefabLink != null && decendantPrefabLink.PrefabInstance != null ? decendantPrefabLink.PrefabInstance.GetComponent<PrefabRoot>() : null;
					if (prefabRoot != null) {
						// Create a component of the original type if it does not exist.
						if (prefabComponentInfo.create) {
							Component ownerComponent = prefabRoot.FindComponent(fileID);
							if (ownerComponent) {
								Type assemblyType = GetAssemblyType(prefabComponentInfo.typeReference).assemblyType;
								component = ownerComponent.gameObject.AddComponent(assemblyType);
							}
						} else {
							// Get current component instance of the targeted type.
							component = prefabRoot.FindComponent(prefabComponentInfo.fileID);
						}
					}
				} else {
					Transform modelTransform = GetPrefabModelTransform(prefabLinkHash, prefabGuid, transformDictionary);
					if (modelTransform != null) {
						Type assemblyType = GetAssemblyType(prefabComponentInfo.typeReference).assemblyType;
						if (prefabComponentInfo.create) {
							component = modelTransform.gameObject.AddComponent(assemblyType);
						} else {
							component = modelTransform.gameObject.GetComponent(assemblyType);
						}
					}
				}
				prefabComponentInfo.component = component;
			}
			return component;
		}

		// WARNING: Hierarchy changes after awake will screw up the hash key available in the prefabLinkDictionary when the parent prefabLink GameObject is inactivated and then activated.
		// As the prefab must still be functional, re-link the instanced transform.parents.
		private void RepositionGameObjects(GameObject instance) {
			Dictionary<long, Transform> transformDictionary = new Dictionary<long, Transform>();
			for (int i = this.prefabGameObjectInfo.Length - 1; i >= 0; i--) {
				PrefabGameObjectInfo prefabGameObjectInfo = this.prefabGameObjectInfo[i];
				// Sanity test.
				if (prefabGameObjectInfo.gameObject == null) {
					// Destroy gameobject.
					if (prefabGameObjectInfo.activeGameObject != null)
						GameObject.Destroy(prefabGameObjectInfo.activeGameObject);
					// Remove array element.
					ArrayHelper.RemoveAt<PrefabGameObjectInfo>(ref this.prefabGameObjectInfo, i);
					continue;
				}
				Transform parentTransform = null;
				// Resolve up the hierarchy to a valid parent transform.
				int prefabLinkHash = prefabGameObjectInfo.prefabLinkHash;
				int prefabGuid = prefabGameObjectInfo.prefabGuid;
				int fileID = prefabGameObjectInfo.fileID;
				if (fileID != 0) {
					PrefabLink decendantPrefabLink = null;
					this.prefabLinkDictionary.TryGetValue(prefabLinkHash, out decendantPrefabLink);
					PrefabRoot prefabRoot = decendantPrefabLink != null && decendantPrefabLink.PrefabInstance != null ? decendantPrefabLink.PrefabInstance.GetComponent<PrefabRoot>() : null;
					if (prefabRoot != null) {
						Component component = prefabRoot.FindComponent(fileID);
						if (component) {
							parentTransform = component.transform;
						}
					}
				} else {
					parentTransform = GetPrefabModelTransform(prefabLinkHash, prefabGuid, transformDictionary);
				}
				// If we fail to locate the gameObject we cannot create an instance.
				if (parentTransform == null)
					continue;
				if (prefabGameObjectInfo.activeGameObject == null) {
					// Create a new instance - this is a bit of a waste as gameObjectInfo is setup in the inspector.
					prefabGameObjectInfo.activeGameObject = GameObject.Instantiate(prefabGameObjectInfo.gameObject) as GameObject;
					prefabGameObjectInfo.activeGameObject.name = prefabGameObjectInfo.gameObject.name;
				}
				// An extra object whose target cannot be resolved keeps its old parent, or is
				// never created.
				Transform activeTransform = prefabGameObjectInfo.activeGameObject.transform;
				Transform sourceTransform = prefabGameObjectInfo.gameObject.transform;
				activeTransform.parent = parentTransform;
				// Parenting keeps the world place, so the source's place is set again relative
				// to the target.
				activeTransform.localPosition = sourceTransform.localPosition;
				activeTransform.localRotation = sourceTransform.localRotation;
				activeTransform.localScale = sourceTransform.localScale;
			}
		}

		/// <summary>
		/// Field and property entries must be sorted by componentIndex. Both indexes advance across
		/// the component loop; each inner loop passes over entries left by an earlier component and
		/// stops at the first entry for a later one.
		/// </summary>
		private void ApplyModifications() {
			for (int i = 0, count = prefabComponentInfo.Length; i < count; i++)
				prefabComponentInfo[i].component = null;
			Dictionary<long, Transform> transformDictionary = new Dictionary<long, Transform>();

			// Reference to the active culture.
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Modify game objects first to allow newly created components to exist.
			ComponentGameObjectFlags cmpGOFlag = ComponentGameObjectFlags.hasActiveEnabled
				| ComponentGameObjectFlags.hasActiveDisabled
				| ComponentGameObjectFlags.hasLayer
				| ComponentGameObjectFlags.hasTag;
			
			for (int i = 0, imax = componentGameObjectInfo.Length; i < imax; ++i) {
				ComponentGameObjectInfo cmpGOInfo = componentGameObjectInfo[i];
				ComponentGameObjectFlags cmpFlag = cmpGOInfo.componentGameObjectFlags;
				if ((cmpFlag & cmpGOFlag) == 0)
					continue;
				// Resolve component gameObject
				GameObject gameObject = GetGameObjectFromPrefabInfo(cmpGOInfo, transformDictionary);
				if (gameObject != null) {
					if ((cmpFlag & ComponentGameObjectFlags.hasTag) == ComponentGameObjectFlags.hasTag) {
						gameObject.tag = GetStringFromStringPool(cmpGOInfo.tagStringReference);
					}
					if ((cmpFlag & ComponentGameObjectFlags.hasLayer) == ComponentGameObjectFlags.hasLayer) {
						Helper.SetLayer(gameObject, cmpGOInfo.layer, false);
					}
					if ((cmpFlag & ComponentGameObjectFlags.hasActiveEnabled) == ComponentGameObjectFlags.hasActiveEnabled) {
						gameObject.SetActive(true);
					} else if ((cmpFlag & ComponentGameObjectFlags.hasActiveDisabled) == ComponentGameObjectFlags.hasActiveDisabled) {
						gameObject.SetActive(false);
					}
				}
			}

			int fieldIndex = 0;
			int propertyIndex = 0;
			for (int i = 0, imax = prefabComponentInfo.Length; i < imax; i++) {
				PrefabComponentInfo currentComponentInfo = prefabComponentInfo[i];
				// Resolve component
				Component component = GetComponentFromPrefabInfo(currentComponentInfo, transformDictionary);
				// When a component cannot be resolved, its field and property entries are passed
				// over by the next component's inner loops.
				if (!component)
					continue;
				// Modify component properties.
				for (; fieldIndex < componentFieldInfo.Length; fieldIndex++) {
					ComponentFieldInfo currentFieldInfo = componentFieldInfo[fieldIndex];
					if (currentFieldInfo.componentIndex < i)
						continue;
					if (currentFieldInfo.componentIndex != i)
						break;
					// Walk the property path to the end node. 
					string propertyPath = GetStringFromStringPool(currentFieldInfo.propertyPathReference);
					int startIndex = 0;
					int splitIndex = 0;
					int propertyPathLength = propertyPath.Length;
					object parentPropertyObject = component;
					// The objects and fields walked through, to write a struct copy back to its owner.
					List<object> parentObjects = new List<object>();
					List<FieldInfo> parentFields = new List<FieldInfo>();
					// Fields are looked up on the stored type rather than the runtime type, and
					// are case sensitive, unlike the property walk below.
					System.Type parentPropertyObjectType = GetAssemblyType(currentComponentInfo.typeReference).assemblyType;
					try {
						while (startIndex < propertyPathLength) {
							string propertySplitPath = SplitPropertyPath(propertyPath, propertyPathLength, ref startIndex, ref splitIndex);
							// Get the FIELD from the parentPropertyObject.
							FieldInfo fieldInfo = parentPropertyObjectType.GetField(propertySplitPath, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
							// An unknown field name silently stops the walk for this entry.
							if (fieldInfo == null)
								break;
							// Set the parentPropertyObjectType to the field type, this is where we are extracting the value from.
							parentPropertyObjectType = fieldInfo.FieldType;
							// Check for END property node traversal. ie: No subnodes remain unprocessed.
							if (splitIndex == propertyPathLength) {
								object propertyValue = ConvertToValueObject(parentPropertyObjectType, currentFieldInfo.valueData, culture);
								if (propertyValue != null) {
									fieldInfo.SetValue(parentPropertyObject, propertyValue);
									// A struct value taken on the way is a boxed copy, so each one is
									// written back to its owner up to the first class.
									for (int j = parentObjects.Count - 1; j >= 0 && parentPropertyObject is ValueType; j--) {
										parentFields[j].SetValue(parentObjects[j], parentPropertyObject);
										parentPropertyObject = parentObjects[j];
									}
								}
								break;
							}
							parentObjects.Add(parentPropertyObject);
							parentFields.Add(fieldInfo);
							parentPropertyObject = fieldInfo.GetValue(parentPropertyObject);
						}
					} catch (System.Exception exp) {
						DebugLog.Error("PrefabLink Exception: " + exp.ToString());
						// After an exception the rest of this component's field entries are
						// skipped; the next component's loop passes over them.
						break;
					}
				}
				// Modify component object properties.
				for (; propertyIndex < componentPropertyInfo.Length; propertyIndex++) {
					ComponentPropertyInfo currentComponentPropertyInfo = componentPropertyInfo[propertyIndex];
					if (currentComponentPropertyInfo.componentIndex < i)
						continue;
					if (currentComponentPropertyInfo.componentIndex != i)
						break;
					PropertyInfo parentPropertyInfo = null;
					object parentPropertyOwner = null;
					FieldInfo parentFieldInfo = null;
					object parentFieldOwner = null;
					// Walk the property path to the end node. 
					string propertyPath = GetStringFromStringPool(currentComponentPropertyInfo.propertyPathReference);
					int startIndex = 0;
					int splitIndex = 0;
					int propertyPathLength = propertyPath.Length;
					object parentPropertyObject = component;
					// Properties are resolved against the runtime type, case-insensitively, and
					// only writable public properties are used.
					System.Type parentPropertyObjectType = parentPropertyObject.GetType();
					while (startIndex < propertyPathLength) {
						string propertySplitPath = SplitPropertyPath(propertyPath, propertyPathLength, ref startIndex, ref splitIndex);
						try {
							// Check and handle property array accessors - not recommended as Unity instantiates an object but doesn't call the constructor (which may be needed to create needed references) so if someone adds multiple of a type this will not call the constructor 
							// for each instance of that type.
							int arrayIndex = -1;
							char lastChar = propertySplitPath[propertySplitPath.Length - 1];
							// A trailing '$' means "resize": the value is read as the new array
							// length.
							if (lastChar == '$') {
								// Special case [$] that handles adding an element to the end of the list or array.
								arrayIndex = -2;
								propertySplitPath = propertySplitPath.Substring(0, propertySplitPath.Length - 1);
							} else if (propertySplitPath[propertySplitPath.Length - 1] == ']') {
								int arrStopIndex = propertySplitPath.IndexOf("[");
								// For "items[3]", the index is 3 and the name becomes "items".
								arrayIndex = System.Convert.ToInt32(propertySplitPath.Substring(arrStopIndex + 1, propertySplitPath.Length - arrStopIndex - 2)); 
								propertySplitPath = propertySplitPath.Substring(0, arrStopIndex);
							}
                            // Get property/field
							PropertyInfo propertyInfo = parentPropertyObjectType.GetProperty(propertySplitPath, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
							if (propertyInfo != null && propertyInfo.CanWrite) {
								// Set the parentPropertyObjectType to the property type.
								parentPropertyObjectType = propertyInfo.PropertyType;
								parentPropertyInfo = propertyInfo;
								parentPropertyOwner = parentPropertyObject;
								if (splitIndex == propertyPathLength) {
									// Set property value.
									object propertyValue = ConvertToValueObject(parentPropertyObjectType, currentComponentPropertyInfo.valueData, culture);
									if (propertyValue != null)
										propertyInfo.SetValue(parentPropertyObject, propertyValue, null);
								} else {
									// Get the next set of types for recursion.
									parentPropertyObject = propertyInfo.GetValue(parentPropertyObject, null);
								}
							} else {
								// Not a Property, check for a Field.
								FieldInfo fieldInfo = parentPropertyObjectType.GetField(propertySplitPath, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
								if (fieldInfo != null) {
									// Set the parentPropertyObjectType to the field type, this is where we are extracting the value from.
									parentPropertyObjectType = fieldInfo.FieldType;
									if (splitIndex == propertyPathLength) {
										if (arrayIndex != -1) {
											// Process arrays.
											object parentValue = fieldInfo.GetValue(parentPropertyObject);
											if (parentValue is Array) {
												Array parentArray = (Array)parentValue;
												if (arrayIndex == -2) {
													// {SPECIALCASE} Add an element to an array, new array.
													object arrayValue = ConvertToValueObject(typeof(System.Int32), currentComponentPropertyInfo.valueData, culture);
													if (arrayValue != null) {
														// Resizing to a smaller length truncates the array.
														// New slots get an instance from a public
														// parameterless constructor, unless the element type
														// is a UnityEngine.Object.
														int valueToAddCount = (int)arrayValue;
														System.Type elementType = parentArray.GetType().GetElementType();
														Array newArray = Array.CreateInstance(elementType, valueToAddCount);
														Array.Copy(parentArray, newArray, Math.Min(parentArray.Length, newArray.Length));
														// Deal with Initialising the default values of newly instantiated elements.
														if (!typeof(UnityEngine.Object).IsAssignableFrom(elementType)) {
															System.Reflection.ConstructorInfo elementConstructorInfo = elementType.GetConstructor(new System.Type[] { } );
															if (elementConstructorInfo != null) {
																for (int j = parentArray.Length, count = newArray.Length; j < count; j++)
																	newArray.SetValue(elementConstructorInfo.Invoke(new object[] {}), j);
															}
														}
														fieldInfo.SetValue(parentPropertyObject, newArray);
													}
												} else  {
													// Write a value to the indedxed array element.
													parentPropertyObjectType = parentArray.GetType().GetElementType();
													object arrayValue = ConvertToValueObject(parentPropertyObjectType, currentComponentPropertyInfo.valueData, culture);
													if (arrayValue != null) {
														// An index past the end is ignored and the array is
														// not grown.
														if (arrayIndex < parentArray.Length)
															parentArray.SetValue(arrayValue, arrayIndex);
													}
												}
											}
										} else {
											// Write value to the current type assigned to the field.
											object propertyValue = ConvertToValueObject(parentPropertyObjectType, currentComponentPropertyInfo.valueData, culture);
											if (propertyValue != null) {
												fieldInfo.SetValue(parentPropertyObject, propertyValue);
												// The changed value is written back to its owning
												// property or field, so a struct reached through a
												// getter, such as a Vector3 property, is updated.
												if (parentPropertyInfo != null && parentPropertyOwner != null) {
													parentPropertyInfo.SetValue(parentPropertyOwner, parentPropertyObject, null);
												} else if (parentFieldInfo != null && parentFieldOwner != null) {
													parentFieldInfo.SetValue(parentFieldOwner, parentPropertyObject);
												}
											}
										}
										break;
									} else if (arrayIndex >= 0) {
										parentPropertyObject = fieldInfo.GetValue(parentPropertyObject);

										System.Collections.IEnumerable parentList = parentPropertyObject as System.Collections.IEnumerable;
										System.Collections.IEnumerator listEnumerator = parentList.GetEnumerator();
										// Moves the enumerator index+1 times, so index 0 lands on
										// the first element; past the end nothing is current.
										int elementIndex = arrayIndex;
										bool inRange = true;
										while (arrayIndex-- >= 0) {
											inRange = listEnumerator.MoveNext();
										}
										// Past the end, or on a null element, a new element is built
										// and stored at the index, the list growing with nulls to it.
										if (!inRange || listEnumerator.Current == null) {
											// {SPECIALCASE} Add an element to a list
											System.Type listEleType = parentPropertyObject.GetType().GetElementType() ?? parentPropertyObject.GetType().GetGenericArguments()[0];
											System.Reflection.ConstructorInfo elementConstructorInfo = listEleType.GetConstructor(new System.Type[] { } );
											if (elementConstructorInfo != null) {
												System.Collections.IList list = (System.Collections.IList)parentPropertyObject;
												while (list.Count <= elementIndex)
													list.Add(null);
												list[elementIndex] = elementConstructorInfo.Invoke(new object[] {});
												parentPropertyObject = list[elementIndex];
											}
										} else {
											parentPropertyObject = listEnumerator.Current;
										}
										parentPropertyObjectType = parentPropertyObject.GetType();
										parentFieldInfo = null;
										parentPropertyInfo = null;
									} else {
										// The nearest holder is the one written back to.
										parentPropertyInfo = null;
										parentFieldInfo = fieldInfo;
										parentFieldOwner = parentPropertyObject;
										parentPropertyObject = fieldInfo.GetValue(parentPropertyObject);
									}
								} else {
									// A read-only property or an unknown name ends the walk.
									break;
								}
							}
						} catch (System.Exception exp) {
							DebugLog.Error("PrefabLink Exception: " + exp.ToString());
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Awake releases the list of extra objects, so after it none are reported.
		/// </summary>
		public bool ContainsGameObject(GameObject go) {
			return prefabGameObjectInfo != null && Array.FindIndex<PrefabGameObjectInfo>(prefabGameObjectInfo, x => x.activeGameObject == go) >= 0;
		}
		#endregion
		#region String Pool
		/// <summary>
		/// Types are cached globally by their string hash. The result is null if the string cannot
		/// be found, and its type is null if Type.GetType fails.
		/// </summary>
		internal PrefabLinkAssemblyType GetAssemblyType(int reference) {
			// Setup the AssemblyType container object.
			PrefabLinkAssemblyType prefabLinkAssemblyType = null;
			// Retrieve from global assembly pool if already created.
			if (globalAssemblyTypePool.TryGetValue(reference, out prefabLinkAssemblyType) == false) {
				string assemblyString = this.GetStringFromStringPool(reference);
				if (assemblyString != null) {
					prefabLinkAssemblyType = new PrefabLinkAssemblyType();
					prefabLinkAssemblyType.assemblyString = assemblyString;
					prefabLinkAssemblyType.assemblyType = System.Type.GetType(assemblyString);
					// Add to the global pool.
					globalAssemblyTypePool.Add(reference, prefabLinkAssemblyType);
				}
			}
			// Return the lookup.
			return prefabLinkAssemblyType;
		}
		/// <summary>
		/// Retrieve a string from the static string pool at a particular reference intialised by prefabs.
		/// </summary>
		/// <returns>The string from string pool.</returns>
		/// <param name="reference">Reference.</param>
		public string GetStringFromStringPool(int reference) {
			// A miss merges this object's local strings into the global pool and retries. The
			// result stays null if the hash is unknown here too.
			string stringValue = null;
			if (globalStringPool.TryGetValue(reference, out stringValue) == false) {
				// {SPECIALCASE} stringValue == null. Happens on the first initialisation of a PrefabLink. 
				// Initialise a new global string pool.
				stringValue = AddSerilizedStringsToGlobalStringPool(reference);
			}
			return stringValue;
		}

		/// <summary>
		/// Appends the global string pool with any strings that are not currently loaded.
		/// Also, ensures the local reference is valid against the global string pool.
		/// </summary>
		/// <returns>The serilized strings to global string pool.</returns>
		/// <param name="reference">requested reference.</param>
		private string AddSerilizedStringsToGlobalStringPool(int reference) {
			// Checks for specific stringValue requested by the method call.
			string stringValue = null;
			// Add string array elements if not already defined in the pools.
			int i, count;
			for (i = 0, count = stringPool.Length; i < count; i++) {
				string currentString = stringPool[i];
				// Strings are keyed by string.GetHashCode, so the stored references only hold for
				// the runtime that produced them. Two strings with the same hash share one entry.
				int currentReference = currentString.GetHashCode();
				if (currentReference == reference)
					stringValue = currentString;
				// Update the reference to the global string array if currently present, otherwise add the incumbent string to the global string pool.
				string cachedString = null;
				if (globalStringPool.TryGetValue(currentReference, out cachedString) == true) {
					// The local entry is replaced with the cached instance so equal strings share
					// one object.
					stringPool[i] = cachedString;
				} else {
					// Add reference string to global string pool.
					globalStringPool.Add(currentReference, currentString);
				}
			}
			return stringValue;
		}

		/// <summary>
		/// Appends the global container with global strings defined in the projectGlobals/prefabLinkGlobals class.
		/// </summary>
		/// <param name="stringToPools">String to pools.</param>
		private void InitialiseAddStringsToGlobalStringPool(string[] stringToPools) {
			if (stringToPools == null)
				return;
			for (int i = 0, count = stringToPools.Length; i < count; i++) {
				string stringValue = stringToPools[i];
				int hashCode = stringValue.GetHashCode();
				// Add throws on a duplicate hash, so the global lists must not repeat a string.
				globalStringPool.Add(hashCode, stringValue);
			}
		}

		/// <summary>
		/// Creates the globals string pool.
		/// Initialises internal assemblies and project globals.
		/// Invoked when a PrefabLink is first constructed.
		/// </summary>
		private void InitialiseGlobalStringPool() {
			if (globalAssemblyTypePool == null)
				globalAssemblyTypePool = new Dictionary<int,PrefabLinkAssemblyType>();
			// The pool is rebuilt only when it is missing or empty, so global strings are loaded
			// once per domain.
			if (globalStringPool == null || globalStringPool.Count == 0) {
				globalStringPool = new Dictionary<int,string>();
				// Add default string pool.
				InitialiseAddStringsToGlobalStringPool(PrefabLinkGlobals.PrefabLinkGlobalAssemblies);
				InitialiseAddStringsToGlobalStringPool(PrefabLinkGlobals.PrefabLinkGlobalStrings);
				// Append Project Globals string array.
				Type projectGlobalsType = System.Reflection.Assembly.GetExecutingAssembly().GetType("ProjectGlobals");
				if (projectGlobalsType != null) {
					FieldInfo fieldInfo = projectGlobalsType.GetField("PrefabLinkGlobalStrings", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
					if (fieldInfo != null)
						InitialiseAddStringsToGlobalStringPool(fieldInfo.GetValue(null) as string[]);
				}
			}
		}
		#endregion
		// Wrangle as entirely dependent on the precision during serialization.
		public object ConvertToValueObject(Type valueType, int propertyValue, System.Globalization.CultureInfo cultureInfo) {
			if (valueType == typeof(float)) {
				// Reinterprets the bits without converting: the int 0x3F800000 becomes 1.0f.
				byte[] rawBinary = System.BitConverter.GetBytes(propertyValue);
				return System.BitConverter.ToSingle(rawBinary, 0);
			}
			// Simple as heck, do a type check first then use Convert.ChangeType as a lowest common denominator.
			if (valueType == typeof(int))
				return propertyValue;
			if (valueType == typeof(bool))
				return propertyValue != 0;
			if (valueType == typeof(string)) {
				int byteCount = System.BitConverter.ToInt16(dataStream, propertyValue);
				string stringValue = byteCount > 0 ? System.Text.Encoding.UTF8.GetString(dataStream, propertyValue + 2, byteCount) : string.Empty;
				return stringValue;
			}
			if (valueType == typeof(Vector2)) {
				float x = System.BitConverter.ToSingle(dataStream, propertyValue + 0);
				float y = System.BitConverter.ToSingle(dataStream, propertyValue + 4);
				return new Vector2(x, y);
			}
			if (valueType == typeof(Vector3)) {
				float x = System.BitConverter.ToSingle(dataStream, propertyValue + 0);
				float y = System.BitConverter.ToSingle(dataStream, propertyValue + 4);
				float z = System.BitConverter.ToSingle(dataStream, propertyValue + 8);
				return new Vector3(x, y, z);
			}
			if (valueType == typeof(Vector4)) {
				float x = System.BitConverter.ToSingle(dataStream, propertyValue + 0);
				float y = System.BitConverter.ToSingle(dataStream, propertyValue + 4);
				float z = System.BitConverter.ToSingle(dataStream, propertyValue + 8);
				float w = System.BitConverter.ToSingle(dataStream, propertyValue + 12);
				return new Vector4(x, y, z, w);
			}
			if (valueType == typeof(Quaternion)) {
				float x = System.BitConverter.ToSingle(dataStream, propertyValue + 0);
				float y = System.BitConverter.ToSingle(dataStream, propertyValue + 4);
				float z = System.BitConverter.ToSingle(dataStream, propertyValue + 8);
				float w = System.BitConverter.ToSingle(dataStream, propertyValue + 12);
				return new Quaternion(x, y, z, w);
			}
			// Physic materials are never assigned.
			if (valueType == typeof(PhysicMaterial))
				return null;
			if (valueType.IsSubclassOf(typeof(System.Enum))) {
				int byteCount = System.BitConverter.ToInt16(dataStream, propertyValue);
				string stringValue = byteCount > 0 ? System.Text.Encoding.UTF8.GetString(dataStream, propertyValue + 2, byteCount) : string.Empty;
				return System.Enum.Parse(valueType, stringValue);
			}
			if (valueType.IsClass && valueType.IsSubclassOf(typeof(UnityEngine.Object))) {
				// A negative index means no reference; a stored reference that no longer exists
				// also yields null, and null values are never assigned.
				if (propertyValue >= 0) {
					UnityEngine.Object objectReference = objectReferenceInfo[propertyValue];
					if (objectReference != null && objectReference.GetInstanceID() != 0)
						return objectReference;
				}
				return null;
			} else if (valueType.IsArray) {
			  return null;
			}
			// Any other type is converted numerically from the raw int.
			return System.Convert.ChangeType(propertyValue, valueType, cultureInfo);
		}
	}
}
