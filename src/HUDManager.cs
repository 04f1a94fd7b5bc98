/*
 * Keeps a registry of HUD element GameObjects keyed by name, each paired with its HUD_ElementBase
 * component, and offers static helpers that all work through the one `instance` set in Start.
 * Start sets that instance, subscribes to level events, instantiates the HUD camera prefab, lets a
 * subclass create its own elements through CreateGameSpecificHUDs, and then deactivates
 * everything. Elements join the registry through CreateHUDElementFromPrefab or AddHUDElement,
 * which parent them under the manager. Show, Hide, Toggle, isShowing and the getters then find
 * them by key. Every static helper except GetHUDElementObject and GetHUDElementComponent reads
 * instance without a null check, so Start must have run first.
 */
using ZALVATIA;
using UnityEngine;
using System.Collections.Generic;

public class HUDManager : MonoBehaviour
{
	public GameObject hudCameraPrefab;
	public GameObject hudCamera;
	
    /// <summary>
    /// Keys are the element's GameObject name, unless the string overload of AddHUDElement is given
    /// a different name. Dictionary.Add throws on a key that is already present.
    /// </summary>
    private Dictionary<string, HUDElement> hudElements = new Dictionary<string, HUDElement>();

    /// <summary>
    /// Every static helper reads this. Each Start overwrites it, so if several managers exist, the
    /// last one to start is used.
    /// </summary>
    public static HUDManager instance;
	
	/// <summary>
	/// Stores the component next to the object so show state can be read without a GetComponent
	/// call. Copies of this struct still point at the same component.
	/// </summary>
	private struct HUDElement
	{
        public GameObject obj;
        public HUD_ElementBase baseComponent;
	}

    /// <summary>
    /// Start this instance.
    /// </summary>
	public void Start()
	{
        // Set before CreateHUDElements because the camera and every added element are parented
        // under instance.transform.
        instance = this;
        RegisterEventListeners();
        CreateHUDElements();
	}

	/// <summary>
	/// Creates the HUD elements.
	/// </summary>
	private void CreateHUDElements()
	{
		// The camera comes first, then the subclass elements. DisableAllHUDs runs last, so every
		// registered element starts inactive whatever bShow it was created with.
		Create3DHUDCamera();
		
		CreateGameSpecificHUDs();
		
		DisableAllHUDs();
	}
	/// <summary>
	/// The base version adds nothing, so a plain HUDManager creates only the camera.
	/// </summary>
	protected virtual void CreateGameSpecificHUDs()
	{
	}
	
    /// <summary>
    /// Create a HUD Element From a prefab.
    /// </summary>
    /// <param name='prefabObject'>
    /// Prefab to instantiate.
    /// </param>
    /// <param name='bShow'>
    /// If set to <c>true</c> we'll show this element.
    /// </param>
	public GameObject CreateHUDElementFromPrefab(GameObject prefabObject, bool bShow = false, int index = -1, string forceName = "" )
	{
		GameObject hudElement = null;
		
		hudElement = Instantiate( prefabObject ) as GameObject;

		if (hudElement != null)
		{
            // A forced name is used exactly as given, and the index suffix is not appended.
            if (forceName != string.Empty)
            {
                hudElement.name = forceName;
            }
            else
            {
                string name = hudElement.name;

                // get rid of Clone suffix appended by instantiate
                if (name.Contains("(Clone)"))
                {
                    // For example, "ScorePanel(Clone)" becomes "ScorePanel", and with index 3 it
                    // becomes "ScorePanel3".
                    name = hudElement.name.Replace("(Clone)", string.Empty);
                }
				
                if (index != -1)
                {
					name += index.ToString();
				}

                hudElement.name = name;
            }
        
	        // The instance is returned whether or not registration succeeded. With index -1, a
	        // name that is already registered is skipped, but the object stays in the scene.
	        AddHUDElement(hudElement, bShow, index);
		}
		
		return hudElement;
	}
	
