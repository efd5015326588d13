/*
 * Picks one DetailSetting for the running device and applies it: Unity quality level, an optional
 * screen resolution scaled from the launch size, atlas texture swaps and fur manager parameters.
 * Awake records the launch resolution and registers the singleton. OnEnable then logs a SystemInfo
 * snapshot and tests the Low, Mid and High rule lists in that order. The first list holding any
 * matching rule decides the level, and AndroidDefault is used when none match. The chosen setting
 * is applied once and exposed through CurrentDetailSetting.
 */
using System.Collections.Generic;
using UnityEngine;

public class DetailAdjuster : MonoBehaviour
{
	/// <summary>
	/// Level applied by SetQualitySettingsForAndroid when no rule in any of the three lists
	/// matches.
	/// </summary>
	public enum eAndroidLevel
	{
		Low,
		Mid,
		High
	}
	
	/// <summary>
	/// Each value selects one SystemInfo property in CheckAndroidRule. The rule's RuleType must fit
	/// that property's kind, since the other typed slots keep their defaults (false, -1, empty).
	/// </summary>
	public enum eSystemSetting
	{
		deviceModel,
		graphicsDeviceVendor,
		graphicsDeviceName,
		graphicsDeviceVersion,
		graphicsMemorySize,
		graphicsPixelFillrate,
		graphicsShaderLevel,
		maxTextureSize,
		processorCount,
		processorType,
		supportedRenderTargetCount,
		supportsAccelerometer,
		supportsComputeShaders,
		supportsGyroscope,
		supportsInstancing,
		supportsRenderTextures,
		supportsShadows,
		supportsStencil,
		supportsVertexPrograms,
		systemMemorySize
	}
	
	/// <summary>
	/// Used only by intRule checks; Greater and Smaller are strict comparisons against
	/// AndroidRule.Limit.
	/// </summary>
	public enum eIntComparison
	{
		Greater, Smaller, Equals
	}
	
	/// <summary>
	/// The value a boolRule expects the device flag to have.
	/// </summary>
	public enum eBoolComparison
	{
		False, True
	}
	
	public enum eRuleType
	{
		boolRule, intRule, stringRule
	}

	/// <summary>
	/// Pairs an object that carries a UIAtlas with the Resources name of the texture that replaces
	/// its material's main texture.
	/// </summary>
	[System.Serializable]
	public class AtlasTextureOverride
	{
		public GameObject m_Atlas;
		public string m_ReplacementTextureName;
	}

	/// <summary>
	/// One bundle applied together by ApplyDetailSetting; each override group is skipped unless its
	/// own flag is on.
	/// </summary>
	[System.Serializable]
	public class DetailSetting
	{
		/// <summary>
		/// One-based: ApplyDetailSetting subtracts one, so 3 selects QualitySettings index 2. Must
		/// be from 1 up to the number of quality levels.
		/// </summary>
		public int m_QualitySetting = 3;
		public bool m_OverrideResolution = false;
		/// <summary>
		/// Fraction of the launch resolution, e.g. 0.5 on a 1136-wide screen gives 568.
		/// </summary>
		public float m_ResolutionOverrideX = 1f;
		public float m_ResolutionOverrideY = 1f;
		public bool m_OverrideAtlases = false;
		public List<AtlasTextureOverride> m_AtlasOverrides = new List<AtlasTextureOverride>();
		public bool m_OverrideFurManager = false;
		public int m_FurMaxLayers = 6;
		public float m_FurAlphaTextureScale = 1f;
		public bool m_FurUsesNegativeRendering = true;
		public bool m_UseLowResPetModel = false;
	}

	/// <summary>
	/// One test against a device property: Limit is read by intRule, Names by stringRule and
	/// BoolComparison by boolRule.
	/// </summary>
	[System.Serializable]
	public class AndroidRule
	{
		public eSystemSetting SystemSetting;
		public eIntComparison Comparison;
		public eBoolComparison BoolComparison;
		public float Limit;
		/// <summary>
		/// Comma-separated entries, each matched as a case-insensitive substring of the device
		/// string.
		/// </summary>
		public string Names;
		public eRuleType RuleType;
	}

	public bool m_UseDebugSettings = false;
	public DetailSetting DebugSettings;
	public DetailSetting DefaultIOS;
	
	public DetailSetting iPhone4;
	public DetailSetting iPhone4S;
	public DetailSetting iPhone5;
	public DetailSetting iPhone5C;
	public DetailSetting iPhone5S;
	public DetailSetting iPodTouch4;
	public DetailSetting iPodTouch5;
	public DetailSetting iPad2;
	public DetailSetting iPad3;
	public DetailSetting iPad4;
	public DetailSetting iPadMini;
	
