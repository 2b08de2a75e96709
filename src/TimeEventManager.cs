/*
 * Tracks a clock corrected to server time and drives two kinds of timed content: daily scheduled
 * events per DailyEventCategory, and one timed bonus event held in TimeEventData. Start seeds one
 * slot per category and schedules OnTimer every second. Each tick checks every DailyEventDate's
 * date range and weekday, classifies each of its daily windows against Now, fires OnEvent on exact
 * start and end seconds, and records the window in effect for GetStateEvent, GetStateTime and
 * GetCurrentTime. Listeners attach through On and Off. LateUpdate separately counts down several
 * shared cooldowns and the bonus event by unscaled frame time, clamping each at zero.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TimeEventManager : MonoBehaviour
{
    // ---------------------------------------------------------------------------------------//
    //  Member
    // ---------------------------------------------------------------------------------------//
    public enum DailyEventCategory
    {
        /// <summary>
        /// GuildBattle is the only category, so the Start and Delete loops visit just this one
        /// value.
        /// </summary>
        GuildBattle = 0,

        /// <summary>
        /// Max is only a loop bound and is never used as a real category key.
        /// </summary>
        Max,
    }

    public enum DailyTimeStateType
    {
        None = -1,
        PlayTime,               // 플레이 시간,
        EndWaitPlayTime,        // 곧 플레이 시간이 시작 할 것이다.
        StartWaitPlayTime,      // 플레이 시간이 끝났다. 곧 결과를 알 수 있다.
        RewardTime,             // 결과 보여주는 시간.
        DBBreakingTime,
    }

    public enum CurrentTimeState
    {
        BeforeStart,
        Start,
        Ing,
        End,
        Ended,
    }

    public enum TimeEventContents
    {
        NormalDungeon = 0,
        DailyDungeon = 1,
        PieaceDungeon = 2,
        DuelBattle = 3,
        BossRaid = 4,
    }

    /// <summary>
    /// One window inside a day, with start and end as hour, minute and second, tagged with the
    /// state it represents while it runs.
    /// </summary>
    public class DailyEventTime
    {
        public DailyTimeStateType stateType;
        public int sHour;
        public int sMinute;
        public int sSecond;
        public int eHour;
        public int eMinute;
        public int eSecond;

        public void SetStartTime(string time)
        {
            // Expects "H:M:S" with at least three parts; int.Parse throws on a missing or
            // non-numeric part. For example, "20:30:05" gives 20, 30 and 5.
            var times = time.Split(':');

            sHour = int.Parse(times[0]);
            sMinute = int.Parse(times[1]);
            sSecond = int.Parse(times[2]);
        }

        public void SetEndTime(string time)
        {
            var times = time.Split(':');

            eHour = int.Parse(times[0]);
            eMinute = int.Parse(times[1]);
            eSecond = int.Parse(times[2]);
        }
    }

    /// <summary>
    /// A date range for one category, an optional weekday filter in week (-1 means any day), and
    /// the daily windows OnTimer checks each tick.
    /// </summary>
    public class DailyEventDate
    {
        public DailyEventCategory eventCategory;

        public int startYear;
        public int startMonth;
        public int startDay;

        public int endYear;
        public int endMonth;
        public int endDay;

        public int index = -1;

        public string note = string.Empty;

        // dayofweek 
        // 월 0
        // 화 1
        // 수 2
        // 목 3
        // 금 4
        // 토 5
        // 일 6
        public int week = -1;   // from WeekData

		public List<DailyEventTime> timeDatas;

        public DailyEventDate()
        {
			// The list is created here so OnTimer can read timeDatas.Count without a null check;
			// Delete later sets it to null.
			timeDatas = new List<DailyEventTime>();
        }

        public void SetStartDate(string date)
        {
            // Expects three dash-separated integers, year first; int.Parse throws if a part is
            // missing or not numeric.
            var dates = date.Split('-');

            startYear = int.Parse(dates[0]);
            startMonth = int.Parse(dates[1]);
            startDay = int.Parse(dates[2]);
            
        }

        public void SetEndDate(string date)
        {
            var dates = date.Split('-');

            endYear = int.Parse(dates[0]);
            endMonth = int.Parse(dates[1]);
            endDay = int.Parse(dates[2]);
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2} ~ {3}.{4}.{5}", startYear, startMonth, startDay, endYear, endMonth, endDay);
        }
    }

    /// <summary>
    /// The setter stores local clock minus the given server time, and the getter subtracts that
    /// offset again, so Now advances with the local clock but stays aligned to the server. For
    /// example, if local reads 10:00:05 when the server sends 10:00:00, the offset is 5 s and every
    /// later read is 5 s behind local. Until a value is set the offset is zero and Now equals
    /// DateTime.Now.
    /// </summary>
    public DateTime Now
    {
        set
        {
            var serverTime = value;

            serverTimeSpan = DateTime.Now.Subtract(serverTime);

            Debug.Log(serverTimeSpan.ToString());
        }

        get
        {
            return DateTime.Now - serverTimeSpan;
        }
    }

    public IDictionary<DailyEventCategory, DailyEventDate> DailyEvents
    {
        get { return _dailyEvents; }
    }

    public TimeEventData TimeEvents
    {
        set
        {
            _timeEventData = value;
        }
        get
        {
            return _timeEventData;
        }
    }

    public enum TimeEventType
    {
        ActionPoint = 0,    // 행동력 (던전, 데일리 던전, 조각 던전)
        PlusGold = 1,       // 골드 획득(던전)
        PlusExp = 2,        // 카드 경험치(전투)
        PlusDuelCoin = 3,   // pvp 코인(pvp전투)
        RaidBossHp = 4,     // 레이드보스 생명력(레이드)
        Max = 5
    }

    /// <summary>
    /// A bonus event with two countdowns in seconds. startRemainTime runs until the event begins,
    /// then endRemainTime runs until it ends. LateUpdate decrements only the first while it is
    /// positive. events maps each bonus type to the contents it boosts and by how much.
    /// </summary>
    public class TimeEventData
    {
        public double startRemainTime;
        public double endRemainTime;

        private IDictionary<TimeEventType, List<ContentsValue> > events;

        public TimeEventData()
        {
            // SortedDictionary keeps keys in enum order.
            events = new SortedDictionary<TimeEventType, List<ContentsValue> >();
        }

        public void Clear()
        {
            events.Clear();
        }

        public bool IsShow()
        {
            // True while at least one bonus is registered and either the wait or the running
            // countdown is still positive.
            return events.Count > 0 && (startRemainTime > 0 || endRemainTime > 0);
        }

        /// <summary>
        /// Creates the list for a type on first use. Repeated contents for the same type are kept,
        /// and GetEventValue returns the first match.
        /// </summary>
        public void AddEvent(TimeEventType type, ContentsValue contents)
        {
            List<ContentsValue> contentsValues;
            if(events.TryGetValue(type, out contentsValues) == false)
            {
                contentsValues = new List<ContentsValue>();

                events.Add(type, contentsValues);
            }

            contentsValues.Add(contents);
        }

        public struct ContentsValue
        {
            public TimeEventContents contents;
            public float value;
        }

        /// <summary>
        /// Returns -1 as "no bonus" unless the event is running (wait countdown at zero, running
        /// countdown positive), the type is registered, and an entry matches contentsType. The
        /// first matching entry's value wins.
        /// </summary>
        public float GetEventValue(TimeEventType type, TimeEventContents contentsType)
        {
            // 이벤트 기간
            if (startRemainTime > 0 || endRemainTime <= 0)
                return -1.0f;

            List<ContentsValue> contentsValues;
            if(events.TryGetValue(type, out contentsValues))
            {
                var count = contentsValues.Count;
                for (int j = 0; j < count; ++j)
                {
                    var contentsValue = contentsValues[j];

                    if (contentsValue.contents == contentsType)
                    {
                        return contentsValues[j].value;
                    }
                }
            }

            return -1.0f;
        }

        public string GetEventText()
        {
            var text = string.Empty;

            // The prefix reads the countdowns through the Managers singleton's TimeEvents. The
            // wait-phase text is used while that start countdown is positive, and the
            // running-phase text is used otherwise while its end countdown is positive.
            if (SingletonMono<Managers>.I.TimeEvent.TimeEvents.startRemainTime > 0)
            {
                text += LangData.Get("Text_1274");
            }
            else if (SingletonMono<Managers>.I.TimeEvent.TimeEvents.endRemainTime > 0)
            {
                text += LangData.Get("Text_1275");
            }

            bool isApply = false;
            // Walks the types in enum order and joins the names of registered ones with ", ". For
            // example, with ActionPoint and PlusExp registered, the result has the prefix followed
            // by two names and one separator.
            for (var i = TimeEventType.ActionPoint; i < TimeEventType.Max; ++i)
            {
                if (events.ContainsKey(i))
                {
                    if (isApply)
                        text += ", ";

                    switch (i)
                    {
                        case TimeEventType.ActionPoint:
                            text += LangData.Get("Text_1276");
                            break;

                        case TimeEventType.PlusGold:
                            text += LangData.Get("Text_1277");
                            break;

                        case TimeEventType.PlusExp:
                            text += LangData.Get("Text_1278");
                            break;

                        case TimeEventType.PlusDuelCoin:
                            text += LangData.Get("Text_1279");
                            break;

                        case TimeEventType.RaidBossHp:
                            text += LangData.Get("Text_1280");
                            break;
                    }

                    isApply = true;
                }
            }

            return text;
        }
    }

    // ---------------------------------------------------------------------------------------//
    //  Field
    // ---------------------------------------------------------------------------------------//
    private TimeSpan serverTimeSpan;

    /// <summary>
    /// Created in Start and set to null by Delete; On and Off return early while it is null.
    /// </summary>
    private IDictionary<DailyEventCategory, List<Action<DailyTimeStateType, bool>>> handlers;

    /// <summary>
    /// One slot per category. Start fills each with null, and each OnTimer pass sets it to the
    /// window found at Start or Ing, or leaves it null.
    /// </summary>
    private IDictionary<DailyEventCategory, DailyEventTime> _currentDailEventTime = new SortedDictionary<DailyEventCategory, DailyEventTime>();

    private IDictionary<DailyEventCategory, DailyEventDate> _dailyEvents = new SortedDictionary<DailyEventCategory, DailyEventDate>();
    private TimeEventData _timeEventData;
    // ---------------------------------------------------------------------------------------//
    //  Function
    // ---------------------------------------------------------------------------------------//

    // --------------------------//
    //  Unity
    // --------------------------//
    private void Start()
    {
        // On and Off do nothing until this runs, because they return early while handlers is null.
        handlers = new Dictionary<DailyEventCategory, List<Action<DailyTimeStateType, bool>>>();
        for (var i = DailyEventCategory.GuildBattle; i < DailyEventCategory.Max; ++i)
        {
            // The slots are pre-seeded so that GetStateEvent and GetStateTime find the key and
            // read null rather than a missing entry.
            _currentDailEventTime.Add(i, null);
        }

        // First call after 1 s, then every 1 s. Start and End are reported only when the current
        // second equals a window boundary, so events fire only on a tick that falls within that
        // second.
        InvokeRepeating("OnTimer", 1.0f, 1.0f);
    }

    // --------------------------//
    //  Public
    // --------------------------//
    public virtual void Initialize()
    {
    }

    public virtual void Delete()
    {
        // The timer is cancelled first because OnTimer iterates _dailyEvents, which is set to null
        // below.
        CancelInvoke("OnTimer");

        handlers.Clear();
        handlers = null;

        for(var i = DailyEventCategory.GuildBattle; i < DailyEventCategory.Max; ++i)
        {
            if(_dailyEvents.ContainsKey(i))
            {
                _dailyEvents[i].timeDatas.Clear();
                _dailyEvents[i].timeDatas = null;
            }
        }

        _dailyEvents.Clear();
        _dailyEvents = null;

        // With this null, LateUpdate skips the bonus countdown.
        _timeEventData = null;
    }

    // --------------------------//
    //  Private
    // --------------------------//
    private void LateUpdate()
    {
        //친구의 선물 보내기 남은 쿨타임 확인
        if (SingletonMono<Managers>.I.UserInfo.GameFriends != null)
        {
            // Each friend's gift cooldown counts down by unscaled time, so it keeps running when
            // Time.timeScale changes, and stops at exactly 0.
            for (int x =0;x<SingletonMono<Managers>.I.UserInfo.GameFriends.Count;x++)
            {
                if (SingletonMono<Managers>.I.UserInfo.GameFriends[x].GiftRemainSecond > 0)
                {
                    SingletonMono<Managers>.I.UserInfo.GameFriends[x].GiftRemainSecond -= Time.unscaledDeltaTime;
                    if (SingletonMono<Managers>.I.UserInfo.GameFriends[x].GiftRemainSecond < 0)
                    {
                        SingletonMono<Managers>.I.UserInfo.GameFriends[x].GiftRemainSecond = 0;
                    }
                }
            }
        }

        //랭킹 갱신 시간 쿨타임 검산.
        if (SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime > 0)
        {
            SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime -= Time.unscaledDeltaTime;
            if (SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime < 0)
            {
                SingletonMono<Managers>.I.UserInfo.CanRefreshRankingTime = 0;
            }
        }

        //듀얼 시간 쿨타임 검산.
        if(SingletonMono<Managers>.I.UserInfo.DuelTime > 0)
        {
            SingletonMono<Managers>.I.UserInfo.DuelTime -= Time.unscaledDeltaTime;
            if(SingletonMono<Managers>.I.UserInfo.DuelTime < 0)
            {
                SingletonMono<Managers>.I.UserInfo.DuelTime = 0;
            }
        }

        if (SingletonMono<Managers>.I.UserInfo.MonthRemainTime > 0)
        {
            SingletonMono<Managers>.I.UserInfo.MonthRemainTime -= Time.unscaledDeltaTime;
            if (SingletonMono<Managers>.I.UserInfo.MonthRemainTime < 0)
            {
                SingletonMono<Managers>.I.UserInfo.MonthRemainTime = 0;
            }
        }

        //페이스북 친구 선물 보내기 쿨타임 검산.
        if(SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB != null)
        {
            for(int x = 0; x < SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB.Count; x++)
            {
                if(SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB[x].GiftRemainSecond > 0)
                {
                    SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB[x].GiftRemainSecond -= Time.unscaledDeltaTime;
                    if(SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB[x].GiftRemainSecond < 0)
                    {
                        SingletonMono<Managers>.I.FaceBookMgr.friendIDsFromFB[x].GiftRemainSecond = 0;
                    }
                }
            }
        }
         // 시간 보상 시간 세기.
        if (SingletonMono<Managers>.I.UserInfo.timeBonus != null)
        {
            if (SingletonMono<Managers>.I.UserInfo.timeBonus.initRemainTime > 0)
            {
                SingletonMono<Managers>.I.UserInfo.timeBonus.initRemainTime -= Time.unscaledDeltaTime;
                if (SingletonMono<Managers>.I.UserInfo.timeBonus.initRemainTime < 0)
                {
                    SingletonMono<Managers>.I.UserInfo.timeBonus.initRemainTime = 0;
                }
            }

            if (SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime > 0)
            {
                SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime -= Time.unscaledDeltaTime;
                if (SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime < 0)
                {
                    SingletonMono<Managers>.I.UserInfo.timeBonus.targetRemainTime = 0;
                }
            }
        }


        // The wait countdown drains first. The running countdown only moves once the wait reaches
        // zero, because of the else branch.
        if (_timeEventData != null)
        {
            if (_timeEventData.startRemainTime > 0)
            {
                _timeEventData.startRemainTime -= Time.unscaledDeltaTime;
                // Clamping to exactly 0 lets the else branch take over on the next frame.
                if (_timeEventData.startRemainTime < 0)
                    _timeEventData.startRemainTime = 0;
            }
            else if (_timeEventData.endRemainTime > 0)
            {
                _timeEventData.endRemainTime -= Time.unscaledDeltaTime;
                if (_timeEventData.endRemainTime < 0)
                {
                    _timeEventData.endRemainTime = 0;

                    // Once the running countdown ends, the event data is dropped so TimeEvents
                    // becomes null, and the town state is sent once.
                    _timeEventData = null;
                    SingletonMono<Managers>.I.Web.SendTownstate();
                }
            }
        }
    }

    private void OnTimer()
    {
        // The category slot is reset on each pass, then filled again only if a window is current.
        foreach(var value in _dailyEvents.Values)
        {
            // A null entry ends the whole pass, so entries after it are not checked on this tick.
            if (value == null)
                return;

            var currentTime = Now;

            // Reset before the date check, so a category outside its date range or weekday reports
            // no current window.
            _currentDailEventTime[value.eventCategory] = null;

            // 해당 이벤트 카테고리가 활성화 되어 있는지 체크한다.
            if (CheckEventDate(value, currentTime) == false)
                continue;

            // 시간 체크
            var count = value.timeDatas.Count;
            // A later window that is at Start or Ing overwrites the slot set by an earlier one.
            // End fires OnEvent with false but leaves the slot as it is.
            for (var i = 0; i < count; ++i)
            {
                var ct = GetNowTimeTypeCheckTime(value.eventCategory, value.timeDatas[i], currentTime);
                
                switch(ct)
                {
                    case CurrentTimeState.Start:
                        {
                            OnEvent(value.eventCategory, value.timeDatas[i].stateType, true);
                            _currentDailEventTime[value.eventCategory] = value.timeDatas[i];
                        }
                        break;

                    case CurrentTimeState.End:
                        {
                            OnEvent(value.eventCategory, value.timeDatas[i].stateType, false);
                        }
                        break;

                    case CurrentTimeState.Ing:
                        {
                            _currentDailEventTime[value.eventCategory] = value.timeDatas[i];
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A built-in reaction that runs before registered handlers, only for GuildBattle while the
    /// game mode is None. It clears guild battle state when EndWaitPlayTime ends, or when
    /// StartWaitPlayTime starts.
    /// </summary>
    private void EventTypePop(DailyEventCategory teType, DailyTimeStateType tsType, bool isStart)
    {
        if (teType == DailyEventCategory.GuildBattle && CFunc.eGameMode == EUtil.GameMode.None)
        {
            if (tsType == DailyTimeStateType.EndWaitPlayTime && isStart == false)
            {
                // 마지막 결과.
                SingletonMono<Managers>.I.Guild.ClearGuildBattle();
            }
            else if(tsType == DailyTimeStateType.StartWaitPlayTime)
            {
                // 시작.
                if(isStart)
                    SingletonMono<Managers>.I.Guild.ClearGuildBattle();
            }
        }
    }

    /// <summary>
    /// Both bounds are built at midnight. Each span counts as positive only when it is at least one
    /// whole second, because TimeSpan components share the span's sign. The result is that the
    /// event is active from midnight of the start day, and fails once now is one second or more
    /// past midnight of the end day. For example, 00:00:30 on the end day gives a 30 s span and
    /// returns false.
    /// </summary>
    private bool CheckEventDate(DailyEventDate ed, DateTime now)
    {
        // new DateTime throws ArgumentOutOfRangeException on invalid fields, such as date fields
        // left at 0 when SetStartDate or SetEndDate was never called.
        DateTime startDate = new DateTime(ed.startYear, ed.startMonth, ed.startDay);
        DateTime endDate = new DateTime(ed.endYear, ed.endMonth, ed.endDay);

        var startTimeSpan = startDate.Subtract(now);
        var endTimeSpan = now.Subtract(endDate);

        // 시작 체크
        if (startTimeSpan.Days > 0
            || startTimeSpan.Hours > 0
            || startTimeSpan.Minutes > 0
            || startTimeSpan.Seconds > 0)
        {
            return false;
        }

        // 종료 체크
        if (endTimeSpan.Days > 0
            || endTimeSpan.Hours > 0
            || endTimeSpan.Minutes > 0
            || endTimeSpan.Seconds > 0)
        {
            return false;
        }

        // 주간 체크
        if (ed.week != -1)
        {
            // week numbers Monday as 0 through Sunday as 6, unlike DayOfWeek, where Sunday is 0.
            // For example, week 6 passes only on Sunday.
            switch(now.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    {
                        if (ed.week != 6)
                            return false;
                    }
                    break;

                case DayOfWeek.Monday:
                    {
                        if (ed.week != 0)
                            return false;
                    }
                    break;

                case DayOfWeek.Tuesday:
                    {
                        if (ed.week != 1)
                            return false;
                    }
                    break;

                case DayOfWeek.Wednesday:
                    {
                        if (ed.week != 2)
                            return false;
                    }
                    break;

                case DayOfWeek.Thursday:
                    {
                        if (ed.week != 3)
                            return false;
                    }
                    break;

                case DayOfWeek.Friday:
                    {
                        if (ed.week != 4)
                            return false;
                    }
                    break;

                case DayOfWeek.Saturday:
                    {
                        if (ed.week != 5)
                            return false;
                    }
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Places the window on today's date. It returns BeforeStart when start is a second or more
    /// ahead, and Ended when end is a second or more behind. It returns Start or End when the
    /// current second equals that boundary, and Ing otherwise. For a window of 20:00:00–20:30:00:
    /// 20:00:00.4 gives Start, 20:10 gives Ing, 20:30:00.7 gives End, and 20:30:01 gives Ended.
    /// </summary>
    private CurrentTimeState GetNowTimeTypeCheckTime(DailyEventCategory category, DailyEventTime et, DateTime now)
    {
        CurrentTimeState ct = CurrentTimeState.Ended;

        var startTime = new DateTime(now.Year, now.Month, now.Day, et.sHour, et.sMinute, et.sSecond);
        var endTime = new DateTime(now.Year, now.Month, now.Day, et.eHour, et.eMinute, et.eSecond);

        var startTimeSpan = startTime.Subtract(now);
        var endTimeSpan = now.Subtract(endTime);

        // 시작 체크
        if (startTimeSpan.Days > 0
            || startTimeSpan.Hours > 0
            || startTimeSpan.Minutes > 0
            || startTimeSpan.Seconds > 0)
        {
            ct = CurrentTimeState.BeforeStart;
        }
        // 종료 체크
        else if (endTimeSpan.Days > 0
            || endTimeSpan.Hours > 0
            || endTimeSpan.Minutes > 0
            || endTimeSpan.Seconds > 0)
        {
            ct = CurrentTimeState.Ended;
        }
        // 시작 시간.
        else if (now.Hour == et.sHour 
            && now.Minute == et.sMinute 
            && now.Second == et.sSecond)
        {
            ct = CurrentTimeState.Start;
        }
        // 종료 시간.
        else if (now.Hour == et.eHour
            && now.Minute == et.eMinute
            && now.Second == et.eSecond)
        {
            ct = CurrentTimeState.End;
        }
        else
        {
            ct = CurrentTimeState.Ing;
        }

        return ct;
    }

    /// <summary>
    /// The list for a category is created on first use. Adding the same callback twice makes it run
    /// twice per event.
    /// </summary>
    public void On(
        DailyEventCategory category, 
        Action<DailyTimeStateType, bool> callback)
    {
        if (handlers == null)
            return;

        if (handlers.ContainsKey(category) == false)
        {
            handlers[category] = new List<Action<DailyTimeStateType, bool>>();
        }

        handlers[category].Add(callback);
    }

    /// <summary>
    /// Removes one occurrence of the callback, and drops the category key once its list is empty.
    /// </summary>
    public void Off(
        DailyEventCategory category, 
        Action<DailyTimeStateType, bool> callback)
    {
        if (handlers == null)
            return;

        if (handlers.ContainsKey(category) == false)
            return;

        var actions = handlers[category];
        if (actions.Contains(callback) == false)
            return;

        actions.Remove(callback);

        if (actions.Count == 0)
        {
            handlers.Remove(category);
        }
    }

    /// <summary>
    /// Runs EventTypePop, then each handler for the category in registration order. Because the
    /// list is enumerated with foreach, a handler must not call On or Off for the same category
    /// during dispatch, or List throws InvalidOperationException.
    /// </summary>
    public void OnEvent(DailyEventCategory category, DailyTimeStateType ts, bool isStart)
    {
        EventTypePop(category, ts, isStart);

        if (handlers.ContainsKey(category))
        {
            var actions = handlers[category];

            foreach (var action in actions)
            {
                action(ts, isStart);
            }
        }
    }

    // UI 활성화때 체크하는 함수.
    public DailyTimeStateType GetStateEvent(DailyEventCategory category)
    {
        // Returns None both for an unknown category and when no window is current.
        DailyEventTime currentTime;
        if(_currentDailEventTime.TryGetValue(category, out currentTime))
        {
            if (currentTime == null)
            {
                return DailyTimeStateType.None; 
            }

            return currentTime.stateType;
        }

        return DailyTimeStateType.None;
    }

    /// <summary>
    /// Returns null when no window is current, or when the category has no slot.
    /// </summary>
    public DailyEventTime GetStateTime(DailyEventCategory category)
    {
        DailyEventTime currentTime;
        if (_currentDailEventTime.TryGetValue(category, out currentTime))
        {
            return currentTime;
        }

        return null;
    }

    /// <summary>
    /// Time left until the current window's end today, formatted with the Text_1210 pattern. For
    /// example, an end of 20:30:00 at 20:10:15 passes 0, 19 and 45. Returns empty when no window is
    /// current.
    /// </summary>
    public string GetCurrentTime(DailyEventCategory category)
    {
        var now = Now;

        var et = GetStateTime(category);
        if (et != null)
        {
            var endTime = new DateTime(now.Year, now.Month, now.Day, et.eHour, et.eMinute, et.eSecond);
            
            var cacul = endTime.Subtract(now);
            var day = cacul.Days;
            var hour = cacul.Hours;
            var minitue = cacul.Minutes;
            var second = cacul.Seconds;

            String strTime = string.Empty;
            if (cacul.Days > 0)
            {
                strTime = day + LangData.Get("Text_808") 
                    + " " + hour + LangData.Get("Text_809");
            }
            else
            {
                strTime = string.Format(LangData.Get("Text_1210"), hour, minitue, second);
            }
            
            return strTime;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns null for a category with no entry. Nothing in this class adds entries; the
    /// dictionary is exposed through DailyEvents.
    /// </summary>
    public DailyEventDate GetEventDate(DailyEventCategory category)
    {
        DailyEventDate value = null;
        if (_dailyEvents.ContainsKey(category))
        {
            value = _dailyEvents[category];
        }

        return value;
    }
}
