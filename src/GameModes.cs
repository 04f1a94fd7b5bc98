/*
 * Defines the game's logic states, each a LogicMode with Begin, Update and End hooks. FrontEnd
 * shows the menus with the player in front-end mode. Start builds the level, puts the player into
 * Dive and moves straight on to MainLoop. MainLoop updates the level, adds up dive depth and limbo
 * time, and switches to Death when the player dies. Death waits for the death animation to finish,
 * or for a press then a release to skip it, and then switches to Surface, which ends the dive and
 * chooses the player pose and the menu.
 */
using UnityEngine;
using ZALVATIA;

public class GameMode_None : LogicMode
{
    public GameMode_None()
    {
    }

    public override void Begin(int prevMode)
    {
    }

    public override void Update()
    {
    }

    public override void End(int nextMode)
    {
    }
}

public class GameMode_FrontEnd : LogicMode
{
    public GameMode_FrontEnd()
    {
    }

    /// <summary>
    /// Clears pause, destroys any existing level and creates the player before the front-end menu
    /// is shown.
    /// </summary>
    public override void Begin(int prevMode)
    {
        GameController.Instance.PauseState = false;
        GameController.Instance.DestroyLevel();
        GameController.Instance.CreatePlayer();
        GameController.Instance.SetSurfaceSoundsActive(true);
        MenuController.SetMode(MenuController.MenuMode.FrontEnd);
    }

    public override void Update()
    {
        // Front-end mode is set again on every frame, so the player returns to it whenever
        // something else changes it.
        Player player = GameController.Instance.GetPlayer();
        if (player != null && player.GetMode() != Player.PlayerMode.FrontEnd)
        {
            player.SetMode(Player.PlayerMode.FrontEnd);
        }
    }

    public override void End(int nextMode)
    {
    }
}

public class GameMode_Start : LogicMode
{
    public GameMode_Start()
    {
    }

    public override void Begin(int prevMode)
    {
        // Runs the dive-start bookkeeping, builds the level and positions the player before
        // switching to Dive; the final SetMode leaves this state from within its own Begin.
        GameController.Instance.PauseState = false;
        GameController.Instance.OnDiveStart();
        GameController.Instance.CreateLevel();
        GameController.Instance.SetPlayerPositioning(true);
        Player player = GameController.Instance.GetPlayer();
        if (player != null)
        {
            player.SetMode(Player.PlayerMode.Dive);
        }
        GameController.SetMode(GameController.GameMode.MainLoop);
    }

    public override void Update()
    {
    }
}

public class GameMode_MainLoop : LogicMode
{
    public GameMode_MainLoop()
    {
    }

    public override void Begin(int prevMode)
    {
    }

    public override void Update()
    {
        // The level updates even when there is no player; only the stat tracking below needs one.
        GameController.Instance.UpdateLevel();

        // validations
        Player player = GameController.Instance.GetPlayer();
        if (player == null)
        {
            return;
        }

        // track player's distance dived
        PlayerStats stats = GameController.Instance.Stats;
        // Depth grows only while the player is below its start height and moving downward, by the
        // distance fallen this frame; a velocity of -4 over a 0.02 s frame adds 0.08. Rising never
        // reduces it.
        if ((player.transform.position.y < GameController.Instance.playerStartPos.y) &&
            (player.velocity.y < 0.0f))
        {
            stats.depth = ((float)stats.depth + ((-player.velocity.y) * Time.deltaTime));
        }

        // track limbo time
        if (player.IsInLimbo())
        {
            stats.limboDuration += Time.deltaTime;
        }

        // player death
        if (player.IsDead())
        {
            GameController.SetMode(GameController.GameMode.Death);
        }
    }

    public override void LateUpdate()
    {
    }

    public override void End(int nextMode)
    {
    }
}

public class GameMode_Death : LogicMode
{
    /// <summary>
    /// Skip progress: 0 waits for a press, 1 waits for a release, and 2 or more ends the death
    /// state. Because a press must come first, a release on its own cannot skip.
    /// </summary>
    public int tapToSkipDeathMode;

    public GameMode_Death()
    {
    }

    public override void Begin(int prevMode)
    {
        tapToSkipDeathMode = 0;
    }

    public override void Update()
    {
        // With no player the animation counts as finished, so the state ends on its first update.
        bool deathAnimFinished = true;
        Player player = GameController.Instance.GetPlayer();
        if (player != null)
        {
            deathAnimFinished = player.IsDeathAnimFinished();
        }

        if (tapToSkipDeathMode == 0)
        {
            if (GameController.Instance.Controls.TapPressed ||
                GameController.Instance.Controls.ButtonPressed)
            {
                tapToSkipDeathMode += 1;
            }
        }
        else
        {
            if (GameController.Instance.Controls.TapReleased ||
                GameController.Instance.Controls.ButtonReleased)
            {
                tapToSkipDeathMode += 1;
            }
        }

        if (deathAnimFinished ||
            (tapToSkipDeathMode >= 2))
        {
            // The release flags are cleared before the switch, so code that reads the controls
            // later in this frame does not treat the skip release as new input.
            GameController.Instance.Controls.TapReleased = false;
            GameController.Instance.Controls.ButtonReleased = false;
            GameController.SetMode(GameController.GameMode.Surface);
        }
    }
}

public class GameMode_Surface : LogicMode
{
    public GameMode_Surface()
    {
    }

    public override void Begin(int prevMode)
    {
        GameController.Instance.PauseState = false;
        GameController.Instance.OnDiveFinish();
        GameController.Instance.DestroyLevel();
        GameController.Instance.SetSurfaceSoundsActive(true);
        GameController.Instance.SetPlayerPositioning(true);
        GameController.Instance.UpdatePlayerCostume();
        CameraController.Instance.ActivateCameraShake(false);

        Player player = GameController.Instance.GetPlayer();
        if (player == null)
        {
            return;
        }

        // new highscore?
        PlayerStats stats = GameController.Instance.Stats;
        // A new high score shows the Win pose instead of the normal front-end pose.
        if (stats.newHiScore)
        {
            player.SetMode(Player.PlayerMode.Win);
        }
        else
        {
            player.SetMode(Player.PlayerMode.FrontEnd);
        }

        // force user into shop for a "power up"?
        if (stats.forceIntoShopMode > 0)
        {
            MenuController.SetMode(MenuController.MenuMode.Shop);
        }
        else
        {
            MenuController.SetMode(MenuController.MenuMode.FrontEnd);
        }
    }

    public override void Update()
    {
    }

    public override void End(int nextMode)
    {
    }
}
