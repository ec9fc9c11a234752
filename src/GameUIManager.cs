/*
 * Only holds references to the inventory, question, phone and hackatron menus.
 */
using UnityEngine;

public class GameUIManager : MonoBehaviour
{
    public GameObject InventoryMenu;
    public QuestionUIManager QuestionBox;
    public PhoneUIManager PhoneMenu;
    public GameObject HackatronMenu;
}
