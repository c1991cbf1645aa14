/*
 * Test adapter standing in for the network. SendMessage hands the command to the send check and at
 * once feeds back a preset reply, which goes through CommandsHandler.CommandInvoke to RoomManager
 * and then to the receive check. PostHttp returns a preset body; GET and control calls do nothing.
 */
using System;
using System.Collections.Generic;

public class MockAdapter : BaseAdapter
{
    public Action<BaseCommand> assertSend;
    public Action<BaseCommand> assertReceive;
    public BaseCommand mockReceiveCommand;
    public string mockHttpData;

    public MockAdapter(Action<BaseCommand> assertSend, Action<BaseCommand> assertReceive, BaseCommand mockReceiveCommand)
    {
        this.assertSend = assertSend;
        this.assertReceive = assertReceive;
        this.mockReceiveCommand = mockReceiveCommand;
    }

    public MockAdapter(string httpData)
    {
        this.mockHttpData = httpData;
    }

    public override void SendMessage(BaseCommand command)
    {
        // Needs the three-argument constructor; with the string one assertSend is null and this
        // throws NullReferenceException.
        assertSend.Invoke(command);
        ReceviceMessage(mockReceiveCommand);
    }

	public override void SendControl (ControlCommand command)
	{
	}

    protected override void ReceviceMessage(BaseCommand command)
    {
        // Dispatch runs first, so assertReceive sees state after the RoomManager callback has run.
        CommandsHandler.CommandInvoke(command);
        assertReceive.Invoke(command);
    }

	public override void GetHttp(string url, Action<bool,string> responseData){}

 	public override void GetHttp(string url, Dictionary<string, string> headerParas, Action<bool, string> responseData){}

    public override void PostHttp(string url, Dictionary<string, string> headerParas, string body, Action<bool, string> responseData)
    {
        // Always reports success with the same body, whatever url, headers or body are given.
        responseData.Invoke(true, mockHttpData);
    }

    protected override void SendMessage(string cmd, string data)
    { }

	protected override void SendControl(LiveGameSDK.LiveGameEnums.EMLiveGameControl controlType)
	{}

    public override void ReceviceMessage(string cmd, string data, int code)
    {
        // Builds the reply through GetCommand, then dispatches and checks it as above.
        ReceviceMessage(CommandsHandler.GetCommand(cmd, data, code));
    }
}