	public eAndroidLevel AndroidDefault;
	public DetailSetting AndroidLow;
	public DetailSetting AndroidMid;
	public DetailSetting AndroidHigh;
	
	/// <summary>
	/// Within a list, a single matching rule is enough; an empty list never matches.
	/// </summary>
	public List<AndroidRule> AndroidLowRules = new List<AndroidRule>();
	public List<AndroidRule> AndroidMidRules = new List<AndroidRule>();
	public List<AndroidRule> AndroidHighRules = new List<AndroidRule>();
	
	private static DetailAdjuster s_Instance;
	/// <summary>
	/// Kept from Awake so every resolution override scales from the original size and repeated
	/// applications do not compound.
	/// </summary>
	private int m_DefaultScreenResX;
	private int m_DefaultScreenResY;
	
	public DetailSetting CurrentDetailSetting { get; set; }
	
	/// <summary>
	/// Returns the object set in Awake. If read before any Awake, it searches the scene; when none
	/// is found it returns null and searches again on the next access.
	/// </summary>
	public static DetailAdjuster Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(DetailAdjuster)) as DetailAdjuster;
			}
			return s_Instance;
		}
	}
	
	void Awake()
	{
		// Awake runs before OnEnable, so the resolution is captured before any override changes
		// it.
		s_Instance = this;
		m_DefaultScreenResX = Screen.width;
		m_DefaultScreenResY = Screen.height;
	}
	
	void OnEnable()
	{
		// Turning the component off here means enabling it again reruns the whole selection and
		// apply step.
		enabled = false;
		
		SetQualitySettingsForAndroid();
	}
	
	private void ApplyDetailSetting(DetailSetting inSetting)
	{
		int qualitySetting = inSetting.m_QualitySetting;
		// Indexes the names array with the one-based value minus one, so an out-of-range setting
		// throws here before any level is set.
		Debug.Log("Using Quality Setting: " + QualitySettings.names[qualitySetting-1]);
		// The second argument makes Unity apply expensive changes such as anti-aliasing
		// immediately.
		QualitySettings.SetQualityLevel(qualitySetting - 1, true);
		
		if (inSetting.m_OverrideResolution)
		{
			// The cast truncates, e.g. 0.75 × 1334 = 1000.5 becomes 1000.
			int overrideX = (int)(inSetting.m_ResolutionOverrideX * m_DefaultScreenResX);
			int overrideY = (int)(inSetting.m_ResolutionOverrideY * m_DefaultScreenResY);
			Screen.SetResolution(overrideX, overrideY, true);
			Debug.Log("Set resolution to: " + overrideX + "/" + overrideY + " (" + inSetting.m_ResolutionOverrideX + ", " + inSetting.m_ResolutionOverrideY + ")");
		}
		
		if (inSetting.m_OverrideAtlases)
		{
			// Entries are skipped silently when the atlas object, the texture name, the UIAtlas
			// component or the current main texture is missing.
			for (int j = 0; j < inSetting.m_AtlasOverrides.Count; ++j)
			{
				if (inSetting.m_AtlasOverrides[j].m_Atlas != null)
				{
					if (!string.IsNullOrEmpty(inSetting.m_AtlasOverrides[j].m_ReplacementTextureName))
					{
						UIAtlas atlas = inSetting.m_AtlasOverrides[j].m_Atlas.GetComponent<UIAtlas>();
						if (atlas != null)
						{
							if (atlas.spriteMaterial.mainTexture != null)
							{	
								Debug.Log("Replacing texture for UIAtlas: " + inSetting.m_AtlasOverrides[j].m_Atlas.name + " to be:" + inSetting.m_AtlasOverrides[j].m_ReplacementTextureName);
								
								// The old texture is unloaded before the replacement loads; if the
								// load fails, only a warning is logged and the material is not
								// reassigned.
								Resources.UnloadAsset(atlas.spriteMaterial.mainTexture);
								
								// The name is a path relative to a Resources folder, without
								// extension, and must refer to a Texture2D.
								Texture2D newAtlasTexture = (Texture2D)Resources.Load(inSetting.m_AtlasOverrides[j].m_ReplacementTextureName);
								
								if (newAtlasTexture != null)
								{
									atlas.spriteMaterial.mainTexture = newAtlasTexture;
								}
								else
								{
									Debug.LogWarning("Could not load Atlas replacement texture from Resources with name:" + inSetting.m_AtlasOverrides[j].m_ReplacementTextureName);
								}
							}
						}
					}
				}
			}
		}
		
		if (inSetting.m_OverrideFurManager)
		{
			// Only fur managers present at this moment are updated; ones created later keep their
			// own values.
			FurLayerManager[] furManagers = FindObjectsOfType(typeof(FurLayerManager)) as FurLayerManager[];
			foreach (FurLayerManager l in furManagers)
			{
				l.m_MaxLayers = inSetting.m_FurMaxLayers;
				l.m_AlphaTextureScale = inSetting.m_FurAlphaTextureScale;
				l.m_UseNegativeFurRendering = inSetting.m_FurUsesNegativeRendering;
			}
		}
		
		// Set only after every preceding step has run.
		CurrentDetailSetting = inSetting;
	}
	
	private void SetQualitySettingsForAndroid()
	{		
		string deviceString = "=== ANDROID SYSTEM INFO: ===";
		deviceString += "\n ===deviceModel:" + SystemInfo.deviceModel;
		deviceString += "\n ===deviceName:" + SystemInfo.deviceName;
		
		deviceString += "\n ===graphicsDeviceID:" + SystemInfo.graphicsDeviceID;
		deviceString += "\n ===graphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor;
		deviceString += "\n ===graphicsDeviceVendorID:" + SystemInfo.graphicsDeviceVendorID;
		deviceString += "\n ===graphicsDeviceName:" + SystemInfo.graphicsDeviceName;
		deviceString += "\n ===graphicsDeviceVersion:" + SystemInfo.graphicsDeviceVersion;
		deviceString += "\n ===graphicsMemorySize:" + SystemInfo.graphicsMemorySize;
		deviceString += "\n ===graphicsPixelFillrate:" + SystemInfo.graphicsPixelFillrate;
		deviceString += "\n ===graphicsShaderLevel:" + SystemInfo.graphicsShaderLevel;
		
		deviceString += "\n ===maxTextureSize:" + SystemInfo.maxTextureSize;
		
		deviceString += "\n ===processorCount:" + SystemInfo.processorCount;
		deviceString += "\n ===processorType:" + SystemInfo.processorType;
		
		deviceString += "\n ===supportedRenderTargetCount:" + SystemInfo.supportedRenderTargetCount;
		deviceString += "\n ===supportsAccelerometer:" + SystemInfo.supportsAccelerometer;
		deviceString += "\n ===supportsComputeShaders:" + SystemInfo.supportsComputeShaders;
		deviceString += "\n ===supportsGyroscope:" + SystemInfo.supportsGyroscope;
		deviceString += "\n ===supportsInstancing:" + SystemInfo.supportsInstancing;
		deviceString += "\n ===supportsRenderTextures:" + SystemInfo.supportsRenderTextures;
		deviceString += "\n ===supportsShadows:" + SystemInfo.supportsShadows;
		deviceString += "\n ===supportsStencil:" + SystemInfo.supportsStencil;
		deviceString += "\n ===supportsVertexPrograms:" + SystemInfo.supportsVertexPrograms;
		deviceString += "\n ===systemMemorySize:" + SystemInfo.systemMemorySize;
		
		Debug.Log (deviceString);

		// Low rules are checked first, so a device matching both a Low and a High rule gets
		// AndroidLow.
		for (int i = 0; i < AndroidLowRules.Count; ++i)
		{
			if (CheckAndroidRule(AndroidLowRules[i]))
			{
				ApplyDetailSetting(AndroidLow);
				return;
			}
		}
		
		for (int i = 0; i < AndroidMidRules.Count; ++i)
		{
			if (CheckAndroidRule(AndroidMidRules[i]))
			{
				ApplyDetailSetting(AndroidMid);
				return;
			}
		}
		
		for (int i = 0; i < AndroidHighRules.Count; ++i)
		{
			if (CheckAndroidRule(AndroidHighRules[i]))
			{
				ApplyDetailSetting(AndroidHigh);
				return;
			}
		}
		
		// No rule in any list matched.
		switch (AndroidDefault)
		{
			case eAndroidLevel.Low:
				ApplyDetailSetting(AndroidLow);
				break;
			
			case eAndroidLevel.Mid:
				ApplyDetailSetting(AndroidMid);
				break;
			
			case eAndroidLevel.High:
				ApplyDetailSetting(AndroidHigh);
				break;
		}
	}
	
	/// <summary>
	/// Reads the chosen SystemInfo property into the slot for its kind, then compares that slot
	/// according to RuleType and returns true on a match.
	/// </summary>
	private bool CheckAndroidRule(AndroidRule inRule)
	{
		// A RuleType that does not fit the setting compares against these defaults, e.g. an
		// intRule on deviceModel compares -1.
		bool returnValue = false;
		bool conditionBool = false;
		int conditionInt = -1;
		string conditionString = string.Empty;
		
		switch (inRule.SystemSetting)
		{
			case eSystemSetting.deviceModel:
				conditionString = SystemInfo.deviceModel;
				break;
			case eSystemSetting.graphicsDeviceName:
				conditionString = SystemInfo.graphicsDeviceName;
				break;
			case eSystemSetting.graphicsDeviceVendor:
				conditionString = SystemInfo.graphicsDeviceVendor;
				break;
			case eSystemSetting.graphicsDeviceVersion:
				conditionString = SystemInfo.graphicsDeviceVersion;
				break;
			case eSystemSetting.graphicsMemorySize:
				conditionInt = SystemInfo.graphicsMemorySize;
				break;
			case eSystemSetting.graphicsPixelFillrate:
				conditionInt = SystemInfo.graphicsPixelFillrate;
				break;
			case eSystemSetting.graphicsShaderLevel:
				conditionInt = SystemInfo.graphicsShaderLevel;
				break;
			case eSystemSetting.maxTextureSize:
				conditionInt = SystemInfo.maxTextureSize;
				break;
			case eSystemSetting.processorCount:
				conditionInt = SystemInfo.processorCount;
				break;
			case eSystemSetting.processorType:
				conditionString = SystemInfo.processorType;
				break;
			case eSystemSetting.supportedRenderTargetCount:
				conditionInt = SystemInfo.supportedRenderTargetCount;
				break;
			case eSystemSetting.supportsAccelerometer:
				conditionBool = SystemInfo.supportsAccelerometer;
				break;
			case eSystemSetting.supportsComputeShaders:
				conditionBool = SystemInfo.supportsComputeShaders;
				break;
			case eSystemSetting.supportsGyroscope:
				conditionBool = SystemInfo.supportsGyroscope;
				break;
			case eSystemSetting.supportsInstancing:
				conditionBool = SystemInfo.supportsInstancing;
				break;
			case eSystemSetting.supportsRenderTextures:
				conditionBool = SystemInfo.supportsRenderTextures;
				break;
			case eSystemSetting.supportsShadows:
				conditionBool = SystemInfo.supportsShadows;
				break;
			case eSystemSetting.supportsStencil:
				// supportsStencil is an int in Unity, so rules on it must be intRule.
				conditionInt = SystemInfo.supportsStencil;
				break;
			case eSystemSetting.supportsVertexPrograms:
				conditionBool = SystemInfo.supportsVertexPrograms;
				break;
			case eSystemSetting.systemMemorySize:
				conditionInt = SystemInfo.systemMemorySize;
				break;
		}
		
		switch (inRule.RuleType)
		{
			case eRuleType.boolRule:
				// E.g. supportsShadows false with BoolComparison False gives true.
				returnValue = (conditionBool == (inRule.BoolComparison == eBoolComparison.True));
				break;
			
			case eRuleType.intRule:
				// E.g. systemMemorySize 1024 with Smaller and Limit 1024 gives false; with Limit
				// 1025 it gives true.
				switch (inRule.Comparison)
				{
					case eIntComparison.Equals://do not use float type, as it does weird rounding!
						returnValue = (conditionInt == inRule.Limit);
						break;
					case eIntComparison.Greater:
						returnValue = (conditionInt > inRule.Limit);
						break;
					case eIntComparison.Smaller:
						returnValue = (conditionInt < inRule.Limit);
						break;
				}
				break;
			
			case eRuleType.stringRule:
				// A blank entry, such as one left by a trailing comma, matches any device string,
				// because every string contains the empty string.
				string[] stringValues = inRule.Names.Split(',');//multiple entries could be specified with a comma separator
				string lowerCondition = conditionString.ToLower();
				for (int i = 0; i < stringValues.Length; ++i)
				{
					string aString = stringValues[i];
					aString = aString.Trim();
					aString = aString.ToLower();
					// E.g. graphicsDeviceName "Mali-400 MP" lowers to "mali-400 mp", which
					// contains the entry " Mali-400" once it is trimmed and lowered.
					if (lowerCondition.Contains(aString))
					{
						returnValue = true;
						break;
					}
				}
				break;
		}
		
		return returnValue;
	}
}
