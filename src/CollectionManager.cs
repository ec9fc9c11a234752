/*
 * Shows each collection as one line, "type amount/total", with " done" added once it is disabled:
 * Type 7, Ammount 1, Total 2, Enabled false gives "7 1/2 done".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using gameProtobuf;

public class CollectionManager : MonoBehaviour
{
    public Text CollectionText;

    public void SetCollectionContent(List<Collection> collections)
    {
        List<string> lines = new List<string>();
        foreach (Collection col in collections)
        {
            lines.Add(col.Type + " " + col.Ammount + "/" + col.Total + (col.Enabled ? "" : " done"));
        }
        CollectionText.text = string.Join("\n", lines);
    }
}
