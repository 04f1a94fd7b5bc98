/*
 * Turns raw Unity input into per-frame control state: a steering value, TiltX, and one-frame press
 * and release flags for taps, controller buttons and a pause button. Update must run once per
 * frame before anything reads the flags, because it first clears them all and then sets only those
 * whose event happened this frame. The control mode passed in decides where TiltX comes from: the
 * accelerometer, a swipe offset from where the latest touch began, the averaged touch position
 * across the screen, or controller axes. In the first three modes steering goes through
 * ProcessAnalogueControl, which rescales a magnitude range onto 0 to 1 and keeps the sign.
 */
using System;
using UnityEngine;
using ZALVATIA;

public class GameControls
{
    /// <summary>
    /// Dead-zone threshold checked by ProcessAnalogueControl for every caller, and also the lower
    /// bound of the range used in Tilt mode.
    /// </summary>
    public float tiltMin;

    /// <summary>
    /// Upper bound of the accelerometer range passed to ProcessAnalogueControl in Tilt mode.
    /// </summary>
    public float tiltMax = 0.5f;

    /// <summary>
    /// Lower bound of the screen-width fraction range used by the Swipe and Touch modes.
    /// </summary>
    public float touchMin;

    public float touchMax = 0.30f;

    /// <summary>
    /// Steering output of the last Update; the analogue modes give values from -1 to 1 while the
    /// input stays inside its range, with the sign giving the direction.
    /// </summary>
    private float tiltX = 0.0f;

    private bool tapPressed = false;

    private bool tapReleased = false;

    private bool buttonPressed = false;

    private bool buttonReleased = false;

    private bool pauseButtonPressed = false;

    private bool pauseButtonReleased = false;

    private bool touchActive = false;

    /// <summary>
    /// Not cleared by Update, so it keeps the position where the most recent touch began across
    /// frames; when several touches begin in one frame, the last one processed wins.
    /// </summary>
    private Vector2 firstTouchPos = Vector2.zero;

    /// <summary>
    /// Holds the sum of the positions of touches that are down, then their average; zero when no
    /// touch is down.
    /// </summary>
    private Vector2 currTouchPos = Vector2.zero;

    public float TiltX
    {
        get { return this.tiltX; }
    }

    /// <summary>
    /// The setters let a consumer clear a flag partway through a frame, so code that reads it later
    /// in the same frame does not act on it again.
    /// </summary>
    public bool TapPressed
    {
        get { return this.tapPressed; }
        set { this.tapPressed = value; }
    }

    public bool TapReleased
    {
        get { return this.tapReleased; }
        set { this.tapReleased = value; }
    }

    public bool ButtonPressed
    {
        get { return this.buttonPressed; }
        set { this.buttonPressed = value; }
    }

    public bool ButtonReleased
    {
        get { return this.buttonReleased; }
        set { this.buttonReleased = value; }
    }

    public bool PauseButtonPressed
    {
        get { return this.pauseButtonPressed; }
        set { this.pauseButtonPressed = value; }
    }

    public bool PauseButtonReleased
    {
        get { return this.pauseButtonReleased; }
        set { this.pauseButtonReleased = value; }
    }

    /// <summary>
    /// Takes the magnitude of inVal and returns zero when it is below the tiltMin field. Otherwise
    /// it bounds the magnitude with ZALVATIA.Math.Limit, rescales it as (result - min) / (max -
    /// min) so that min maps to 0 and max to 1, and then restores the sign. For example, with min 0
    /// and max 0.5, an input of -0.25 gives -0.5.
    /// </summary>
    public float ProcessAnalogueControl(
        float inVal,
        float min,
        float max)
    {
        float result = Mathf.Abs(inVal);
        if (result < tiltMin)
        {
            result = 0.0f;
        }
        else
        {
            result = ZALVATIA.Math.Limit(result, min, max);
            result = ((result - min) / (max - min));
            if (inVal < 0.0f)
            {
                result = -result;
            }
        }
        return(result);
    }

