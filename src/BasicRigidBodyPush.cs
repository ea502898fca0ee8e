using UnityEngine;

/// <summary>
/// While canPush is set, pushes non-kinematic rigidbodies on pushLayers sideways when the character
/// controller touches them.
/// </summary>
public class BasicRigidBodyPush : MonoBehaviour
{
	public LayerMask pushLayers;
	[Range(0.5f, 5f)] public float strength = 1.1f;
	public bool canPush;

	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Only push if forced to
		if (canPush) PushRigidBodies(hit);
	}

	private void PushRigidBodies(ControllerColliderHit hit)
	{
		// https://docs.unity3d.com/ScriptReference/CharacterController.OnControllerColliderHit.html

		// make sure we hit a non kinematic rigidbody
		Rigidbody body = hit.collider.attachedRigidbody;
		if (body == null || body.isKinematic) return;

		// make sure we only push desired layer(s)
		var bodyLayerMask = 1 << body.gameObject.layer;
		if ((bodyLayerMask & pushLayers.value) == 0) return;

		// Do not push objects below us
		if (hit.moveDirection.y < -0.3f)
			return;

		// If you know how fast your character is trying to move,
		// then you can also multiply the push velocity by that.

		// Calculate push direction from move direction,
		// we only push objects to the sides never up and down
		Vector3 pushDir = new Vector3(hit.moveDirection.x, 0f, hit.moveDirection.z);

		// Apply the push
		body.AddForce(pushDir * strength, ForceMode.Impulse);
	}
}
