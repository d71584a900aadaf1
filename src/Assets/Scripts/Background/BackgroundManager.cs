/*
 * Builds and scrolls a looping strip of background tiles for the current theme, and applies that
 * theme's skybox, fog, directional light and ambient settings. InitThemeBackground must run first.
 * It destroys the old tiles, spawns four new ones into _backgroundTile, and reads per-theme values
 * from the EnvironmentManager that Awake caches from the same GameObject. Each frame Update takes
 * the front tile once the player is 50 units past it and moves it behind the last one, so the list
 * stays ordered from nearest to farthest. Other methods toggle lighting for darkened or market
 * scenes and snap the tiles to new start positions, all keyed by the stored _backgroundTheme.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager : MonoBehaviour {
	/// <summary>
	/// Each theme's integer value is used as an index into EnvironmentManager._themeEnv, so the
	/// entries there must follow this order.
	/// </summary>
	public enum BackgroundTheme
	{
		Forest,
		InstantDungeonLava,
		TimeTrial
	}

    public static BackgroundManager _sharedInstance;
	/// <summary>
	/// Tiles are kept in z order from front to back; Update recycles index 0 and appends it at the
	/// end.
	/// </summary>
	public List<Transform> _backgroundTile = new List<Transform>();

	public Light _directionalLight;
	public Light _marketLight;

	public BackgroundTheme _backgroundTheme;

	private EnvironmentManager _environmentManager;

	void Awake()
    {
		// The EnvironmentManager must be on the same GameObject, or every theme lookup below fails
		// on a null reference.
		_sharedInstance = GetComponent<BackgroundManager>();
		_environmentManager = GetComponent<EnvironmentManager>();
    }
		
	public GameObject InitThemeBackground(BackgroundTheme theme)
	{
		if (_backgroundTile.Count > 0) {
			// Iterates backward so that removing entries does not shift the indices still to be
			// visited.
			for (int i = _backgroundTile.Count - 1; i >= 0; i--) {
				Transform tile = _backgroundTile [i];
				_backgroundTile.Remove (tile);
				Destroy (tile.gameObject);
			}
		}

		_backgroundTheme = theme;
		GameObject startPlatform = null;

		switch(theme)
		{
		case BackgroundTheme.Forest:
			// Only the Forest theme creates a start platform; the other themes return null. Its
			// collider is disabled, so the platform is scenery only.
			startPlatform = (GameObject)Instantiate (Resources.Load ("Prefab/Background/Forest/Forest_Platform"));
			startPlatform.GetComponent<Collider>().enabled = false;
			startPlatform.transform.position = new Vector3 (-15f, -12, -15.3f);

			for (int i = 0; i < 4; i++) {
				GameObject localBackground = (GameObject)Instantiate (Resources.Load ("Prefab/Background/Forest/Forest_Repeat"));

				localBackground.transform.parent = transform;
				// Tiles sit 30 units apart along local z, so the four of them span from 44.5 to
				// 134.5.
				localBackground.transform.localPosition = new Vector3(-15f, -12, 44.5f + 30 * i);
				_backgroundTile.Add (localBackground.transform);
			}
			break;
		case BackgroundTheme.InstantDungeonLava:
			for (int i = 0; i < 4; i++) {
				GameObject localBackground = (GameObject)Instantiate (Resources.Load ("Prefab/Background/InstantDungeonLava/Boss_Lava_Pattern"));
				localBackground.transform.parent = transform;
				localBackground.transform.localPosition = new Vector3 (-15.5f, -12, 44 + 60 * i);
				_backgroundTile.Add (localBackground.transform);
			}
			// The end piece is not added to _backgroundTile, so Update never recycles it.
			GameObject g = (GameObject)Instantiate (Resources.Load ("Prefab/Background/InstantDungeonLava/Boss_Lava_End"));
			g.transform.position = new Vector3 (-30.5f, -12, 250f);
			g.transform.parent = transform;
			break;
		case BackgroundTheme.TimeTrial:
			for (int i = 0; i < 4; i++) {
				GameObject localBackground = (GameObject)Instantiate (Resources.Load ("Prefab/Background/TimeTrial/TimeTrialBackground"));
				localBackground.transform.parent = transform;
				localBackground.transform.localPosition = new Vector3 (0f, -12, 0 + 30 * i);
				_backgroundTile.Add (localBackground.transform);
			}
			break;
		}

		// Every setting below reads the same _themeEnv entry; for example, TimeTrial reads index
		// 2.
		int t = (int)theme;
		RenderSettings.skybox = _environmentManager._themeEnv [t]._skyboxMaterial;

		RenderSettings.fogColor = _environmentManager._themeEnv [t]._fogColor;
		RenderSettings.fogStartDistance = _environmentManager._themeEnv [t]._startDistance;
		RenderSettings.fogEndDistance = _environmentManager._themeEnv [t]._endDistance;

		_directionalLight.intensity =  _environmentManager._themeEnv [t]._directionalLightIntensity;
		_directionalLight.color = _environmentManager._themeEnv [t]._directionalLightColor;
		_directionalLight.transform.rotation = Quaternion.Euler (_environmentManager._themeEnv [t]._directionalLightRotation);

		RenderSettings.ambientSkyColor = _environmentManager._themeEnv [t]._ambientSkyColor;
		RenderSettings.ambientEquatorColor = _environmentManager._themeEnv [t]._ambientEquatorColor;
		RenderSettings.ambientGroundColor = _environmentManager._themeEnv [t]._ambientGroundColor;
		RenderSettings.ambientIntensity = _environmentManager._themeEnv [t]._ambientIntensity;

		return startPlatform;
	}

	/// <summary>
	/// Turning off pushes fog out to 200–300, zeroes ambient intensity and disables the directional
	/// light. Turning on restores fog distances and ambient intensity from the current theme but
	/// leaves light colors and rotation as they were.
	/// </summary>
	public void SetEnvironmentLightOnOff(bool isOn)
	{
		if (isOn) {
			int t = (int)_backgroundTheme;

			RenderSettings.fogStartDistance = _environmentManager._themeEnv [t]._startDistance;
			RenderSettings.fogEndDistance = _environmentManager._themeEnv [t]._endDistance;

			_directionalLight.enabled = true;
			RenderSettings.ambientIntensity = _environmentManager._themeEnv [t]._ambientIntensity;
		} else {
			RenderSettings.fogStartDistance = 200;
			RenderSettings.fogEndDistance = 300;
			RenderSettings.ambientIntensity = 0;

			_directionalLight.enabled = false;
		}
	}

	/// <summary>
	/// Switches to flat white ambient light at full intensity. Turning it off returns to trilight
	/// with intensity 0 and restores only the theme's sky color.
	/// </summary>
	public void SetAmbientLightForMarket(bool isOn)
	{
		if (isOn) {
			RenderSettings.ambientIntensity = 1;
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
			RenderSettings.ambientLight = Color.white;
		} else {
			RenderSettings.ambientIntensity = 0;
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
			RenderSettings.ambientSkyColor = _environmentManager._themeEnv [(int)_backgroundTheme]._ambientSkyColor;

		}
	}

	/// <summary>
	/// Lays the tiles out in world space from z -20, 30 apart for Forest and 60 apart for lava; any
	/// other theme leaves them unchanged.
	/// </summary>
	public void SetThemeWaypointStart()
	{
		switch (_backgroundTheme) {
		case BackgroundManager.BackgroundTheme.Forest:
			for (int i = 0; i < _backgroundTile.Count; i++) {
				_backgroundTile [i].transform.position = new Vector3 (-15.0f, -12, -20f + 30 * i);
			}
			break;
		case BackgroundManager.BackgroundTheme.InstantDungeonLava:
			for (int i = 0; i < _backgroundTile.Count; i++) {
				_backgroundTile [i].transform.position = new Vector3 (-15.5f, -12, -20f + 60 * i);
			}
			break;
		}
	}

	/// <summary>
	/// Places every tile 30 apart, starting 20 units behind the player, whatever the theme.
	/// </summary>
	public void RepositionBackgroundTile()
	{
		Vector3 playerPos = PlayerController._sharedInstance.transform.position;

		for (int i = 0; i < _backgroundTile.Count; i++) {
			_backgroundTile [i].transform.position = new Vector3 (-15.0f, -12f, playerPos.z - 20f + 30 * i);
		}
	}

	void Update()
	{
		if (_backgroundTile.Count > 0) {
			// A tile counts as passed once its z is more than 50 units behind the player.
			if (_backgroundTile [0].position.z < PlayerController._sharedInstance.transform.position.z - 50) {
				Transform t = _backgroundTile [0];
				_backgroundTile.Remove (t);
				switch (_backgroundTheme) {
				case BackgroundTheme.Forest:
				case BackgroundTheme.TimeTrial:
					// The removed tile goes 30 units beyond the last one, keeping the spacing set
					// at creation.
					t.position = _backgroundTile [_backgroundTile.Count - 1].position + new Vector3 (0f, 0, 30f);
					break;
				case BackgroundTheme.InstantDungeonLava:
					// Once the farthest lava tile is already past z 200, the front tile is put
					// back and nothing moves, so the strip stops extending near the end piece
					// placed at z 250.
					if (_backgroundTile [_backgroundTile.Count - 1].position.z > 200f) {
						_backgroundTile.Insert(0, t);
						return;
					}
					t.position = _backgroundTile [_backgroundTile.Count - 1].position + new Vector3 (0f, 0, 60f);
					break;
				}

				// Appending keeps the list ordered, so the next frame again checks the nearest
				// tile.
				_backgroundTile.Add (t);
			}
		}
	}

	void OnDestroy()
	{
		_sharedInstance = null;
	}
}
