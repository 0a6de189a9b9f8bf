using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public class TurnOffUICheck : MonoBehaviour
{
    private bool isDisabled;
    private bool buttonIsDown;
    [SerializeField]
    LayerMask everything;
    [SerializeField]
    LayerMask everythingButUI;

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(gameObject);
            
    }

    // Update is called once per frame
    void Update()
    {
        // buttonIsDown latches after one toggle so holding the three keys does not flip the mask
        // every frame; releasing any one of them rearms it.
        if(Input.GetKey(KeyCode.F) && Input.GetKey(KeyCode.U) && Input.GetKey(KeyCode.I) && buttonIsDown == false){
            ToggleUI();
            buttonIsDown = true;
        }

        if(Input.GetKeyUp(KeyCode.F) || Input.GetKeyUp(KeyCode.U) || Input.GetKeyUp(KeyCode.I)){
            buttonIsDown = false;
        }
    }
    void ToggleUI(){
        if(!isDisabled){
            Camera.main.cullingMask = everythingButUI;
            isDisabled = true;
        }else{
            Camera.main.cullingMask = everything;
            isDisabled = false;
        }
    }
}