    public void Update(
        GameSettings.ControlMode controlMode,
        bool joypadBasic,
        bool joypadWired)
    {
        // Clearing every flag at the start means each one is true only in the frame its event was
        // seen.
        tapPressed = false;
        tapReleased = false;

        buttonPressed = false;
        buttonReleased = false;

        pauseButtonPressed = false;
        pauseButtonReleased = false;

        touchActive = false;
        currTouchPos = Vector2.zero;

        // Only touches that are down (began, stationary or moved) are counted, so their positions
        // can be averaged; ended or cancelled touches only raise tapReleased.
        int touchCount = 0;
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch_i = Input.GetTouch(i);
                if (touch_i.phase == TouchPhase.Began)
                {
                    firstTouchPos = touch_i.position;
                    touchActive = true;
                    tapPressed = true;

                    currTouchPos += touch_i.position;
                    touchCount += 1;
                }
                else if (touch_i.phase == TouchPhase.Stationary)
                {
                    touchActive = true;
                    currTouchPos += touch_i.position;
                    touchCount += 1;
                }
                else if (touch_i.phase == TouchPhase.Moved)
                {
                    touchActive = true;
                    currTouchPos += touch_i.position;
                    touchCount += 1;
                }
                else if (touch_i.phase == TouchPhase.Canceled)
                {
                    tapReleased = true;
                }
                else if (touch_i.phase == TouchPhase.Ended)
                {
                    tapReleased = true;
                }
            }
        }
        // With one touch the sum already equals its position, and with none it stays zero, so
        // dividing is needed only above one; for example, touches at x 100 and 300 average to 200.
        if (touchCount > 1)
        {
            currTouchPos /= ((float) touchCount);
        }

        switch (controlMode)
        {
            case GameSettings.ControlMode.Tilt:
                // The accelerometer x reading is negated before processing, so TiltX has the
                // opposite sign to the raw reading.
                tiltX = ProcessAnalogueControl(
                    -Input.acceleration.x,
                    tiltMin,
                    tiltMax);
                break;

            case GameSettings.ControlMode.Swipe:
                if (touchActive)
                {
                    // Swipe steering is the horizontal distance from where the latest touch began
                    // to the current averaged position, as a fraction of screen width, and the
                    // processed result is negated. On a 1000-pixel-wide screen, dragging 150
                    // pixels to the right gives 0.15 before processing.
                    float fscreenWidth = 1.0f / Screen.width;
                    
                    Vector2 touchDiff =
                        (currTouchPos - firstTouchPos);
                    touchDiff.x = (touchDiff.x * fscreenWidth);
                    
                    tiltX = (-ProcessAnalogueControl(
                        touchDiff.x,
                        touchMin,
                        touchMax));
                }
                else
                {
                    // With no finger down, a zero input makes the steering zero.
                    tiltX = ProcessAnalogueControl(
                        0.0f,
                        touchMin,
                        touchMax);
                }
                break;

            case GameSettings.ControlMode.Touch:
                if (touchActive)
                {
                    // Touch steering maps the averaged x position to -1 at the left edge, 0 at the
                    // centre and 1 at the right, then negates the processed result. A touch at
                    // three quarters of the width gives (0.75 - 0.5) * 2 = 0.5 before processing.
                    float fscreenWidth = 1.0f / Screen.width;

                    Vector2 touchPos = currTouchPos;
                    touchPos.x = (touchPos.x * fscreenWidth);
                    touchPos.x = ((touchPos.x - 0.5f) * 2.0f);

                    tiltX = (-ProcessAnalogueControl(
                        touchPos.x,
                        touchMin,
                        touchMax));
                }
                else
                {
                    tiltX = ProcessAnalogueControl(
                        0.0f,
                        touchMin,
                        touchMax);
                }
                break;

            case GameSettings.ControlMode.Controller:
                // A wired joypad steers with the vertical axis, flipped when the device is in
                // portrait orientation; otherwise the horizontal axis is used, negated.
                if (joypadWired)
                {
                    tiltX = Input.GetAxisRaw("Vertical");
                    if (Input.deviceOrientation ==
                        DeviceOrientation.Portrait)
                    {
                        tiltX = -tiltX;
                    }
                }
                else
                {
                    tiltX = -Input.GetAxisRaw("Horizontal");
                }

                // Joystick buttons 12 to 15 are combined, so any one of them counts as the action
                // button. Only this mode sets the button and pause flags, so they stay false in
                // the touch and tilt modes.
                bool arrowDown = Input.GetKeyDown(KeyCode.JoystickButton14);
                bool arrowRight = Input.GetKeyDown(KeyCode.JoystickButton13);
                bool arrowLeft = Input.GetKeyDown(KeyCode.JoystickButton15);
                bool arrowUp = Input.GetKeyDown(KeyCode.JoystickButton12);

                bool arrowDownUp = Input.GetKeyUp(KeyCode.JoystickButton14);
                bool arrowRightUp = Input.GetKeyUp(KeyCode.JoystickButton13);
                bool arrowLeftUp = Input.GetKeyUp(KeyCode.JoystickButton15);
                bool arrowUpUp = Input.GetKeyUp(KeyCode.JoystickButton12);

                this.buttonPressed = (arrowDown ||
                                      arrowRight ||
                                      arrowLeft ||
                                      arrowUp);
                this.buttonReleased = (arrowDownUp ||
                                       arrowRightUp ||
                                       arrowLeftUp ||
                                       arrowUpUp);

                this.pauseButtonPressed = Input.GetKeyDown(KeyCode.JoystickButton0);
                this.pauseButtonReleased = Input.GetKeyUp(KeyCode.JoystickButton0);
                break;
        }
    }
}
