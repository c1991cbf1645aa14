/*
 * Command objects sent to and received from the machine server. Outgoing commands use a
 * parameterless or value constructor that sets name and the payload GetSendData returns, with
 * fields joined by '|'. Replies are built by CommandsHandler through the (int errorCode, string
 * data) constructor, which stores the code and, for some types, parses data into fields; reply
 * constructors leave name null. Parse failures are logged and leave fields at the values reached
 * so far.
 */
using System;
using System.Collections.Generic;

public abstract class BaseCommand
{
    public string name;
    public int errorCode;
    /// <summary>
    /// Set only by OnSuccess; nothing here clears it again.
    /// </summary>
    public bool done;
    protected string _sendData = string.Empty;

    protected BaseCommand()
    {

    }

    public void OnSuccess()
    {
        done = true;
    }

    public virtual string GetSendData()
    {
        return _sendData;
    }
}

public class ConnectCommand : BaseCommand
{
    public ConnectCommand(string ip)
    {
        _sendData = string.Format("{0}", ip);
        name = "CONNECT";
    }

    public ConnectCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class QuitCommand : BaseCommand
{
    public QuitCommand()
    {
        _sendData = string.Empty;
        name = "QUIT";
    }

    public QuitCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class SyncTimeCommand : BaseCommand
{
    public SyncTimeCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class ConnectDeviceCommand : BaseCommand
{
    public ConnectDeviceCommand(string deviceNumber, string userId)
    {
        // For device "A01" and user "42" the payload is "A01|42".
        _sendData = string.Format("{0}|{1}", deviceNumber, userId);
        name = "CONNECT_DEVICE";
    }

    public ConnectDeviceCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class UserLoginCommand : BaseCommand
{
    public UserLoginCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class BookingCommand : BaseCommand
{
    public BookingCommand()
    {
        name = "BOOKING";
    }

    public BookingCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class CancelBookingCommand : BaseCommand
{
    public CancelBookingCommand()
    {
        name = "CANCEL_BOOKING";
    }

    public CancelBookingCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class ReserveGameCommand : BaseCommand
{
    public ReserveGameCommand()
    {
        name = "RESERVE_GAME";
    }

    public ReserveGameCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class ReadyStartGameCommand : BaseCommand
{
    public int time;
    public ReadyStartGameCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
        AnalyzeData(data);
    }

    private void AnalyzeData(string data)
    {
        try
        {
            // An empty list makes list[0] throw, which is caught and logged; a non-numeric entry
            // leaves time at 0 because TryParse writes 0 on failure.
            List<string> list = ConvertHelper.StrToList(data);
            int.TryParse(list[0], out time);
        }
        catch (Exception)
        {
            LogHelper.Info(string.Format("{0} {1} error", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }
    }
}

public class CancelReadyStartGameCommand : BaseCommand
{
    public CancelReadyStartGameCommand()
    {
        name = "CANCEL_READY_START_GAME";
    }

    public CancelReadyStartGameCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class DelayReadyStartGameCommand : BaseCommand
{
    public int time;
    public DelayReadyStartGameCommand()
    {
        name = "DELAY_READY_START_GAME";
    }

    public DelayReadyStartGameCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
        AnalyzeData(data);
    }

    private void AnalyzeData(string data)
    {
        try
        {
            List<string> list = ConvertHelper.StrToList(data);
            int.TryParse(list[0], out time);
        }
        catch (Exception)
        {
            LogHelper.Info(string.Format("{0} {1} error", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }
    }
}

public class StartGameCommand : BaseCommand
{
    public int time;
    public StartGameCommand(string accessToken, string playId)
    {
        // The third field is a fixed literal: token "t" and play id "p" give "t|p|MIGHTYCATCHER".
        _sendData = string.Format("{0}|{1}|{2}", accessToken, playId, "MIGHTYCATCHER");
        name = "START_GAME";
    }

    public StartGameCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
        AnalyzeData(data);
    }

    private void AnalyzeData(string data)
    {
        try
        {
            List<string> list = ConvertHelper.StrToList(data);
            int.TryParse(list[0], out time);
        }
        catch (Exception)
        {
            LogHelper.Info(string.Format("{0} {1} error", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }
    }
}

public class ClawPowerCommand : BaseCommand
{
    /// <summary>
    /// Arity keeps this apart from the reply constructor; new ClawPowerCommand() sends "43".
    /// </summary>
    public ClawPowerCommand(int power = 43)
    {
        _sendData = string.Format("{0}", power);
        name = "CLAW_POWER";
    }

    public ClawPowerCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class DownClawCommand : BaseCommand
{

    public DownClawCommand()
    {
        name = "DOWN_CLAW";
    }

    public DownClawCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class WinPrizeCommand : BaseCommand
{
    public bool isWin
    {
        get
        {
            // Only code 0 counts as a win; every other code, server errors included, reads as no
            // win.
            return (errorCode == 0 ? true : false);
        }
    }

    public WinPrizeCommand()
    {
        name = "WIN_PRIZE";
    }

    public WinPrizeCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class HeartBeatCommand : BaseCommand
{
    public HeartBeatCommand()
    {
        name = "HEARTBEAT";
    }

    public HeartBeatCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}
public class CancelGameCommand : BaseCommand
{
    public CancelGameCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
    }
}

public class DeviceStatisticsCommand : BaseCommand
{
    public int viewers;
    public int reservers;
    /// <summary>
    /// Stays true only if parsing stops before list[2]; a present entry that isn't "True" or
    /// "False" text makes bool.TryParse set it false.
    /// </summary>
    public bool state = true;
    public int reserversFront;

    public DeviceStatisticsCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
        AnalyzeData(data);
    }

    private void AnalyzeData(string data)
    {
        try
        {
            // Fields are filled in order until an index throws: a two-entry list sets viewers and
            // reservers, then list[2] throws, leaving state true and reserversFront 0.
            List<string> list = ConvertHelper.StrToList(data);
            int.TryParse(list[0], out viewers);
            int.TryParse(list[1], out reservers);
            bool.TryParse(list[2], out state);
            int.TryParse(list[3], out reserversFront);
        }
        catch (Exception)
        {
            LogHelper.Info(string.Format("{0} {1} error", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }
    }
}

public class UserAccessAmountCommand : BaseCommand
{
    public long coin;

    public UserAccessAmountCommand(int errorCode, string data)
    {
        this.errorCode = errorCode;
        AnalyzeData(data);
    }

    private void AnalyzeData(string data)
    {
        try
        {
            List<string> list = ConvertHelper.StrToList(data);
            // Parsed as long, so values above int range are kept.
            long.TryParse(list[0], out coin);
        }
        catch (Exception)
        {
            LogHelper.Info(string.Format("{0} {1} error", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name));
        }
    }
}
