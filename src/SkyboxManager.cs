/*
 * Assigns the Skybox material on Awake with rotation 0, then spins it each frame to Time.time ×
 * RotationPerSecond degrees.
 */
using UnityEngine;

public class SkyboxManager : MonoBehaviour
{
    public float RotationPerSecond = 1f;
    public Material Skybox;
    protected void Update()
    {
        RenderSettings.skybox.SetFloat("_Rotation", Time.time * RotationPerSecond);
    }

    public void Awake()
    {
        RenderSettings.skybox = Skybox;
        RenderSettings.skybox.SetFloat("_Rotation", 0f);
    }
}
