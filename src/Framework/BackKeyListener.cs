/*
 * Sends the back-press message through the facade on the frame Escape goes down.
 */
using UnityEngine;

// the phone's back key
public class BackKeyListener : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AppFacade.Instance.SendMessageCommand(TinyMessageType.ON_BACK_PRESS);
        }
    }
}
