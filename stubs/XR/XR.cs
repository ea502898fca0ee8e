// Stand-in for the XR packages: XR Core Utils (XROrigin), the XR Interaction Toolkit (hover of simple
// interactables by ray interactors, teleportation areas, gravity, UI input module) and the Input System's TrackedPoseDriver.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Interaction.Toolkit.Interactables;
using UnityEngine.XR.Interaction.Toolkit.Interactors;

namespace Unity.XR.CoreUtils
{
    public class XROrigin : MonoBehaviour
    {
        public Camera Camera;
        public GameObject CameraFloorOffsetObject;
        public float CameraYOffset = 1.1176f;
        [SerializeField] GameObject m_OriginBaseGameObject;

        public GameObject Origin { get => m_OriginBaseGameObject ? m_OriginBaseGameObject : gameObject; set => m_OriginBaseGameObject = value; }

        /// <summary>Headless there is no floor tracking: the camera offset is raised by CameraYOffset, as in device mode.</summary>
        void Start()
        {
            if (!CameraFloorOffsetObject) return;
            Transform offset = CameraFloorOffsetObject.transform;
            offset.localPosition = new Vector3(offset.localPosition.x, CameraYOffset, offset.localPosition.z);
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    [Serializable]
    public struct InteractionLayerMask
    {
        /// <summary>
        /// Only the conversion from int is offered here; the toolkit's mask also converts back to
        /// int implicitly.
        /// </summary>
        [SerializeField] int m_Bits;
        public int value { get => m_Bits; set => m_Bits = value; }
        public static implicit operator InteractionLayerMask(int bits) => new InteractionLayerMask { m_Bits = bits };
    }

    public class HoverEnterEventArgs
    {
        public IXRHoverInteractor interactorObject { get; set; }
        public IXRHoverInteractable interactableObject { get; set; }
    }

    public class HoverExitEventArgs
    {
        public IXRHoverInteractor interactorObject { get; set; }
        public IXRHoverInteractable interactableObject { get; set; }
        public bool isCanceled { get; set; }
    }

    [Serializable] public sealed class HoverEnterEvent : UnityEvent<HoverEnterEventArgs> { }
    [Serializable] public sealed class HoverExitEvent : UnityEvent<HoverExitEventArgs> { }
}

namespace UnityEngine.XR.Interaction.Toolkit.Interactables
{
    public interface IXRHoverInteractable
    {
        Transform transform { get; }
    }

    /// <summary>
    /// Only hover is imitated here; the toolkit's simple interactable also raises select and
    /// activate events.
    /// </summary>
    public class XRSimpleInteractable : MonoBehaviour, IXRHoverInteractable
    {
        static readonly List<XRSimpleInteractable> registered = new List<XRSimpleInteractable>();

        public List<Collider> colliders = new List<Collider>();
        public InteractionLayerMask interactionLayers = 1;
        public HoverEnterEvent hoverEntered = new HoverEnterEvent();
        public HoverExitEvent hoverExited = new HoverExitEvent();
        [NonSerialized] internal readonly List<XRBaseInteractor> hoveringInteractors = new List<XRBaseInteractor>();

        void OnEnable() => registered.Add(this);

        void OnDisable()
        {
            registered.Remove(this);
            foreach (XRBaseInteractor interactor in hoveringInteractors.ToArray()) interactor.SetHover(null, true);
        }

