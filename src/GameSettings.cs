/*
 * Holds the player's settings and flags: music state, control mode, shop and ad options, and
 * background and foreground toggles. The constructor runs ResetAll, so a new instance starts from
 * the defaults. Changing the control mode through Controls also switches the device gyroscope on
 * for Tilt and off for any other mode.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameSettings
{
    /// <summary>
    /// Chooses how GameControls.Update produces steering and which input flags it sets.
    /// </summary>
    public enum ControlMode
    {
        Tilt,
        Swipe,
        Touch,
        Controller
    }

    private bool canPlayMusic = true;
    private bool musicPlaying = false;
    private bool musicPaused = false;

    private ControlMode controlMode = ControlMode.Tilt;
    private bool shopViewed = false;

    // boxed type to test if reset values are working
    private ObscuredBool dummy = false;

    /// <summary>
    /// Default value is 0.8, restored again by ResetAll.
    /// </summary>
    private float shopSpecialOfferProbability = 0.8f;

    private int lastFacebookMessage = 0;

    public bool backgroundToggle = true;

    public bool foregroundToggle = true;

    public ObscuredBool adsEnabled = true;

    public int adsOverride = 0;

    public GameSettings()
    {
        this.ResetAll();
    }

    /// <summary>
    /// Restores the defaults for every field except musicPlaying and musicPaused, which keep their
    /// current values. controlMode is written directly here, so the gyroscope setting is not
    /// changed.
    /// </summary>
    public void ResetAll()
    {
        canPlayMusic = true;
        controlMode = ControlMode.Tilt;
        shopViewed = false;
        dummy = false;
        shopSpecialOfferProbability = 0.8f;
        lastFacebookMessage = 0;
        backgroundToggle = true;
        foregroundToggle = true;
        adsEnabled = true;
        adsOverride = 0;
    }

    public bool CanPlayMusic
    {
        get { return canPlayMusic; }
        set { this.canPlayMusic = value; }
    }

    public bool MusicPlaying
    {
        get { return musicPlaying; }
        set { this.musicPlaying = value; }
    }

    public bool MusicPaused
    {
        get { return musicPaused; }
        set { this.musicPaused = value; }
    }

    public bool ShopViewed
    {
        get { return shopViewed; }
        set { this.shopViewed = value; }
    }

    public bool Dummy
    {
        get { return dummy; }
        set { this.dummy = value; }
    }

    public float ShopSpecialOfferProbability
    {
        get { return shopSpecialOfferProbability; }
        set { this.shopSpecialOfferProbability = value; }
    }

    public int LastFacebookMessage
    {
        get { return lastFacebookMessage; }
        set { this.lastFacebookMessage = value; }
    }

    public bool AdsEnabled
    {
        get { return adsEnabled; }
        set { this.adsEnabled = value; }
    }

    public int AdsOverride
    {
        get { return adsOverride; }
        set { this.adsOverride = value; }
    }

    /// <summary>
    /// The setter does nothing when the value is unchanged. Otherwise it stores the new mode and,
    /// when Input.gyro is available, enables the gyroscope only for Tilt.
    /// </summary>
    public ControlMode Controls
    {
        get { return controlMode; }
        set
        {
            if (this.controlMode != value)
            {
                this.controlMode = value;
                if (Input.gyro != null)
                {
                    switch (this.controlMode)
                    {
                        case ControlMode.Tilt:
                            Input.gyro.enabled = true;
                            break;
                        default:
                            Input.gyro.enabled = false;
                            break;
                    }
                }
            }
        }
    }
}
