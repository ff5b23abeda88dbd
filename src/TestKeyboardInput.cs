/*
 * Turns W, A, S and D key state into float values sent through named events on
 * MgEvents<MgEventFloat>.instance, each run only when its lookup is not null. W and S send 1 or -1
 * to ForwardInput and both side channels, A and D send -1 or 1 to SteerInput and set one side
 * channel to 1 and the other to 0, and releasing a key sends 0. Blocks run in source order, so a
 * later block overwrites values sent earlier in the same frame.
 */
using UnityEngine;

/// <summary>
/// This is a temporary class that just defines the key inputs.
/// </summary>
public class TestKeyboardInput : MonoBehaviour
{

	void Update ()
	{
		if (Input.GetKey (KeyCode.W)) {
			if (MgEvents<MgEventFloat>.instance ["ForwardInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardInput"].Run (1);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardLeftInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardLeftInput"].Run (1);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardRightInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardRightInput"].Run (1);
			}
		}

		// This sits between the W and S blocks, so releasing W while S is held still ends the
		// frame at -1.
		if (Input.GetKeyUp (KeyCode.W) || Input.GetKeyUp (KeyCode.S)) {
			if (MgEvents<MgEventFloat>.instance ["ForwardInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardInput"].Run (0);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardLeftInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardLeftInput"].Run (0);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardRightInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardRightInput"].Run (0);
			}
		}

		if (Input.GetKey (KeyCode.S)) {
			if (MgEvents<MgEventFloat>.instance ["ForwardInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardInput"].Run (-1);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardLeftInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardLeftInput"].Run (-1);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardRightInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardRightInput"].Run (-1);
			}
		}

		// Runs after the forward blocks, so with W and A held ForwardLeftInput ends the frame at 1
		// and ForwardRightInput at 0.
		if (Input.GetKey (KeyCode.A)) {
			if (MgEvents<MgEventFloat>.instance ["SteerInput"] != null) {
				MgEvents<MgEventFloat>.instance ["SteerInput"].Run (-1);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardLeftInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardLeftInput"].Run (1);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardRightInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardRightInput"].Run (0);
			}
		}

		if (Input.GetKey (KeyCode.D)) {
			if (MgEvents<MgEventFloat>.instance ["SteerInput"] != null) {
				MgEvents<MgEventFloat>.instance ["SteerInput"].Run (1);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardLeftInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardLeftInput"].Run (0);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardRightInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardRightInput"].Run (1);
			}
		}

		// On the frame A or D is released the side channels drop to 0 even if W is held; the W
		// block sends 1 again on the next frame.
		if (Input.GetKeyUp (KeyCode.A) || Input.GetKeyUp (KeyCode.D)) {
			if (MgEvents<MgEventFloat>.instance ["SteerInput"] != null) {
				MgEvents<MgEventFloat>.instance ["SteerInput"].Run (0);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardLeftInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardLeftInput"].Run (0);
			}
			if (MgEvents<MgEventFloat>.instance ["ForwardRightInput"] != null) {
				MgEvents<MgEventFloat>.instance ["ForwardRightInput"].Run (0);
			}
		}
	}
}
