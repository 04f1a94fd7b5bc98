using System;
using UnityEngine;

namespace ZALVATIA {
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
  public sealed class PrefabLinkNotSerializable : Attribute { }

  static class PrefabLinkGlobals {
    //assemblies for connonical types that should be assumed for prefab formatting
    public static string[] PrefabLinkGlobalAssemblies = new string[] {
      "UnityEngine.Animator, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
      "UnityEngine.Camera, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
      "UnityEngine.Light, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
      "UnityEngine.Transform, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
      "UnityEngine.MeshCollider, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
      "UnityEngine.MeshRenderer, UnityEngine, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null"
    };

    //strings that are implicitly part of prefab linking
    public static string[] PrefabLinkGlobalStrings = new string[] {
      "Enabled", "EditorOnly", "LocalPosition", "LocalRotation", "LocalScale", "CastShadows", "LightmapIndex", "LightmapTilingOffset", "ReceiveShadows", "UseLightProbes", "m_ScaleInLightmap", "Convex", "IsTrigger", "Material", "Mesh", "SmoothSphereCollisions"
    };

  }//end PrefabLinkGlobals

  /// <summary>
  /// Pairs an assembly-qualified name with its resolved Type.
  /// </summary>
  sealed class PrefabLinkAssemblyType {
    public string assemblyString;
    public Type assemblyType;
  }

  /// <summary>
  /// Base record for linked prefab objects; it holds only int ids, so it serializes as plain
  /// numbers.
  /// </summary>
  [Serializable]
  public class PrefabReferenceInfo {
    public int prefabLinkHash;
    public int prefabGuid;
    //each prefab object must define its fileID number, this could be generated
    public int fileID;
  }

  /// <summary>
  /// The component field is NonSerialized, so it is null after load until it is cached again.
  /// </summary>
  [Serializable]
  public sealed class PrefabComponentInfo : PrefabReferenceInfo {
    //id for all prefab objects
    public int typeReference;
    public bool create;
    //cached native component
    [NonSerialized]
    public Component component;
  }

  /// <summary>
  /// ComponentPropertyInfo, ComponentFieldInfo and ComponentPropertyModificationInfo have identical
  /// int fields; changing one's layout does not change the others.
  /// </summary>
  [Serializable]
  public sealed class ComponentPropertyInfo {
    //id of component index that this property alters
    public int componentIndex;
    //this could be reference to either an assigned puroise key, or a string or component field path
    public int propertyPathReference;
    //data for the piece of data that needs changed
    public int valueData;
  }

  [Serializable]
  public sealed class ComponentFieldInfo {
    //id of component index that this property alters
    public int componentIndex;
    //this could be reference to either an assigned puroise key, or a string or component field path
    public int propertyPathReference;
    //data for the piece of data that needs changed
    public int valueData;
  }

  [Serializable]
  public sealed class ComponentPropertyModificationInfo {
    //id of component index that this property alters
    public int componentIndex;
    //this could be reference to either an assigned puroise key, or a string or component field path
    public int propertyPathReference;
    //data for the piece of data that needs changed
    public int valueData;
  }


  /// <summary>
  /// The tag is kept as an int reference, not as the tag string.
  /// </summary>
  [Serializable]
  public sealed class ComponentGameObjectInfo : PrefabReferenceInfo {
    public ComponentGameObjectFlags componentGameObjectFlags;
    public int layer;
    //Note: these could be native strings
    public int tagStringReference;
    public int staticEditorFlags;
    public int navMeshLayer;
  }

  [Serializable]
  public sealed class PrefabGameObjectInfo : PrefabReferenceInfo {
    public GameObject gameObject;
    /// <summary>
    /// Only gameObject is saved; activeGameObject is null after load.
    /// </summary>
    [NonSerialized]
    public GameObject activeGameObject;
  }

}//end ZALVATIA
