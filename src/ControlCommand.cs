/*
 * Wraps one LiveGameSDK control value so adapters can pass it to SendControl.
 */
using LiveGameSDK;
using UnityEngine;

public class ControlCommand
{
	public LiveGameEnums.EMLiveGameControl controlType;

	public ControlCommand(LiveGameEnums.EMLiveGameControl controlType)
    {
        this.controlType = controlType;
    }
}
