/*
 * When an object tagged Player enters, this asks the local Player to look up question item
 * ItemIndex. It needs a connection with an identity.
 */
using UnityEngine;
using Mirror;

public class QuestionTrigger : MonoBehaviour
{
    public int ItemIndex;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player") && NetworkClient.connection?.identity != null)
        {
            NetworkClient.connection.identity.GetComponent<Player>().LookUpQuestionItem(ItemIndex);
        }
    }
}
