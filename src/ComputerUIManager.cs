/*
 * Holds the login and email items last set, each with its index, and acts on them from button
 * clicks wired in Start. A password typed exactly as the login item's "password" entry, or any
 * email report, clears the item's Enabled flag and passes the item with its index to
 * Player.SetWorldItem. Crypto items open the terminal instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class ComputerUIManager : MonoBehaviour
{
    public TerminalUIManager Terminal;
    public Text PasswordText;
    public Text LoginText;
    public InputField PasswordInput;
    public Button LoginBtn;
    public Text EmailText;
    public Button ReportBtn;
    private gameProtobuf.WorldItem loginItem;
    private int loginIndex;
    private gameProtobuf.WorldItem emailItem;
    private int emailIndex;

    void Start()
    {
        LoginBtn.onClick.AddListener(() =>
        {
            CheckPassword();
        });
        ReportBtn.onClick.AddListener(() =>
        {
            ReportEmail();
        });
    }

    public void SetGenericContent(List<string> passwords)
    {
        PasswordText.text = "Passwords: " + string.Join(", ", passwords);
    }

    public void SetLoginContent(gameProtobuf.WorldItem item, int index)
    {
        loginItem = item;
        loginIndex = index;
        LoginText.text = "Login: " + item.Name;
    }

    public void SetEmailContent(gameProtobuf.WorldItem item, int index)
    {
        emailItem = item;
        emailIndex = index;
        // Unlike PhoneUIManager's TryGetValue, indexing throws KeyNotFoundException when the item
        // has no "body" entry.
        EmailText.text = item.Dialog["body"];
    }

    public void SetCryptoContent(gameProtobuf.WorldItem item, int index)
    {
        Terminal.gameObject.SetActive(true);
        Terminal.SetContent(item, index);
    }

    private void CheckPassword()
    {
        // The click is ignored with no local player, or before SetLoginContent has set an item.
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null || loginItem == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        // The comparison is exact and case-sensitive, unlike the question check, and a missing
        // "password" entry throws.
        if (PasswordInput.text == loginItem.Dialog["password"])
        {
            LoginText.text = "[PASS]";
            loginItem.Enabled = false;
            player.SetWorldItem(loginItem, loginIndex);
        }
        else
        {
            LoginText.text = "[FAIL]";
        }
    }

    private void ReportEmail()
    {
        if (NetworkClient.connection == null || NetworkClient.connection.identity == null || emailItem == null)
        {
            return;
        }
        Player player = NetworkClient.connection.identity.GetComponent<Player>();
        EmailText.text = "Reported: " + emailItem.Name;
        emailItem.Enabled = false;
        // A report needs no check: any reported email counts as done.
        player.SetWorldItem(emailItem, emailIndex);
    }
}
