/*
 * Maps keyboard and gamepad state to game actions through static queries, switching to axis reads
 * whenever any joystick name is reported. LateUpdate restarts everything through FadeLoader in
 * three cases: Start held past three seconds, Ctrl+Space, or two minutes without gamepad input. It
 * also quits on Escape and, with a gamepad, records this frame's button states. The ...Down
 * queries then detect a press as held now but not last frame. The touch helpers track one finger
 * per screen half in static fields.
 */
using UnityEngine;
using UnityEngine.UI;


public class OldInputHandler : MonoBehaviour {
	static float deadzone = 0.2f;

	/// <summary>
	/// Index order: 0 A, 1 B, 2 X, 3 Y, 4 up, 5 down. The array is written only while a joystick is
	/// present.
	/// </summary>
	static bool[] lastFrameInputs = new bool[6];

	static int moveFinger = -1;
	static Vector2 movePoint = Vector2.zero;

	static int actionFinger = -1;
	static float actionTime = 0f;
	static int jumpThreshold = 20;
	static float holdTime = 0.5f;

	static int touchAction;
	static float touchMove;

	static int prevTA;
	static float prevTM;

	static float resetTime;

	static float idleTime = -1f;


	void Update () {
		
	}

	void LateUpdate () {
		if (Input.GetAxis ("Start") > 0f) {
			// resetTime is refreshed on every frame Start is not held, so this fires only after
			// Start has been held continuously for over three seconds. Resetting the timer
			// afterwards stops it firing every frame.
			if (Time.time - resetTime > 3f) {
				idleTime = Time.time;
				resetTime = Time.time;
				FadeLoader.RestartAll ();
			}
		} else {
			if (Input.GetAxis ("B") == 0f && Input.GetAxis ("X") == 0f && Input.GetAxis ("RightStick") == 0f
				&& Mathf.Abs (Input.GetAxis ("Horizontal")) < deadzone && Mathf.Abs (Input.GetAxis ("Vertical")) < deadzone
				&& Input.GetAxis ("A") == 0f && Input.GetAxis ("Y") == 0f) {
				// An idleTime of -1 means disarmed. The initial value and each idle restart set
				// it, and only an input re-arms it, so an untouched game does not restart every
				// two minutes.
				if (Time.time - idleTime > 120f && idleTime > -1f) {
					idleTime = -1f;
					resetTime = Time.time;
					FadeLoader.RestartAll ();
				}
			} else {
				idleTime = Time.time;
			}
			resetTime = Time.time;
		}

		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}

