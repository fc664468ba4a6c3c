/*
 * Gives game code one way to query buttons and axes, whatever the input device. Every two seconds
 * CheckInputType uses the joystick names to decide between keyboard and a gamepad type, and raises
 * onInputChange when that changes. For gamepads, LateUpdate reads each GamepadState field through
 * reflection from the Input axis named in that device's binding table. It keeps the previous
 * snapshot beside the current one, so GetButton and GetAxis can report held, pressed and released
 * as edges between two samples. On keyboard, keys and named axes are read directly, and only the
 * axis values are kept for edge tests.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using Spine.Unity;

public class InputHandler : MonoBehaviour {
    public static InputHandler ih;

    public delegate void InputChangeDelegate();

    public InputChangeDelegate onInputChange;

    /// <summary>
    /// A snapshot of one gamepad, read and written through reflection. Each field name is a key in
    /// all three device binding tables, so a new field needs an entry in each table or UpdateStates
    /// throws.
    /// </summary>
    private class GamepadState {
        public bool A, B, X, Y, start, select, LB, RB, LT, RT, L3, R3;

        public float LSx, LSy, RSx, RSy, Dx, Dy;
    }

    /// <summary>
    /// Axis magnitudes at or below 0.2 count as rest. Buttons read as pressed only above this
    /// value.
    /// </summary>
    public static float deadzone = 0.2f;

    public enum ControlType { Xbox, PS4, PC, Switch}
    public static ControlType control { get; private set; }    

    private float checkInputPeriod = 2.0f;
    private float lastCheckTime;

    /// <summary>
    /// fieldNames[i] is the name of gamepadVals[i]. Both come from GamepadState's public fields in
    /// Start.
    /// </summary>
    private static List<string> fieldNames = new List<string> ();
    private static FieldInfo[] gamepadVals = new FieldInfo [0];

    /// <summary>
    /// Maps each field name to an Input axis name, one table per device. Every axis name must exist
    /// in the project's input settings for Input.GetAxis to find it.
    /// </summary>
    private static Dictionary<string, string> xboxBindings = new Dictionary<string, string>();
    private static Dictionary<string, string> ps4Bindings = new Dictionary<string, string>();
    private static Dictionary<string, string> switchBindings = new Dictionary<string, string>();

    private static GamepadState currentGamepad = new GamepadState();
    private static GamepadState prevGamepad = new GamepadState();

    /// <summary>
    /// Maps game buttons and axes to GamepadState field names. All gamepad types share these
    /// tables.
    /// </summary>
    private static Dictionary<Button, string> buttonBindings = new Dictionary<Button, string>();
    private static Dictionary<Axis, string> axisBindings = new Dictionary<Axis, string>();
    private static Dictionary<Button, KeyCode> keyboardButtons = new Dictionary<Button, KeyCode>();
    private static Dictionary<Axis, string> keyboardAxes = new Dictionary<Axis, string>();
    /// <summary>
    /// Keyboard axis values from the last LateUpdate. They start at 0 so the first edge test has a
    /// previous value.
    /// </summary>
    private static Dictionary<Axis, float> prevKeyboardAxes = new Dictionary<Axis, float> { { Axis.Vertical, 0 }, { Axis.Horizontal, 0 } };

    /// <summary>
    /// Touch state. moveFinger and actionFinger are -1 when no finger is tracked. jumpThreshold is
    /// a per-frame vertical move in pixels, and holdTime is in seconds.
    /// </summary>
    private static int touchAction;
    private static float touchMove;
    private static int prevTA;
    private static float prevTM;
    private static int moveFinger = -1;
    private static Vector2 movePoint = Vector2.zero;
    private static int actionFinger = -1;
    private static float actionTime = 0.0f;
    private static float resetTime;
    private static float idleTime;
    private static int jumpThreshold = 20;
    private static float holdTime = 0.5f;

    public static Transform interactPrefab;

    private static bool IsKeyboard()
    {
        return control == ControlType.PC;
    }

    private void Start () {
        control = ControlType.PC;

        // The tables are static and Dictionary.Add throws on duplicate keys, so they are filled
        // only once even if Start runs again.
        if(!xboxBindings.ContainsKey("A"))
            SetupDictionaries ();

        if (ih == null)
            ih = this;

        // Drops any listeners registered before.
        onInputChange = null;

        gamepadVals = typeof(GamepadState).GetFields ();
        for (int i = 0; i < gamepadVals.Length; i++)
            fieldNames.Add (gamepadVals [i].Name);

        // Runs before the skin is chosen, so the interact icon gets the detected control's skin,
        // for example "Action - PC" when no gamepad is found.
        CheckInputType ();

        interactPrefab = Resources.Load<Transform> ("Prefabs/Interact Icon");

        string skin = control.ToString();

        interactPrefab.GetComponent<SkeletonAnimator>().initialSkinName = "Action - " + skin;
    }

    private void SetupDictionaries() {
        xboxBindings.Add ("A", "b0");
        xboxBindings.Add ("B", "b1");
        xboxBindings.Add ("X", "b2");
        xboxBindings.Add ("Y", "b3");
        xboxBindings.Add ("start", "b7");
        xboxBindings.Add ("select", "b6");
        xboxBindings.Add ("LB", "b4");
        xboxBindings.Add ("RB", "b5");
        xboxBindings.Add ("LT", "a9");
        xboxBindings.Add ("RT", "a10");
        xboxBindings.Add ("L3", "b8");
        xboxBindings.Add ("R3", "b9");
        xboxBindings.Add ("LSx", "a1");
        xboxBindings.Add ("LSy", "a2");
        xboxBindings.Add ("RSx", "a4");
        xboxBindings.Add ("RSy", "a5");
        xboxBindings.Add ("Dx", "a6");
        xboxBindings.Add ("Dy", "a7");

        ps4Bindings.Add ("A", "b1");
        ps4Bindings.Add ("B", "b2");
        ps4Bindings.Add ("X", "b0");
        ps4Bindings.Add ("Y", "b3");
        ps4Bindings.Add ("start", "b9");
        ps4Bindings.Add ("select", "b8");
        ps4Bindings.Add ("LB", "b4");
        ps4Bindings.Add ("RB", "b5");
        ps4Bindings.Add ("LT", "b6");
        ps4Bindings.Add ("RT", "b7");
        ps4Bindings.Add ("L3", "b10");
        ps4Bindings.Add ("R3", "b11");
        ps4Bindings.Add ("LSx", "a1");
        ps4Bindings.Add ("LSy", "a2");
        ps4Bindings.Add ("RSx", "a3");
        ps4Bindings.Add ("RSy", "a6");
        ps4Bindings.Add ("Dx", "a7");
        ps4Bindings.Add ("Dy", "a8");

        switchBindings.Add("A", "b0");
        switchBindings.Add("B", "b1");
        switchBindings.Add("X", "b2");
        switchBindings.Add("Y", "b3");
        switchBindings.Add("start", "b7");
        switchBindings.Add("select", "b6");
        switchBindings.Add("LB", "b4");
        switchBindings.Add("RB", "b5");
        switchBindings.Add("LT", "b10");
        switchBindings.Add("RT", "b11");
        switchBindings.Add("L3", "b8");
        switchBindings.Add("R3", "b9");
        switchBindings.Add("LSx", "a1");
        switchBindings.Add("LSy", "a2");
        switchBindings.Add("RSx", "a4");
        switchBindings.Add("RSy", "a5");
        switchBindings.Add("Dx", "a6");
        switchBindings.Add("Dy", "a7");

        buttonBindings.Add(Button.Action, "Y");
        buttonBindings.Add (Button.Jump, "A");
        buttonBindings.Add (Button.Attack, "X");
        buttonBindings.Add(Button.Back, "B");

        axisBindings.Add (Axis.Horizontal, "LSx");
        axisBindings.Add (Axis.Vertical, "LSy");

        keyboardButtons.Add (Button.Action, KeyCode.Space);
        keyboardButtons.Add (Button.Jump, KeyCode.Z);
        keyboardButtons.Add (Button.Attack, KeyCode.X);
        keyboardButtons.Add (Button.Back, KeyCode.Z);

        keyboardAxes.Add (Axis.Horizontal, "Horizontal");
        keyboardAxes.Add (Axis.Vertical, "Vertical");
    }

    private void Update() {
        // Re-detects the device once more than two seconds have passed since the last check.
        if (Time.time - lastCheckTime > checkInputPeriod)
            CheckInputType ();
    }

    private void CheckInputType() {
        ControlType input;

        string [] controllers = Input.GetJoystickNames();

        // Only the first joystick name is checked, and an empty name counts as no controller. A
        // name containing "s4" in any case, or equal to "Wireless Controller", selects PS4, and
        // any other name selects Xbox. Switch is never chosen here.
        if (controllers.Length > 0 && controllers[0] != string.Empty) { //if there is a controller detected
            if (controllers[0].ToLower().Contains("s4") || controllers[0] == "Wireless Controller") { //is a ps4 controller
                input = ControlType.PS4;
            } else {
                input = ControlType.Xbox;
            }
        } else {
            input = ControlType.PC;
        }

        if (control != input) {
            control = input;
            // Fires the delegate on the ih instance, so listeners must subscribe there.
            if(ih.onInputChange != null)
                ih.onInputChange ();
        }

        lastCheckTime = Time.time;
    }

    /// <summary>
    /// Because sampling happens in LateUpdate, scripts read during Update the snapshot taken at the
    /// end of the previous frame.
    /// </summary>
    private void LateUpdate() {
        if (!IsKeyboard()) {
            UpdateStates ();
        } else {
            UpdateKeyboardAxes ();
        }
    }

    private void UpdateStates() {
        // Copies current into previous first, so after the loop the two hold consecutive samples.
        SetPrevious ();

        for (int i = 0; i < gamepadVals.Length; i++) {
            float value = 0;

            switch (control) {

            case ControlType.Xbox:
                // Buttons are read through Input.GetAxis as well. A bool field becomes true when
                // its value exceeds deadzone, so 0.5 on LT sets it and 0.1 does not.
                value = Input.GetAxis (xboxBindings [fieldNames [i]]);
                break;
            case ControlType.PS4:
                value = Input.GetAxis (ps4Bindings [fieldNames [i]]);
                break;

            case ControlType.Switch:
                value = Input.GetAxis (switchBindings[fieldNames[i]]);
                break;
            }

            if (gamepadVals [i].FieldType == typeof(float))
                gamepadVals [i].SetValue (currentGamepad, value);
            else
                gamepadVals [i].SetValue (currentGamepad, value > deadzone);
        }
    }

    private void SetPrevious() {
        for (int i = 0; i < gamepadVals.Length; i++) {
            gamepadVals [i].SetValue (prevGamepad, gamepadVals [i].GetValue (currentGamepad));
        }
    }

    private void UpdateKeyboardAxes() {
        // Casts 0 and 1 to Axis. These must be Horizontal and Vertical, the only keys in
        // keyboardAxes.
        for (int i = 0; i < 2; i++)
            prevKeyboardAxes [(Axis)i] = Input.GetAxis (keyboardAxes [(Axis)i]);
    }

    /// <summary>
    /// On keyboard the key is read directly. On a gamepad the bound field's last two samples are
    /// compared, so Down is true only for the snapshot where prev is false and current is true.
    /// </summary>
    public static bool GetButton (Button b, ButtonState s = ButtonState.State) {
        if (IsKeyboard ()) {
            switch (s) {
                case ButtonState.State:
                    return Input.GetKey (keyboardButtons [b]);
                case ButtonState.Up:
                    return Input.GetKeyUp (keyboardButtons [b]);
                case ButtonState.Down:
                    return Input.GetKeyDown (keyboardButtons [b]);
                default:
                    break;
            }
        } else {
            string key = buttonBindings [b];

            FieldInfo f = typeof(GamepadState).GetField (key);

            bool current = (bool)f.GetValue (currentGamepad);
            bool prev = (bool)f.GetValue (prevGamepad);

            switch (s) {
            case ButtonState.State:
                return current;
            case ButtonState.Up:
                return prev && !current;
            case ButtonState.Down:
                return current && !prev;
            default:
                break;
            }
        }

        return false;
    }

    public static float GetAxis(Axis a, AxisState s = AxisState.State) {
        if (IsKeyboard ()) {
            float value = Input.GetAxis (keyboardAxes [a]);
            switch (s) {
            case AxisState.State:
                // Positive returns 1 only when the value has crossed above deadzone since the last
                // LateUpdate. prev 0.1 and now 0.6 gives 1; now 0.6 again on the next frame gives
                // 0.
                return Mathf.Abs (value) > deadzone ? value : 0;
            case AxisState.Positive:
                return value > deadzone && prevKeyboardAxes [a] <= deadzone ? 1 : 0;
            case AxisState.Negative:
                return value < -deadzone && prevKeyboardAxes [a] >= -deadzone ? 1 : 0;
            default:
                break;
            }
        } else {
            // The vertical axis is inverted on gamepads, so Positive and Negative swap to match the
            // flipped sign.
            int invert = a == Axis.Vertical ? -1 : 1;

            if (invert < 0) {
                if (s == AxisState.Positive)
                    s = AxisState.Negative;
                else if (s == AxisState.Negative)
                    s = AxisState.Positive;
            }

            string key = axisBindings [a];
            FieldInfo f = typeof(GamepadState).GetField (key);

            float current = (float)f.GetValue (currentGamepad);
            float prev = (float)f.GetValue (prevGamepad);

            switch (s) {
            case AxisState.State:
                // If LSy reads -0.8, State returns 0.8. A Positive query, swapped to Negative
                // above, returns 1 on the frame of the crossing.
                return Mathf.Abs (current) > deadzone ? current*invert : 0;
            case AxisState.Positive:
                return current > deadzone && prev <= deadzone ? 1 : 0;
            case AxisState.Negative:
                return current < -deadzone && prev >= -deadzone ? 1 : 0;
            default:
                break;
            }
        }

        return 0;
    }

    /// <summary>
    /// Reads a GamepadState field by name, with no binding or inversion. A float field gives false.
    /// An unknown name makes IndexOf return -1, so the array access throws.
    /// </summary>
    public static bool GetButtonRaw(string input, ButtonState state = ButtonState.State) {
        FieldInfo gV = gamepadVals [fieldNames.IndexOf (input)];

        if (gV.FieldType != typeof(bool)) {
            return false;
        }

        bool current = (bool)gV.GetValue (currentGamepad);
        bool prev = (bool)gV.GetValue (prevGamepad);

        switch (state) {
        case ButtonState.State:
            return current;
        case ButtonState.Up:
            return prev && !current;
        case ButtonState.Down:
            return current && !prev;
        default:
            break;
        }

        return false;
    }

    /// <summary>
    /// Float counterpart of GetButtonRaw. State returns the raw value with no deadzone, while
    /// Positive and Negative still apply it.
    /// </summary>
    public static float GetAxisRaw(string input, AxisState state = AxisState.State) {
        FieldInfo gV = gamepadVals [fieldNames.IndexOf (input)];

        if (gV.FieldType != typeof(float))
            return 0;

        float current = (float)gV.GetValue (currentGamepad);
        float prev = (float)gV.GetValue (prevGamepad);

        switch (state) {
        case AxisState.State:
            return current;
        case AxisState.Positive:
            return current > deadzone && prev <= deadzone ? 1 : 0;
        case AxisState.Negative:
            return current < -deadzone && prev >= -deadzone ? 1 : 0;
        default:
            break;
        }

        return 0;
    }

    /// <summary>
    /// Takes the first touch found on the left half as the anchor and returns 0 that frame. Later
    /// frames return the rounded horizontal offset in units of width/32, capped at 1 above. At 1280
    /// px, maxRange is 40: +60 px gives 1, +15 gives 0.375 and so 0, and -100 gives -2.5, which
    /// Mathf.Round takes to the even -2.
    /// </summary>
    private float GetTouchMove() {
        for (int i = 0; i < Input.touchCount; i++)
            if (Input.touches [i].position.x < Screen.width/2.0f) {
                if (moveFinger > -1) {
                    if (Input.touches [i].fingerId == moveFinger) {
                        float maxRange = Screen.width / 32.0f;
                        float diff = Mathf.Min(maxRange, Input.touches[i].position.x - movePoint.x);
                        
                        return Mathf.Round(diff / maxRange);
                    }
                } else {
                    moveFinger = Input.touches [i].fingerId;
                    movePoint = Input.touches [i].position;
                    return 0;
                }
            }

        // No left-half touch carries the tracked finger, so the anchor is dropped.
        movePoint = Vector2.zero;
        moveFinger = -1;
        return 0;
    }

    /// <summary>
    /// Takes the first touch found on the right half. Afterwards, a frame that moves it more than
    /// 20 px up returns 1 and more than 20 px down returns -1. Otherwise, holding it longer than
    /// 0.5 s returns 2, else 0. The finger is released when no right-half touch carries its id.
    /// </summary>
    private int GetTouchAction() {
        for (int i = 0; i < Input.touchCount; i++)
            if (Input.touches [i].position.x > Screen.width/2.0f) {
                if (actionFinger > -1) {
                    if (Input.touches [i].fingerId == actionFinger) {
                        if (Input.touches [i].deltaPosition.y > jumpThreshold)
                            return 1;
                        else if (Input.touches [i].deltaPosition.y < -jumpThreshold)
                            return -1;
                        else if (Time.time - actionTime > holdTime)
                            return 2;
                        else
                            return 0;
                    }
                } else {
                    actionFinger = Input.touches [i].fingerId;
                    actionTime = Time.time;
                    return 0;
                }
            }

        actionFinger = -1;
        return 0;
    }
}
