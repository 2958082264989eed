/*
 * Switches one point light and an optional bulb mesh between night and day. Start fills missing
 * references from children and leaves the light at zero intensity; SetLightState then sets
 * intensity, enabled flag and bulb material, while SetupLight changes range and the intensity used
 * at night.
 */
using UnityEngine;

public class PointLightController : MonoBehaviour
{
    [Header("Компоненты")]
    public Light pointLight;
    public MeshRenderer bulbRenderer;
    public Material dayMaterial;
    public Material nightMaterial;

    [Header("Настройки")]
    public float lightIntensity = 2f;
    public Color lightColor = Color.yellow;

    void Start()
    {
        if (pointLight == null)
        {
            pointLight = GetComponentInChildren<Light>();
        }

        if (bulbRenderer == null)
        {
            // Ищем рендерер среди дочерних объектов
            MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
            foreach (var renderer in renderers)
            {
                // Case-insensitive name match; the first child renderer whose name contains bulb
                // or lamp is used.
                if (renderer.gameObject.name.ToLower().Contains("bulb") || 
                    renderer.gameObject.name.ToLower().Contains("lamp"))
                {
                    bulbRenderer = renderer;
                    break;
                }
            }
        }

        // Настраиваем начальное состояние
        if (pointLight != null)
        {
            pointLight.type = LightType.Point;
            pointLight.color = lightColor;
            pointLight.intensity = 0; // Изначально выключен
            pointLight.range = 10f;
        }
    }

    public void SetLightState(bool isNight)
    {
        if (pointLight != null)
        {
            pointLight.intensity = isNight ? lightIntensity : 0;
            pointLight.enabled = isNight;
        }

        // The material swap needs all three references; if any is missing only the light changes.
        if (bulbRenderer != null && dayMaterial != null && nightMaterial != null)
        {
            bulbRenderer.material = isNight ? nightMaterial : dayMaterial;
        }
    }

    // Метод для настройки параметров света
    public void SetupLight(float range, float intensity)
    {
        if (pointLight != null)
        {
            pointLight.range = range;
            // Stored so a later SetLightState(true) uses it; the enabled flag is untouched, so a
            // disabled light stays dark.
            lightIntensity = intensity;
            pointLight.intensity = intensity;
        }
    }
}
