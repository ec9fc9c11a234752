using System.Collections.Generic;
using UnityEngine;

public class ZoneItem : MonoBehaviour
{
    public string ZoneLabel;
    public List<GameObject> ZoneChildren = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }
}