    private void Create3DHUDCamera()
	{
        // Without a prefab, hudCamera keeps whatever was assigned in the inspector.
        // Enable3DHUDCamera and Disable3DHUDCamera do nothing while it is null.
        if( hudCameraPrefab )
        {
            GameObject hudCamInstance = Instantiate(hudCameraPrefab) as GameObject;
            if (hudCamInstance != null)
            {
                hudCamera = hudCamInstance;
                hudCamInstance.transform.parent = instance.transform;

                if(hudCamInstance.name.Contains("(Clone)"))
                {
                    string name = hudCamInstance.name.Replace("(Clone)", string.Empty);
                    hudCamInstance.name = name;
                }
            }
        }
    }

    public void Disable3DHUDCamera()
{
        // Unity's overloaded bool check treats both unassigned and destroyed objects as false.
        if (hudCamera)
        {
            hudCamera.gameObject.SetActive(false);
    }
}

    public void Enable3DHUDCamera()
    {
        if (hudCamera)
        {
            hudCamera.gameObject.SetActive(true);
        }
	}

    private void RegisterEventListeners()
    {
#region Event Listener registrations
    	// The lambdas discard the sender and event args so the parameterless handlers fit the
    	// EventSet.EventDelegate signature.
    	EventSet.EventDelegate OnLevelReadyPointer = ( MonoBehaviour obj, System.EventArgs args ) => OnLevelReady( );
		EventManager.AddListener( "OnLevelReady", OnLevelReadyPointer );

		EventSet.EventDelegate OnLevelExitPointer = ( MonoBehaviour obj, System.EventArgs args ) => OnLevelExit( );
        EventManager.AddListener("OnLevelExit", OnLevelExitPointer);
#endregion
    }

    private void OnLevelReady()
    {
    }

    private void OnLevelExit()
    {
        // Elements are deactivated but stay registered, so they can be shown again in the next
        // level.
        DisableAllHUDs();
    }
	
    /// <summary>
    /// Registers HUDObj under HUDName and reparents it under the manager. A key that is already
    /// present makes Dictionary.Add throw here.
    /// </summary>
    public static bool AddHUDElement(string HUDName, GameObject HUDObj, bool bShow, int index)
    {
        HUDElement element = new HUDElement();
        element.obj = HUDObj;
        element.baseComponent = HUDObj.GetComponent<HUD_ElementBase>();        

        instance.hudElements.Add (HUDName,element);
        HUDObj.transform.parent = instance.transform;

        // A missing HUD_ElementBase pauses the editor, and the element is not kept.
        if (element.baseComponent == null)
        {
            Debug.LogError("Add HUD Element FAILED on " + HUDName);
            Debug.LogError("HUD element left in scene during editing?");
            Debug.LogError("Could be as simple as forgetting to add the HUD element base to the new prefab????");
            Debug.LogError("HUDData contains non-approved prefab?");            
            Debug.Break();
            instance.hudElements.Remove(HUDName);
            return false;
        }

        // The base Show only records isShowing. It does not change whether the GameObject is
        // active.
        element.baseComponent.Show(bShow);
        return true;
    }
    /// <summary>
    /// HUD_ElementBase.Start calls this overload with the object's own name. For an element already
    /// registered by CreateHUDElementFromPrefab, this check makes that second call return false.
    /// </summary>
    public static bool AddHUDElement(GameObject HUDObj, bool bShow = false, int index = -1)
    {
        // no index, if already exists in the key we do not add
        if (index == -1 && instance.hudElements.ContainsKey(HUDObj.name))
        {
            return false;
        }
        return AddHUDElement(HUDObj.name, HUDObj, bShow, index);
    }
	
	public static void SetHUDElementActive (string HUDName, bool bActive = true)
	{
		if(instance.hudElements.ContainsKey (HUDName))
		{
			GameObject element = instance.hudElements[HUDName].obj;
			
			// This changes only the active state, not isShowing. isShowing() still reports false
			// while the object is inactive.
			element.SetActive(bActive);
		}
	}
	
	public static void RemoveHUDElement(string HUDName)
	{
        if (instance.hudElements.ContainsKey(HUDName))
		{
            GameObject element = instance.hudElements[HUDName].obj;
			
			// Destroy takes effect at the end of the frame, but the key is removed at once, so the
			// name can be registered again immediately.
			Object.Destroy(element);
			instance.hudElements.Remove(HUDName);
		}
	}

