using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectOnInput : MonoBehaviour
{
    [SerializeField] public EventSystem myEventSystem;
    [SerializeField] private GameObject selectedObject;
    bool wasMenuActive;
    /// <summary>
    /// When selectedObject becomes active, this starts the coroutine once, so the first button is
    /// selected and the player can then move on from it.
    /// </summary>
    private void Update()
    {
        //to see if panel has just become active
        if(selectedObject.active == true && wasMenuActive == false)
        {
            StartCoroutine(highlightBtn());
        }
        wasMenuActive = selectedObject.active;
    }

    /// <summary>
    /// Clearing the selection and waiting one frame makes the event system select and highlight the
    /// first button again.
    /// </summary>
    IEnumerator highlightBtn()
    {
        myEventSystem.SetSelectedGameObject(null);

        yield return null;

        myEventSystem.SetSelectedGameObject(myEventSystem.firstSelectedGameObject);
    }
}
