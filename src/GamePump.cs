/*
 * Implements the turn flow as a state machine: each pump's Next does its phase's work and returns
 * the pump to run next, or returns itself to stay in the phase. Pumps share state only through the
 * PuzzleCtrl from Coordinate.PC, which also holds the pump instances. Most transitions call
 * ResetPump on the target so its wait flags start fresh. The path shown runs match, cloud, spike,
 * end, then clear, fail or idle.
 */
using System.Collections.Generic;

public abstract class GamePump {
	public abstract PUMP_STATE State { get; }

	protected GamePump()
	{
	}
	
	protected PuzzleCtrl PC
	{
		get
		{
			return Coordinate.PC;
		}
	}

	public abstract GamePump Next();

	public virtual void ResetPump()
	{
	}

	/// <summary>
	/// Clear takes priority over fail when both hold; otherwise play returns to idle.
	/// </summary>
	protected GamePump GetNextPhaseOfEnd()
	{
		if(PC.IsClear())
		{
			return PC.clearPump;
		}
		if(PC.IsFailLevel())
		{
			return PC.failPump;
		}
		
		
		
		return PC.idlePump;
	}
}

public class IdlePump : GamePump
{
	public override PUMP_STATE State
	{
		get
		{
			return PUMP_STATE.IDLE;
		}
	}
	
	public override GamePump Next()
	{
		if(PC.State == GAMESTATE.OVER)
		{
			return this;
		}

		if(PC.isTryBoardPosition)
		{
			PC.endPump.ResetPump();
			return PC.endPump;
		}
		
		return this;
	}
}

public class MatchPump : GamePump
{
	public override PUMP_STATE State
	{
		get
		{
			return PUMP_STATE.MATCH;
		}
	}
	
	bool isWait;
	List<BubbleHandler> dropBubbles = new List<BubbleHandler>();

	public void SetUnlinkBubbles(List<BubbleHandler> _dropBubbles)
	{
		dropBubbles = _dropBubbles;
	}
	
	public List<BubbleHandler> GetUnlinkBubbles()
	{
		return dropBubbles;
	}
	
	public override GamePump Next()
	{
		if(!PC.IsAllBubbleStable() )
		{
			return this;
		}
		
		// The first stable call runs Match and waits; the next stable call, once Match's effects
		// settle, applies combos and drops before moving to clouds.
		if(isWait == true)
		{
			PC.SetPopCombo();
			PC.Drop(dropBubbles);
			
			PC.SetDropCombo();
			
			PC.cloudPump.ResetPump();
			return PC.cloudPump;
		}

		isWait = true;
		PC.Match();
		
		return this;
	}
	
	public override void ResetPump()
	{
		isWait = false;
		// Because SetUnlinkBubbles stores the caller's list itself, this also empties that list.
		dropBubbles.Clear();
	}
}

//CLOUD모드 인지.
public class CloudPump : GamePump
{
	bool isWait;
	float waitTime;

	public override PUMP_STATE State
	{
		get
		{
			return PUMP_STATE.CLOUD;
		}
	}
	
	public override GamePump Next()
	{
		if(isWait == true)
		{
			// Counts down the pop time from the cloud callback; for example, 0.5 s at 0.1 s frames
			// takes about six calls. With no positive time, waitTime stays 0 and the phase ends
			// after one extra frame.
			if(waitTime >= 0.0f)
			{
				waitTime -= UnityEngine.Time.deltaTime;
				return this;
			}
			
			PC.spikePump.ResetPump();
			return PC.spikePump;
		}
		else
		{
			isWait = true;
			PC.SetRemainCloudState();
			PC.CloudBubble((_returnPopTime) => {
				if(_returnPopTime > 0.0f) {
					waitTime = _returnPopTime;
				}
			});
			return this;
		}
	}
	
	public override void ResetPump()
	{
		waitTime = 0.0f;
		isWait = false;
	}
}

//SPIKE모드
public class SpikePump : GamePump
{
	public override PUMP_STATE State
	{
		get
		{
			return PUMP_STATE.SPIKE;
		}
	}
	
	public override GamePump Next()
	{
		PC.ChangeSpikeBubble((_returnPopTime) => {});

		PC.endPump.ResetPump();
		return PC.endPump;
	}
}

//끝 
public class EndPump : GamePump
{
	public override PUMP_STATE State
	{
		get
		{
			return PUMP_STATE.END;
		}
	}
	
	float waitTime;
	bool isWait;
	bool finished;
	
	public override GamePump Next()
	{
		if(isWait == true)
		{
			if(finished == true)
			{
				return GetNextPhaseOfEnd();
			}

			return this;
		}

		isWait = true;
		finished = false;
		
		// When IsStart is false, the phase waits for BoardPosition's callback before choosing the
		// outcome.
		if(!PC.IsStart)
		{
			PC.BoardPosition(PC.IsStart, (_waitTime) => {
				finished = true;
			});
		}
		else
		{
			finished = true;
		}
		
		return this;
	}
	
	public override void ResetPump()
	{
		waitTime = 0.0f;
		isWait = false;
	}
}

public class ClearPump : GamePump
{
	public override PUMP_STATE State
	{
		get
		{
			return PUMP_STATE.CLEAR;
		}
	}
	
	public override GamePump Next()
	{
		if(PC.State == GAMESTATE.BONUS)
		{
			PC.Drop(null);
		}

		if(PC.State == GAMESTATE.OVER)
		{
			return PC.idlePump;
		}
		
		PC.State = GAMESTATE.FINAL;
		
		PC.ExecuteBonusTime ();
		
		return PC.idlePump;
	}
}

public class FailPump : GamePump
{
	public override PUMP_STATE State
	{
		get
		{
			return PUMP_STATE.FAIL;
		}
	}
	
	public override GamePump Next()
	{
		if(PC.State == GAMESTATE.FINAL)
		{
			return this;
		}
		
		if(PC.State == GAMESTATE.OVER)
		{
			return PC.idlePump;
		}
		
		// Setting FINAL before ExecuteFail makes later calls hit the first check, so the fail
		// handling runs once.
		PC.State = GAMESTATE.FINAL;
		
		PC.ExecuteFail();
		
		return this;
	}
}