	/// <summary>
	/// Gets the HUD element game object.
	/// </summary>
	/// <returns>
	/// The HUD element game object.
	/// </returns>
	/// <param name='HUDName'>
	/// HUD name.
	/// </param>
	public static GameObject GetHUDElementObject(string HUDName)
    {
        if (instance == null)
        {
            return null;
        }
		
		if(instance.hudElements.ContainsKey (HUDName))
		{
			return instance.hudElements[HUDName].obj;
		}
		
		return null;
	}

    public static T GetHUDElementComponent<T>(string HUDName) where T : Component
    {
        if (instance == null)
        {
            return null;
        }

        if (instance.hudElements.ContainsKey(HUDName))
        {
            return instance.hudElements[HUDName].obj.GetComponent<T>();
        }

        return null;
    }

	/// <summary>
	/// Returns the first inactive element whose key contains HUDName as a substring. "Score"
	/// matches "Score0" and "Score1", and also "HiScore". When several match, the one returned
	/// depends on the dictionary's enumeration order.
	/// </summary>
	public static GameObject GetAvailableHUDElementObject(string HUDName)
	{
		// for each HUD
		foreach(KeyValuePair<string, HUDElement> curHUD in instance.hudElements)
		{
			GameObject hud = curHUD.Value.obj;
			
			// Need to check if this game object is active at all
			if(!hud.activeInHierarchy)
			{
				// if the HUD object contains the same name as the name passed in
				if(curHUD.Key.Contains(HUDName))
				{
					return hud;
				}
			}
		}
		
		// no viable element found
		return null;
	}
	
    private void Empty()
    {
        foreach (KeyValuePair<string, HUDElement> curHUD in hudElements)
        {
            GameObject hud = curHUD.Value.obj;
            Destroy(hud);
        }

        hudElements.Clear();
    }

    public static void DisableAllHUDs()
    {
        EnableAllHUDs(false);
    }

    /// <summary>
    /// This sets the active state and isShowing directly, without calling Show or Activate, so
    /// subclass overrides of those methods do not run.
    /// </summary>
    public static void EnableAllHUDs(bool enable)
    {
        foreach (KeyValuePair<string, HUDElement> curHUD in instance.hudElements)
        {
            GameObject hud = curHUD.Value.obj;
            HUD_ElementBase hudBase = curHUD.Value.baseComponent;

            if (hudBase)
            {
                if (hud)
                {
                    hud.SetActive(enable);
                }
                hudBase.isShowing = enable;
            }
        }
    }

    public static void Toggle(string HUDName)
    {
        if (instance.hudElements.ContainsKey(HUDName))
        {
            HUDElement element = instance.hudElements[HUDName];
            // Toggle calls Show before Activate and ignores Activate's result, unlike
            // Show(string), which does the reverse.
            bool show = !element.baseComponent.isShowing;
            element.baseComponent.Show(show);
            element.baseComponent.Activate(show);
        }
    }
	
    public static bool isShowing(string HUDName)
    {
        if (instance.hudElements.ContainsKey(HUDName))
        {
            HUDElement element = instance.hudElements[HUDName];

            // An element marked as showing but inactive in the hierarchy counts as hidden.
            if (!element.baseComponent.gameObject.activeInHierarchy)
            {
                return false;
            }

            return element.baseComponent.isShowing;
        }

        return false;
    }

    public static void Show(string HUDName, bool bShow = true, bool bForceShow = false)
    {
        if (instance.hudElements.ContainsKey(HUDName))
        {
            HUDElement element = instance.hudElements[HUDName];

            // The call is skipped when the element is already in the requested state, unless
            // bForceShow is set. If Activate returns false, the element is recorded as not
            // showing.
            if (element.baseComponent.isShowing != bShow || bForceShow == true)
            {
                bool bActivate = element.baseComponent.Activate(bShow);
                element.baseComponent.Show(bShow && bActivate);
            }
        }
        else
        {
            // Lists every registered key to help track down a misspelled or unregistered name.
            Debug.Log("Looking for " + HUDName + " NOT FOUND");
            foreach (KeyValuePair<string, HUDElement> curHUD in instance.hudElements)
            {
                string name = curHUD.Key;
                Debug.Log("Contains " + name);
            }
        }
    }

    public static void Hide(string HUDName)
    {
        Show(HUDName, false);
    }
}
