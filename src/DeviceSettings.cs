using UnityEngine;

/// <summary>
/// Centralised class for storing device settings of the game.
/// </summary>
public sealed class DeviceSettings : MonoSingletonAuto<DeviceSettings>
{
	#region Static Assets
	internal Hardware hardware;                                   // The current hardware for this device/target
	private Hardware.BuildTargets currentBuildTarget;             // The current build target
	public Hardware.iDevice editorEmulateDevice;                  // Device emulation flag
	private Hardware.iDevice forcedGameDevice;                    // Forced device limitation flag (if you need it)
	#endregion

	private Hardware.iDevice currentDevice;	                      // The last device detected
	/// <summary>
	/// Stays at int.MaxValue, meaning no limit, until Initialise lowers it for weaker devices.
	/// </summary>
	private int maxFeatureExpense = int.MaxValue;                 // The maximum gfx expense to allow if granular control is applied

	#region Getters & Setters

	public int GetMaxFeatureExpense()
	{
		return maxFeatureExpense;
	}

	#endregion

	#region Methods
	/// <summary>
	/// Check to see if this is a regular or mini iPhone
	/// </summary>
	/// <returns>True if the device if identified as an iPhone</returns>
	public bool IsIPhone()
	{
		switch (hardware.iosDevice)
		{
		case Hardware.iDevice.iPhone4:
		case Hardware.iDevice.iPhone4S:
		case Hardware.iDevice.iPhone5:
		case Hardware.iDevice.iPhone5C:
		case Hardware.iDevice.iPhone5S:
		case Hardware.iDevice.iPodTouch5:
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Check to see if this is a regular or mini iPad
	/// </summary>
	/// <returns>True if the device if identified as an iPad</returns>
	public bool IsIPad()
	{
		switch (hardware.iosDevice)
		{
		case Hardware.iDevice.iPad2:
		case Hardware.iDevice.iPad3:
		case Hardware.iDevice.iPad4:
		case Hardware.iDevice.iPad5:
		case Hardware.iDevice.iPadMini1:
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Should we use the smaller memory model or not?
	/// </summary>
	public bool UseSmallMemoryModel
	{
		// Every device ranked below iPad3 uses the small memory model.
		get { return hardware.IsLessThan(Hardware.iDevice.iPad3); }
	}

	#endregion

	#region Callbacks
	public override void OnCreate()
	{
		// Hardware must exist before Initialise, which reads it throughout.
		hardware = new Hardware(forcedGameDevice);
		Initialise();
	}
	
	public void OnEnable()
	{
		// make sure to select the appropriate quality settings config
		SetQualityLevel();
	}
	
	public void OnDisable()
	{
		// put back to the lowest setting
		QualitySettings.SetQualityLevel(0, false); // the false, prevents resource intensive apply changes		
	}
	
	/// <summary>
	/// Initialise this instance.
	/// Settings rank ordered rough scores:
	/// 100 for very High, 80 for High, 60 Medium , 40 Low, 20 Very Low
	/// </summary>
	public void Initialise()
	{
		// Returns early when the build target is unchanged, so repeat calls keep the earlier
		// settings; currentBuildTarget must be set before SetQualityLevel, which looks it up by
		// name.
		if (currentBuildTarget == Hardware.BuildTarget)
			return;
					
		// Note the build target
		currentBuildTarget = Hardware.BuildTarget;
		currentDevice = hardware.iosDevice;

		// make sure to select the appropriate quality settings config
		SetQualityLevel(); 
		// --------------------------------------------------------------
		QualitySettings.pixelLightCount = 1;
		// Devices below iPad2 drop to half-resolution textures.
		if (hardware.IsAtLeast(Hardware.iDevice.iPad2))
		{
			QualitySettings.masterTextureLimit = 0;
		}
		else
		{
			QualitySettings.masterTextureLimit = 1;
		}
		if (hardware.IsAtLeast(Hardware.iDevice.iPhone4S))
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
		}
		else
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;			
		}
		// All three branches set antialiasing to 0, so the device ranking has no effect on it.
		if (hardware.IsAtLeast(Hardware.iDevice.iPhone5))
		{
			QualitySettings.antiAliasing = 0;
		}
		else if (hardware.IsAtLeast(Hardware.iDevice.iPad3))
		{
			QualitySettings.antiAliasing = 0;
		}
		else
		{
			QualitySettings.antiAliasing = 0;
		}
		QualitySettings.softVegetation = false;
		QualitySettings.shadowProjection = ShadowProjection.CloseFit;
		QualitySettings.shadowCascades = 1;
		QualitySettings.shadowDistance = 500.0f;
		// Skinning quality follows the device ranking: four bones from iPhone5, two from iPad2,
		// and one below that.
		if (hardware.IsAtLeast(Hardware.iDevice.iPhone5))
		{
			QualitySettings.blendWeights = BlendWeights.FourBones;
		}
		else if (hardware.IsAtLeast(Hardware.iDevice.iPad2))
		{
			QualitySettings.blendWeights = BlendWeights.TwoBones;
		}
		else
		{
			QualitySettings.blendWeights = BlendWeights.OneBone;
		}
		QualitySettings.vSyncCount = 0;
		QualitySettings.lodBias = 1.0f;
		QualitySettings.maximumLODLevel = 0;
		QualitySettings.particleRaycastBudget = 256;
		// --------------------------------------------------------------
		// Readjust the score so that we can vary expense of gfx requests
		if (hardware.IsAtLeast(Hardware.iDevice.iPad2))
		{
			maxFeatureExpense = int.MaxValue;
		}
		else
		{
			maxFeatureExpense = hardware.Score;
		}
		// --------------------------------------------------------------
		Time.fixedDeltaTime = 0.02f;
		Time.maximumDeltaTime = (1f / 3f);
		Time.timeScale = 1.0f;
	}

	void SetQualityLevel()
	{
		// WARNING if you move/add/remove/rename settings here then open up project settings and make sure it looks the same
		string targetName = System.Enum.GetName(typeof(Hardware.BuildTargets), currentBuildTarget);
		int selectedIndex = 0;//Default to first index
		var qualitySettingNames = QualitySettings.names;
		for (int x = 0; x < qualitySettingNames.Length; x++)
		{
			if (qualitySettingNames[x].Equals(targetName))
			{
				selectedIndex = x;
				break;
			}
		}
		// the false, prevents resource intensive apply changes
		QualitySettings.SetQualityLevel(selectedIndex, false);
	}

	#endregion
}