		if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
			if (Input.GetKeyDown(KeyCode.Space)) {
				FadeLoader.RestartAll ();
			}
		}



		// Recording in LateUpdate, after the frame's Update calls have made their queries, keeps
		// the "not held last frame" comparison one frame behind.
		if (Input.GetJoystickNames ().Length > 0) {
			lastFrameInputs [0] = Input.GetAxis ("A") > 0f;
			lastFrameInputs [1] = Input.GetAxis ("B") > 0f;
			lastFrameInputs [2] = Input.GetAxis ("X") > 0f;
			lastFrameInputs [3] = Input.GetAxis ("Y") > 0f;
			lastFrameInputs [4] = OldInputHandler.GetUp ();
			lastFrameInputs [5] = OldInputHandler.GetDown ();
		}
	}

	public static bool GetLeft () {
		if (Input.GetJoystickNames ().Length > 0) {
			return Input.GetAxis ("Horizontal") < -deadzone;
		}
		return (Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftArrow));
	}

	public static bool GetRight () {
		if (Input.GetJoystickNames ().Length > 0) {
			return Input.GetAxis ("Horizontal") > deadzone;
		}
		return (Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightArrow));
	}

	public static bool GetUp () {
		if (Input.GetJoystickNames ().Length > 0) {
			// In dialogue, a negative vertical axis counts as up; otherwise the A button counts as
			// up.
			if (PlayerStats.inDialogue) {
				return Input.GetAxis ("Vertical") < -deadzone;
			}
			return Input.GetAxis ("A") > 0f;
		}
		return (Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.UpArrow));
	}

	public static bool GetDown () {
		if (Input.GetJoystickNames ().Length > 0) {
			return Input.GetAxis ("Vertical") > deadzone;
		}
		return (Input.GetKey (KeyCode.S) || Input.GetKey (KeyCode.DownArrow));
	}

	/// <summary>
	/// Keyboard only; there is no gamepad branch here.
	/// </summary>
	public static bool GetLeftDown () {
		return (Input.GetKeyDown (KeyCode.A) || Input.GetKeyDown (KeyCode.LeftArrow));
	}

	public static bool GetRightDown () {
		return (Input.GetKeyDown (KeyCode.D) || Input.GetKeyDown (KeyCode.RightArrow));
	}

	public static bool GetUpDown () {
		if (Input.GetJoystickNames ().Length > 0) {
			if (PlayerStats.inDialogue) {
				return OldInputHandler.GetUp () && !lastFrameInputs [4];
			}
			return Input.GetAxis ("A") > 0f && !lastFrameInputs [0];
		}
		return (Input.GetKeyDown (KeyCode.W) || Input.GetKeyDown (KeyCode.UpArrow));
	}

	public static bool GetDownDown () {
		// Outside dialogue, a gamepad gets no edge-triggered down, and the keyboard check is used
		// instead.
		if (Input.GetJoystickNames ().Length > 0 && PlayerStats.inDialogue) {
			return OldInputHandler.GetDown () && !lastFrameInputs [5];
		}
		return (Input.GetKeyDown (KeyCode.S) || Input.GetKeyDown (KeyCode.DownArrow));
	}

	public static bool GetAttack () {
		return Input.GetKeyDown (KeyCode.X);
	}

	public static bool GetJump () {
		return Input.GetKeyDown (KeyCode.Z);
	}

	public static bool GetActionDown() {
		bool isAction = false;

		if (Input.GetJoystickNames().Length > 0) {
			isAction = Input.GetAxis ("B") > 0f && !lastFrameInputs [1]
				||  Input.GetAxis ("X") > 0f && !lastFrameInputs [2]
				||  Input.GetAxis ("Y") > 0f && !lastFrameInputs [3];

			if (PlayerStats.inDialogue) {
				// In dialogue, a fresh A press also counts as an action.
				isAction = isAction || Input.GetAxis ("A") > 0f && !lastFrameInputs [0];
			}
		} else {
			isAction = Input.GetKeyDown (KeyCode.Space);
		}

		return isAction;
	}


	float GetTouchMove () {
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.touches [i].position.x < Screen.width / 2f) {
				if (moveFinger > -1) {
					if (Input.touches [i].fingerId == moveFinger) {
						float inc = Screen.width / 32f;
						// The offset from where the finger landed is capped at one increment of
						// 1/32 screen width, then rounded to steps. For example, on a 1280-wide
						// screen inc is 40: an offset of 30 gives 0.75, rounded to 1, and -90
						// gives -2.25, rounded to -2.
						float move = Mathf.Min (inc, Input.touches [i].position.x - movePoint.x);
						return Mathf.Round (move / inc);
					}
				} else {
					moveFinger = Input.touches [i].fingerId;
					movePoint = Input.touches [i].position;
					return 0f;
				}
			}
		}
		// Reached when the tracked finger is no longer on the left half. Clearing the tracking
		// lets the next left-half touch become the new move finger.
		movePoint = Vector2.zero;
		moveFinger = -1;
		return 0f;
	}

	/// <summary>
	/// Returns 1 when the tracked right-half finger moves up more than jumpThreshold pixels in a
	/// frame, -1 when it moves down that much, and 2 once it is held past holdTime. Otherwise it
	/// returns 0, and a new touch only registers the finger.
	/// </summary>
	int GetTouchAction () {
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.touches [i].position.x > Screen.width / 2f) {
				if (actionFinger > -1) {
					if (Input.touches [i].fingerId == actionFinger) {
						if (Input.touches [i].deltaPosition.y > jumpThreshold) {
							return 1;
						}
						if (Input.touches [i].deltaPosition.y < -jumpThreshold) {
							return -1;
						}
						if (Time.time - actionTime > holdTime) {
							return 2;
						}
						return 0;
					}
				} else {
					actionFinger = Input.touches [i].fingerId;
					actionTime = Time.time;
					return 0;
				}
			}
		}
		actionFinger = -1;
		return 0;
	}
}
