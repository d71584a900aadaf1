/*
 * Holds lighting, fog, skybox and ambient settings for each background theme as an array that can
 * be edited in the inspector; this class only stores them.
 */
using UnityEngine;

// 테마별 환경 조명 설정 (BackgroundTheme 순서: Forest, InstantDungeonLava, TimeTrial)
public class EnvironmentManager : MonoBehaviour
{
    [System.Serializable]
    public class ThemeEnvironment
    {
        public Material _skyboxMaterial;
        /// <summary>
        /// The field values here are defaults that apply when a new element is created in the
        /// inspector.
        /// </summary>
        public Color _fogColor = new Color(0.6f, 0.75f, 0.8f);
        public float _startDistance = 40f;
        public float _endDistance = 120f;
        public float _directionalLightIntensity = 1f;
        public Color _directionalLightColor = Color.white;
        /// <summary>
        /// Euler angles in degrees for the directional light.
        /// </summary>
        public Vector3 _directionalLightRotation = new Vector3(50f, -30f, 0f);
        public Color _ambientSkyColor = new Color(0.7f, 0.8f, 0.9f);
        public Color _ambientEquatorColor = new Color(0.5f, 0.5f, 0.5f);
        public Color _ambientGroundColor = new Color(0.3f, 0.3f, 0.3f);
        public float _ambientIntensity = 1f;
    }

    public ThemeEnvironment[] _themeEnv;
}
