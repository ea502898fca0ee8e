/*
 * Shows the teleport interactor only while the chosen trigger action is held. It hides the
 * interactor during GM init or pause, or while that hand's tree index is 0 or above.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class TeleportRayOnTrigger : MonoBehaviour
{
    public GameManager GM;
    public enum TriggerSide { TriggerLeft, TriggerRight }
    public TriggerSide triggerSide;

    [Header("Teleport")]
    public InputActionReference triggerTeleport;
    public GameObject teleportInteractor;

    void OnEnable()
    {
        // The action is enabled here and disabled in OnDisable, and the interactor starts hidden.
        triggerTeleport.action.Enable();
        teleportInteractor.SetActive(false);
    }

    void OnDisable()
    {
        triggerTeleport.action.Disable();
    }

    void Update()
    {
        if (GM.isInit || GM.isPause || ((triggerSide == TriggerSide.TriggerLeft && GM.treePointedLeft >= 0) || (triggerSide == TriggerSide.TriggerRight && GM.treePointedRight >= 0)))
        {
            teleportInteractor.SetActive(false);
            return;
        }

        teleportInteractor.SetActive(triggerTeleport.action.IsPressed());
    }
}
