/*
 * Shows a question item and checks answers. SetContent stores the "answer" entry and resets the
 * input, the result and the done panel. Each submit shows [PASS] or [FAIL], and a pass clears the
 * item's Enabled flag and passes the item with its index to Player.SetWorldItem.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class QuestionUIManager : MonoBehaviour
{
    public gameProtobuf.WorldItem gameItem;
    public int worldItemIndex;
    public Text QuestionText;
    public InputField AnswerInput;
    public Button AnswerBtn;
    public Text ResultContent;
    public GameObject DialogPanel;
    public Button ExitBtn;
    private string answer;

    void Start()
    {
        AnswerBtn.onClick.AddListener(() =>
        {
            CheckAnswer();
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
        QuestionText.text = target.Question;
        // With no "answer" entry, answer stays null and every attempt fails.
        target.Dialog.TryGetValue("answer", out answer);
        AnswerInput.text = "";
        ResultContent.gameObject.SetActive(false);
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

    private void CheckAnswer()
    {
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null || gameItem == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        // The match ignores case, so "Phishing" matches "phishing", but surrounding spaces still
        // count.
        if (answer != null && AnswerInput.text.ToLower() == answer.ToLower())
        {
            ResultContent.text = "[PASS]";
            gameItem.Enabled = false;
            player.SetWorldItem(gameItem, worldItemIndex);
        }
        else
        {
            ResultContent.text = "[FAIL]";
        }
        // The result shows after every attempt, and SetContent hides it again.
        ResultContent.gameObject.SetActive(true);
    }
}
