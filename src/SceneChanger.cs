/*
 * Saves WorldItemManager's children, then loads the named scene, then hands the spawn point to any
 * SpawnEvent subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{
    public event Action<Vector3> SpawnEvent;

    public void ChangeScene(string sceneName, Vector3 spawnPoint)
    {
        WorldItemManager.Instance.SaveChildren();
        SceneManager.LoadScene(sceneName);
        SpawnEvent?.Invoke(spawnPoint);
    }
}
