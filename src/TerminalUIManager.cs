/*
 * Drives a cipher puzzle panel for the local player. SetContent stores the target item and its
 * index, shows the "cipher" dialog entry and keeps the "plaintext" entry in lower case. The report
 * button calls CheckAnswer, which compares the typed text without regard to case. On a match it
 * disables the item and hands it back to the player with its index. The exit button hides the
 * panel and clears the input.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class TerminalUIManager : MonoBehaviour
{
    public gameProtobuf.WorldItem gameItem;
    public int worldItemIndex;
    public Text ResultContent;
    public Button ExitBtn;
    public Button ReportBtn;
    public Text BodyText;
    public InputField InputText;
    private string plainText;
    private string pass = "[PASS]";
    private string fail = "[FAIL]";

    void Start()
    {
        ExitBtn.onClick.AddListener(() =>
        {
            CloseMenu();
        });
        ResultContent.gameObject.SetActive(false);
        ReportBtn.onClick.AddListener(() =>
        {
            CheckAnswer();
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Any call made while there is no connected local player is ignored and leaves the previous
    /// item in place.
    /// </summary>
    public void SetContent(gameProtobuf.WorldItem target, int index)
    {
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

        gameItem = target;
        worldItemIndex = index;
        // When a key appears more than once, the last entry wins. If there is no "plaintext" key,
        // plainText keeps its earlier value.
        foreach (var item in target.Dialog)
        {
            if(item.Key == "cipher")
            {
                BodyText.text = item.Value;
            }
            if(item.Key == "plaintext")
            {
                // The answer is stored in lower case, and CheckAnswer lowers the input too. For
                // example, a plaintext of "Open" and an input of "OPEN" match.
                plainText = item.Value.ToLower();
            }
        }
    }

    private void CheckAnswer()
    {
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

        // Returns early until SetContent has succeeded at least once.
        if (gameItem == null)
        {
            return;
        }
        if (InputText.text.ToLower() == plainText)
        {
            ResultContent.text = pass;
            ResultContent.color = new Color32(51, 241, 150, 255);
            gameItem.Enabled = false;
            // The change is made on the shared gameItem object and then passed to the player
            // together with the index that SetContent recorded.
            player.SetWorldItem(gameItem, worldItemIndex);
        }
        else
        {
            ResultContent.text = fail;
            ResultContent.color = new Color32(255, 148, 0, 255);
        }

        // The result text is shown for both pass and fail. CloseMenu and Reset hide it again.
        ResultContent.gameObject.SetActive(true);
    }

    private void CloseMenu()
    {
        // The result is hidden and the input is emptied as well, so the next time the panel opens
        // it starts blank.
        gameObject.SetActive(false);
        ResultContent.gameObject.SetActive(false);
        InputText.Select();
        InputText.text = "";
    }

    public void Reset() {
        ResultContent.gameObject.SetActive(false);
    }
}
