using System.Collections.Generic;

/// <summary>
/// A state machine of modes registered by number. CurrentMode is -1 until a mode is set.
/// </summary>
public class LogicControllerBase
{
    private Dictionary<int, LogicModeBase> modes = new Dictionary<int, LogicModeBase>();
    private int currentMode = -1;

    public int CurrentMode
    {
        get { return currentMode; }
    }

    public void RegisterLogicMode(int mode, LogicModeBase logicMode)
    {
        modes[mode] = logicMode;
    }

    public void RegisterLogicMode(int mode, LogicModeBase.BeginDelegate begin, LogicModeBase.UpdateDelegate update, LogicModeBase.EndDelegate end, LogicModeBase.LateUpdateDelegate lateUpdate = null)
    {
        LogicModeBase logicMode = new LogicModeBase();
        logicMode.beginDelegate = begin;
        logicMode.updateDelegate = update;
        logicMode.endDelegate = end;
        logicMode.lateUpdateDelegate = lateUpdate;
        modes[mode] = logicMode;
    }

    /// <summary>
    /// The old mode ends before the new one begins. The new mode is already current while it
    /// begins, so it may set another mode from there.
    /// </summary>
    public void SetLogicMode(int mode)
    {
        int prevMode = currentMode;
        LogicModeBase logicMode = RawLogicMode(prevMode);
        if (logicMode != null && logicMode.endDelegate != null)
        {
            logicMode.endDelegate(mode);
        }
        currentMode = mode;
        logicMode = RawLogicMode(mode);
        if (logicMode != null && logicMode.beginDelegate != null)
        {
            logicMode.beginDelegate(prevMode);
        }
    }

    public int GetLogicMode()
    {
        return currentMode;
    }

    // Null when no mode is registered under that number.
    public LogicModeBase RawLogicMode(int mode)
    {
        LogicModeBase logicMode;
        modes.TryGetValue(mode, out logicMode);
        return logicMode;
    }

    public void UpdateController()
    {
        LogicModeBase logicMode = RawLogicMode(currentMode);
        if (logicMode != null && logicMode.updateDelegate != null)
        {
            logicMode.updateDelegate();
        }
    }

    public void LateUpdateController()
    {
        LogicModeBase logicMode = RawLogicMode(currentMode);
        if (logicMode != null && logicMode.lateUpdateDelegate != null)
        {
            logicMode.lateUpdateDelegate();
        }
    }
}
