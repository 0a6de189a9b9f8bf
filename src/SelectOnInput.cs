using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectOnInput : MonoBehaviour
{
    [SerializeField] public EventSystem myEventSystem;
    [SerializeField] private GameObject selectedObject;
    bool ifMenuActive;
    /// <summary>
    /// While selectedObject is active, this starts a new coroutine every frame, so the first button
    /// is selected again each frame.
    /// </summary>
    private void Update()
    {
        //to see if panel is active
        if(selectedObject.active == true)
        {
            ifMenuActive = true;
        }
        
        if(ifMenuActive == true)
        {
            StartCoroutine(highlightBtn());
            ifMenuActive = false;
        }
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
