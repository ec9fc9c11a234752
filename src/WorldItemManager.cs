/*
 * Keeps, across scene loads, a list of item placements for each scene, for the local player only.
 * Before a scene is left, SaveChildren records everything under the "InstanceWorldItems" object
 * and hides it. On the next sceneLoaded, LoadCurrentScene creates each stored item whose scene
 * name fits the active scene and puts it back under that parent. AddItem adds a placement taken
 * from the kind's prefab defaults, and ClearItems empties the list. Each public change is ignored
 * unless a local player exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

public class WorldItemManager : MonoBehaviour
{
    public static WorldItemManager Instance;

    public GameObject prefabWifiObject;
    public GameObject prefabUsbObject;
    public GameObject prefabBadgeObject;
    public GameObject prefabCloudObject;
    public GameObject prefabPhoneObject;
    public GameObject prefabPwdObject;
    public GameObject prefabQuestObject;
    public GameObject prefabPhoneTriggerObject;
    /// <summary>
    /// Maps an item kind number to its prefab. It is built in Start from the assigned prefab
    /// fields, and lookups use the first entry that matches.
    /// </summary>
    public PrefabMap[] prefabMapping;
    /// <summary>
    /// The saved placements for all scenes, each tagged with its scene name.
    /// </summary>
    public List<WorldItemState> worldItemStates = new List<WorldItemState>();
    /// <summary>
    /// One saved placement. index and isWorldItem are copied back onto the WorldItem when the item
    /// is created again.
    /// </summary>
    [System.Serializable]
    public struct WorldItemState
    {
        public int Kind;
        public string Scene;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale;
        public int index;
        public bool isWorldItem;
        public WorldItemState(int k, string s, Vector3 p, Quaternion r, Vector3 l, int i, bool wi)
        {
            Kind = k;
            Scene = s;
            position = p;
            rotation = r;
            localScale = l;
            index = i;
            isWorldItem = wi;
        }
    }
    public struct PrefabMap
    {
        public int Kind;
        public GameObject Prefab;
        public float sizeX;
        public float sizeY;
        public float scale;
        public PrefabMap(int k, GameObject p, float x, float y, float s)
        {
            Kind = k;
            Prefab = p;
            sizeX = x;
            sizeY = y ;
            scale = s;
        }
    }
    

    void Start()
    {
        if(Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        } else if(Instance != this) {
            Destroy(gameObject);
        }
        // The table is filled in Start, after the serialized prefab fields are assigned. Kinds 12
        // and 4 share the phone trigger prefab.
        prefabMapping = new[]
        {
            new PrefabMap(1, prefabUsbObject, 20, 40, 0.4F),
            new PrefabMap(2, prefabCloudObject, 40, 24, 0.4F),
            new PrefabMap(3, prefabWifiObject, 35, 40, 0.2F),
            new PrefabMap(7, prefabPwdObject, 35, 40, 0.2F),
            new PrefabMap(16, prefabBadgeObject, 40, 40, 0.2F),
            new PrefabMap(17, prefabPhoneObject, 25, 40, 0.2F),
            new PrefabMap(10, prefabQuestObject, 25, 40, 1F),
            new PrefabMap(12, prefabPhoneTriggerObject, 25, 40, 1F),
            new PrefabMap(4, prefabPhoneTriggerObject, 25, 40, 1F)
        };
    }
    void OnEnable() {
        SceneManager.sceneLoaded += WorldItemOnSceneLoaded;
    }
    void OnDisable() {
        SceneManager.sceneLoaded -= WorldItemOnSceneLoaded;
    }
    /// <summary>
    /// Reloading is left to the local player's client, so other instances of the handler do
    /// nothing.
    /// </summary>
    void WorldItemOnSceneLoaded(Scene scene, LoadSceneMode mode) {
        // do not update if not the client user
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        if (player == null)
        {
            return;
        }
        if (!player.isLocalPlayer) {
            return;
        }
        LoadCurrentScene();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void ClearCurrentScene()
    {
        // clear the current scene from our state
        string activeScene = SceneManager.GetActiveScene().name;
        // The list is walked from the end so that RemoveAt does not shift items that have not been
        // visited yet.
        for(int i = worldItemStates.Count - 1; i >= 0; i--) {
            // Matching uses Contains. For example, a state saved as "Office" is removed when the
            // active scene is "Office2".
            if(activeScene.Contains(worldItemStates[i].Scene)) {
                worldItemStates.RemoveAt(i);
            }
        }

    }

    PrefabMap LookupPrefabMap(int Kind)
    {
        // If no kind matches, the result is a default map with Kind 0 and a null Prefab.
        PrefabMap returnMap = new PrefabMap();
        foreach (var item in prefabMapping)
        {
            if(item.Kind == Kind)
            {
                returnMap = item;
                break;
            }
        }
        return returnMap; 
    }
    /// <summary>
    /// Returns null for an unknown kind, and LoadCurrentScene then skips that state.
    /// </summary>
    GameObject LookupPrefab(int Kind)
    {
        GameObject returnGo = null;
        foreach (var item in prefabMapping)
        {
            if (item.Kind == Kind)
            {
                returnGo = item.Prefab;
                break;
            }
        }
        return returnGo;
    }
    void LoadCurrentScene()
    {
        // do not update if not the client user
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        if (player == null)
        {
            return;
        }
        if (!player.isLocalPlayer) {
            return;
        }
        string activeScene = SceneManager.GetActiveScene().name;
        for (int i = 0; i < worldItemStates.Count; i++)
        {
            // The same Contains rule as ClearCurrentScene, so a state saved under a shorter name
            // can appear in a scene whose name contains it.
            if (activeScene.Contains(worldItemStates[i].Scene))
            {
                // some items are not in the same scene as their origin
                WorldItemState state = worldItemStates[i];
                // List items are struct copies, so the changed copy has to be written back. After
                // this the state is tied to the exact active scene name.
                state.Scene = activeScene;
                worldItemStates[i] = state;
                GameObject prefab = LookupPrefab(worldItemStates[i].Kind);
                if (prefab != null)
                {
                    GameObject go = Instantiate(prefab, worldItemStates[i].position, worldItemStates[i].rotation);
                    go.transform.localScale = worldItemStates[i].localScale;
                    WorldItem wi = go.GetComponent<WorldItem>();
                    if(wi != null) {
                        wi.ItemIndex = state.index;
                        wi.isWorldItem = state.isWorldItem;
                    }
                    // if phone trigger (or phone) get set the value so it can remove itself
                    if(state.Kind == 12 || state.Kind == 4) {
                        go.GetComponent<PhoneTrigger>().ItemIndex = state.index;
                        wi.ItemKind = state.Kind;
                    }
                    else if(wi.ItemKind == 10){
                        go.GetComponent<QuestionTrigger>().ItemIndex = state.index;
                    }

                    // Setup hierarchy
                    GameObject instanceObj = GameObject.FindWithTag("InstanceWorldItems");
                    if (instanceObj != null)
                    {
                        // Placing the new item under this parent is what lets the next
                        // SaveChildren find and record it.
                        go.transform.parent = instanceObj.transform;
                    }
                }
            }
        }
    }
    public void SaveChildren()
    {
        // do not update if not the client user
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        if (player == null)
        {
            return;
        }
        if (!player.isLocalPlayer) {
            return;
        }
        GameObject instanceObj = GameObject.FindWithTag("InstanceWorldItems");
        if(instanceObj == null) { 
            return; 
        }

        // each time we save children, we should be unloading this scene. Let's clear it out before adding the new state
        string currentScene = SceneManager.GetActiveScene().name;
        // The active scene's old states are cleared first, so saving again replaces them instead
        // of adding copies.
        ClearCurrentScene();
        // The array also holds instanceObj's own transform, so the parent is deactivated along
        // with every child.
        Transform[] objs = instanceObj.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in objs)
        {
            WorldItem wi = child.gameObject.GetComponent<WorldItem>();
            if(wi != null)
            {
                // Get the object type here
                worldItemStates.Add(new WorldItemState(wi.ItemKind, currentScene, child.position, child.rotation, child.localScale, wi.ItemIndex, wi.isWorldItem));
                // Only world items also report their index, scene and position to the player.
                if (wi.isWorldItem)
                {
                    player.UpdateWorldItemByIndex(wi.ItemIndex, currentScene, child.position);
                }
            }
            child.gameObject.SetActive(false);
        }
    }
    public void AddItem(int type, string scene, Vector3 position, int index)
    {
        // do not update if not the client user
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        if (player == null)
        {
            return;
        }
        if (!player.isLocalPlayer) {
            return;
        }

        Debug.Log("WORLDITEMMANAGER ADDTIEM " + index);
        PrefabMap prefabMap = LookupPrefabMap(type);
        // A new placement uses the prefab's own rotation and scale, and is always marked as a
        // world item.
        worldItemStates.Add(new WorldItemState(type, scene, position, prefabMap.Prefab.transform.rotation, prefabMap.Prefab.transform.localScale, index, true));
    }
    public void ClearItems() {
        // do not update if not the client user
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        if (player == null)
        {
            return;
        }
        if (!player.isLocalPlayer) {
            return;
        }
        worldItemStates.Clear();
    }
}
