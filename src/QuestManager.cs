/*
 * Tracks the current quest, an event state and the state of an extra quest, and opens the talk UI
 * when a quest is set. ClearInit resets all three, while Initialize only resets the extra quest
 * state.
 */
using UnityEngine;

public class QuestManager : MonoBehaviour
{
	private EUtil.ExtraQuestType _isProcessQuest;

	public EUtil.EventState eEventState = EUtil.EventState.None;

	int _currentQuestIndex = -1;

	public int CurrentQuestIndex
	{
		get
		{
			return _currentQuestIndex;
		}
		set
		{
			_currentQuestIndex = value;
		}
	}

	public EUtil.ExtraQuestType IsProcessQuest
	{
		get
		{
			return _isProcessQuest;
		}
		set
		{
			_isProcessQuest = value;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public virtual void Initialize ()
	{
		_isProcessQuest = EUtil.ExtraQuestType.None;
	}

	public virtual void Delete ()
	{
	}

	public bool NotBattleQuest()
	{
		// A quest must be set first: after ClearInit the index is -1, and Value throws if
		// QuestData has no quest for it. Quests of type Friend need no battle.
		QuestData.QuestInfo info =  QuestData.I.GetQuest( _currentQuestIndex ).Value;
		if(info.type.Equals("Friend"))
		{
			//배틀이 없는 퀘스트
			return true;
		}
		else
		{
			//배틀을 해야하는 퀘스트
			return false;
		}
	}

	public void SetQuest ( int QuestIndex ,bool isReturn = false )
	{
		_currentQuestIndex = QuestIndex;
		
		if( CFunc.isTestLog )
			Debug.Log( "SetQuest =>" + QuestIndex );

		UITalk.SetActive( true, QuestIndex , isReturn );
	}

	public bool CheckProcessExtraQuest()
	{
		if( _isProcessQuest == EUtil.ExtraQuestType.Process )
			return true;

		return false;
	}

	public bool CheckEndExtraQuest()
	{
		if( _isProcessQuest == EUtil.ExtraQuestType.End )
			return true;

		return false;
	}

	public void ClearInit()
	{
		CurrentQuestIndex = -1;
		eEventState = EUtil.EventState.None;
		_isProcessQuest = EUtil.ExtraQuestType.None;
	}

}
