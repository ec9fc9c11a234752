/*
 * Shows a phone item's "message" entry. Answering clears the item's Enabled flag, passes the item
 * with its index to Player.SetWorldItem and closes the menu. DisplayDialog opens the menu with the
 * done panel instead, and the buttons work once Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class PhoneUIManager : MonoBehaviour
{
    public gameProtobuf.WorldItem gameItem;
    public int worldItemIndex;
    public Text MessageText;
    public Button AnswerBtn;
    public GameObject DialogPanel;
    public Button ExitBtn;

    void Start()
    {
        AnswerBtn.onClick.AddListener(() =>
        {
            TakeCall();
        });
        ExitBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void SetContent(gameProtobuf.WorldItem target, int index)
    {
        gameItem = target;
        worldItemIndex = index;
        // A missing "message" entry leaves message null, which clears the text instead of
        // throwing.
        target.Dialog.TryGetValue("message", out string message);
        MessageText.text = message;
        DialogPanel.SetActive(false);
    }

    public void OpenMenu()
    {
        gameObject.SetActive(true);
    }

    public void DisplayDialog()
    {
        DialogPanel.SetActive(true);
        gameObject.SetActive(true);
    }

    private void TakeCall()
    {
        // The call is ignored before SetContent, or without a local player.
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null || gameItem == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        gameItem.Enabled = false;
        player.SetWorldItem(gameItem, worldItemIndex);
        gameObject.SetActive(false);
    }
}
