/*
 * Routes incoming server replies. The static constructor fills two tables once: wire names such as
 * "BOOKING_ACK" to command class names, and class names to RoomManager methods found by
 * reflection. GetCommand builds the reply object through its (int, string) constructor, then
 * CommandInvoke calls the mapped RoomManager method with it. A new reply needs an entry in both
 * tables, a class with that constructor in the executing assembly, and a public RoomManager method
 * of the given name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class CommandsHandler
{

    /// <summary>
    /// Values are bare type names; Assembly.CreateInstance needs the full name, so these classes
    /// must stay in the global namespace.
    /// </summary>
    static Dictionary<string, string> _commands;
    /// <summary>
    /// A value is null when RoomManager has no public method of that name, since GetMethod returns
    /// null then.
    /// </summary>
    static Dictionary<string, MethodInfo> _commandMethods;
    static CommandsHandler()
    {
        _commands = new Dictionary<string, string>();
        _commandMethods = new Dictionary<string, MethodInfo>();
        InitCommand();
        InitCommandMethods();

    }
    static void InitCommand()
    {
        // The ContainsKey guards stop Add from throwing ArgumentException if a key is listed
        // twice.
        if (!_commands.ContainsKey("CONNECT_ACK"))
            _commands.Add("CONNECT_ACK", "ConnectCommand");
        if (!_commands.ContainsKey("QUIT"))
            _commands.Add("QUIT", "QuitCommand");
        if (!_commands.ContainsKey("SYNC_TIME"))
            _commands.Add("SYNC_TIME", "SyncTimeCommand");
        if (!_commands.ContainsKey("CONNECT_DEVICE_ACK"))
            _commands.Add("CONNECT_DEVICE_ACK", "ConnectDeviceCommand");
        if (!_commands.ContainsKey("USER_LOGIN_ACK"))
            _commands.Add("USER_LOGIN_ACK", "UserLoginCommand");
        if (!_commands.ContainsKey("BOOKING_ACK"))
            _commands.Add("BOOKING_ACK", "BookingCommand");
        if (!_commands.ContainsKey("CANCEL_BOOKING_ACK"))
            _commands.Add("CANCEL_BOOKING_ACK", "CancelBookingCommand");
        if (!_commands.ContainsKey("RESERVE_GAME_ACK"))
            _commands.Add("RESERVE_GAME_ACK", "ReserveGameCommand");
        if (!_commands.ContainsKey("READY_START_GAME_ACK"))
            _commands.Add("READY_START_GAME_ACK", "ReadyStartGameCommand");
        if (!_commands.ContainsKey("CANCEL_READY_START_GAME_ACK"))
            _commands.Add("CANCEL_READY_START_GAME_ACK", "CancelReadyStartGameCommand");
        if (!_commands.ContainsKey("DELAY_READY_START_GAME_ACK"))
            _commands.Add("DELAY_READY_START_GAME_ACK", "DelayReadyStartGameCommand");
        if (!_commands.ContainsKey("START_GAME_ACK"))
            _commands.Add("START_GAME_ACK", "StartGameCommand");
        if (!_commands.ContainsKey("CLAW_POWER_ACK"))
            _commands.Add("CLAW_POWER_ACK", "ClawPowerCommand");
        if (!_commands.ContainsKey("DOWN_CLAW_ACK"))
            _commands.Add("DOWN_CLAW_ACK", "DownClawCommand");
        if (!_commands.ContainsKey("WIN_PRIZE_ACK"))
            _commands.Add("WIN_PRIZE_ACK", "WinPrizeCommand");
        if (!_commands.ContainsKey("HEARTBEAT_ACK"))
            _commands.Add("HEARTBEAT_ACK", "HeartBeatCommand");
        if (!_commands.ContainsKey("CANCEL_GAME_ACK"))
            _commands.Add("CANCEL_GAME_ACK", "CancelGameCommand");
        if (!_commands.ContainsKey("DEVICE_STATISTICS_ACK"))
            _commands.Add("DEVICE_STATISTICS_ACK", "DeviceStatisticsCommand");
        if (!_commands.ContainsKey("USER_ACCESS_AMOUNT_ACK"))
            _commands.Add("USER_ACCESS_AMOUNT_ACK", "UserAccessAmountCommand");
    }
    static void InitCommandMethods()
    {
        // Keyed by the type's simple name, the same string CommandInvoke reads from
        // command.GetType().Name; QuitCommand has no entry, so CommandInvoke ignores it.
        if (!_commandMethods.ContainsKey(typeof(ConnectCommand).Name))
            _commandMethods.Add(typeof(ConnectCommand).Name, GetRoomManagerMethodInfo("ConnectCallBack"));

        if (!_commandMethods.ContainsKey(typeof(SyncTimeCommand).Name))
            _commandMethods.Add(typeof(SyncTimeCommand).Name, GetRoomManagerMethodInfo("SyncTimeCallBack"));

        if (!_commandMethods.ContainsKey(typeof(ConnectDeviceCommand).Name))
            _commandMethods.Add(typeof(ConnectDeviceCommand).Name, GetRoomManagerMethodInfo("ConnectDeviceCallBack"));

        if (!_commandMethods.ContainsKey(typeof(UserLoginCommand).Name))
            _commandMethods.Add(typeof(UserLoginCommand).Name, GetRoomManagerMethodInfo("UserLoginCallBack"));

        if (!_commandMethods.ContainsKey(typeof(BookingCommand).Name))
            _commandMethods.Add(typeof(BookingCommand).Name, GetRoomManagerMethodInfo("BookingCallBack"));

        if (!_commandMethods.ContainsKey(typeof(CancelBookingCommand).Name))
            _commandMethods.Add(typeof(CancelBookingCommand).Name, GetRoomManagerMethodInfo("CancelBookingCallBack"));

        if (!_commandMethods.ContainsKey(typeof(ReserveGameCommand).Name))
            _commandMethods.Add(typeof(ReserveGameCommand).Name, GetRoomManagerMethodInfo("ReserveGameCallBack"));

        if (!_commandMethods.ContainsKey(typeof(ReadyStartGameCommand).Name))
            _commandMethods.Add(typeof(ReadyStartGameCommand).Name, GetRoomManagerMethodInfo("ReadyStartGameCallBack"));

        if (!_commandMethods.ContainsKey(typeof(CancelReadyStartGameCommand).Name))
            _commandMethods.Add(typeof(CancelReadyStartGameCommand).Name, GetRoomManagerMethodInfo("CancelReadyStartGameCallBack"));

        if (!_commandMethods.ContainsKey(typeof(DelayReadyStartGameCommand).Name))
            _commandMethods.Add(typeof(DelayReadyStartGameCommand).Name, GetRoomManagerMethodInfo("DelayReadyStartGameCallBack"));

        if (!_commandMethods.ContainsKey(typeof(StartGameCommand).Name))
            _commandMethods.Add(typeof(StartGameCommand).Name, GetRoomManagerMethodInfo("StartGameCallBack"));

        if (!_commandMethods.ContainsKey(typeof(ClawPowerCommand).Name))
            _commandMethods.Add(typeof(ClawPowerCommand).Name, GetRoomManagerMethodInfo("ClawPowerCallBack"));

        if (!_commandMethods.ContainsKey(typeof(DownClawCommand).Name))
            _commandMethods.Add(typeof(DownClawCommand).Name, GetRoomManagerMethodInfo("DownClawCallBack"));

        if (!_commandMethods.ContainsKey(typeof(WinPrizeCommand).Name))
            _commandMethods.Add(typeof(WinPrizeCommand).Name, GetRoomManagerMethodInfo("WinPrizeCallBack"));

        if (!_commandMethods.ContainsKey(typeof(HeartBeatCommand).Name))
            _commandMethods.Add(typeof(HeartBeatCommand).Name, GetRoomManagerMethodInfo("HeartBeatCallBack"));

        if (!_commandMethods.ContainsKey(typeof(CancelGameCommand).Name))
            _commandMethods.Add(typeof(CancelGameCommand).Name, GetRoomManagerMethodInfo("CancelGameCallBack"));

        if (!_commandMethods.ContainsKey(typeof(DeviceStatisticsCommand).Name))
            _commandMethods.Add(typeof(DeviceStatisticsCommand).Name, GetRoomManagerMethodInfo("DeviceStatisticsCallBack"));

        if (!_commandMethods.ContainsKey(typeof(UserAccessAmountCommand).Name))
            _commandMethods.Add(typeof(UserAccessAmountCommand).Name, GetRoomManagerMethodInfo("UserAccessAmountCallBack"));
    }

    private static MethodInfo GetRoomManagerMethodInfo(string methodName)
    {
        Type type = typeof(RoomManager);
        // Public static and instance methods are both found, but CommandInvoke calls with a null
        // target, so a callback only works if static; an overloaded name makes GetMethod throw
        // AmbiguousMatchException.
        return type.GetMethod(methodName,
            BindingFlags.Static |
            BindingFlags.Instance |
            BindingFlags.Public);
    }

    public static void CommandInvoke(BaseCommand command)
    {
        // Command types without an entry are dropped silently; a null command throws
        // NullReferenceException here.
        if (!_commandMethods.ContainsKey(command.GetType().Name))
            return;
        MethodInfo method = _commandMethods[command.GetType().Name];
        if (method != null)
            method.Invoke(null, new object[] { command });
        else
            LogHelper.Info(string.Format("command[{0}] not find method ", command.GetType().Name));
    }

    public static BaseCommand GetCommand(string cmd, string data, int code)
    {
        // An unknown wire name yields null rather than throwing.
        if (!_commands.ContainsKey(cmd))
            return null;
        // Arguments go in as { code, data } to match the (int errorCode, string data) constructor;
        // "START_GAME_ACK" with code 0 gives a StartGameCommand whose time comes from parsing
        // data. A missing type name makes CreateInstance return null.
        return System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(_commands[cmd], true, System.Reflection.BindingFlags.Default, null, new object[] { code, data }, null, null) as BaseCommand;
    }

}
