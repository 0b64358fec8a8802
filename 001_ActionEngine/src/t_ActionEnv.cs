/*
 * Pressing F5 restarts the unlock test coroutine on the object named "unlock". The object is
 * looked up on every press.
 */
using UnityEngine;

public class t_ActionEnv : MonoBehaviour
{
    void Awake()
    {
    }
	
    void Update()
    {
        if (EvledorInput.GetKeyDown(KeyCode.F5)) {
            StartCoroutine(GameObject.Find("unlock").GetComponent<t_UnlockAction>().Start());
        }
    }
}