        /// <summary>The enabled interactable a collider belongs to: the one listing it, else one with no list on its object or a parent.</summary>
        internal static XRSimpleInteractable Of(Collider collider)
        {
            foreach (XRSimpleInteractable i in registered)
                if (i.colliders.Contains(collider)) return i;
            for (Transform t = collider.transform; t != null; t = t.parent)
                foreach (XRSimpleInteractable i in t.GetComponents<XRSimpleInteractable>())
                    if (i.colliders.Count == 0 && registered.Contains(i)) return i;
            return null;
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Interactors
{
    public interface IXRHoverInteractor
    {
    }

    public abstract class XRBaseInteractor : MonoBehaviour, IXRHoverInteractor
    {
        public InteractionLayerMask interactionLayers = -1;
        public HoverEnterEvent hoverEntered = new HoverEnterEvent();
        public HoverExitEvent hoverExited = new HoverExitEvent();
        [NonSerialized] readonly List<IXRHoverInteractable> hovered = new List<IXRHoverInteractable>();

        /// <summary>The collider this interactor points at this frame, if any.</summary>
        internal abstract Collider PointedCollider();

        internal override void EngineFrame()
        {
            if (!enabled) return;
            Collider pointed = PointedCollider();
            XRSimpleInteractable target = pointed != null ? XRSimpleInteractable.Of(pointed) : null;
            if (target != null && (target.interactionLayers.value & interactionLayers.value) == 0) target = null;
            SetHover(target, false);
        }

        void OnDisable() => SetHover(null, true);

        internal void SetHover(XRSimpleInteractable target, bool canceled)
        {
            var old = hovered.Count > 0 ? (XRSimpleInteractable)hovered[0] : null;
            if (ReferenceEquals(old, target)) return;
            if (old is not null)
            {
                hovered.Clear();
                old.hoveringInteractors.Remove(this);
                var exit = new HoverExitEventArgs { interactorObject = this, interactableObject = old, isCanceled = canceled };
                Engine.Guard(() => hoverExited.Invoke(exit));
                Engine.Guard(() => old.hoverExited.Invoke(exit));
            }
            if (target is null) return;
            hovered.Add(target);
            target.hoveringInteractors.Add(this);
            var enter = new HoverEnterEventArgs { interactorObject = this, interactableObject = target };
            Engine.Guard(() => hoverEntered.Invoke(enter));
            Engine.Guard(() => target.hoverEntered.Invoke(enter));
        }
    }

    public class XRRayInteractor : XRBaseInteractor
    {
        public float maxRaycastDistance = 30f;
        public LayerMask raycastMask = -1;

        internal override Collider PointedCollider()
            => Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, maxRaycastDistance, raycastMask) ? hit.collider : null;
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Inputs
{
    public class XRInputModalityManager : MonoBehaviour
    {
        public GameObject leftController;
        public GameObject rightController;

        /// <summary>Headless both motion controllers count as tracked, so enabling the manager shows them.</summary>
        void OnEnable()
        {
            if (leftController) leftController.SetActive(true);
            if (rightController) rightController.SetActive(true);
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation
{
    /// <summary>
    /// This stub holds only its collider list and never moves anything; the toolkit's area
    /// teleports the rig when a selection on it ends.
    /// </summary>
    public class TeleportationArea : MonoBehaviour
    {
        public List<Collider> colliders = new List<Collider>();
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Locomotion.Gravity
{
    public class GravityProvider : MonoBehaviour
    {
        public bool useGravity = true;
        public float terminalVelocity = 90f;
        [NonSerialized] float fallSpeed;

        /// <summary>Each frame while enabled the XR origin's CharacterController falls under gravity until grounded.</summary>
        internal override void EngineFrame()
        {
            if (!enabled || !useGravity) return;
            var origin = GetComponentInParent<Unity.XR.CoreUtils.XROrigin>();
            if (!origin) origin = FindAnyObjectByType<Unity.XR.CoreUtils.XROrigin>();
            CharacterController body = origin ? origin.Origin.GetComponent<CharacterController>() : null;
            if (body == null || !body.enabled || Time.deltaTime <= 0f) return;
            float g = Physics.gravity.magnitude;
            fallSpeed = body.isGrounded ? g * Time.deltaTime : Mathf.Min(fallSpeed + g * Time.deltaTime, terminalVelocity);
            body.Move(Vector3.down * (fallSpeed * Time.deltaTime));
        }
    }
}

namespace UnityEngine.XR.Interaction.Toolkit.Samples.StarterAssets
{
    /// <summary>Holds the controller's locomotion input setup; headless it only holds enabled.</summary>
    public class ControllerInputActionManager : MonoBehaviour { }
}

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    /// <summary>Routes XR pointers to the UI; headless the commands drive the UI, so it only holds enabled.</summary>
    public class XRUIInputModule : UnityEngine.EventSystems.BaseInputModule { }
}

namespace UnityEngine.InputSystem.XR
{
    /// <summary>Drives its transform from a tracked device; with no headset it only holds enabled.</summary>
    public class TrackedPoseDriver : MonoBehaviour { }
}
