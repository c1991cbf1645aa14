/*
 * Analytics of screens, events, purchases and timings. There is no analytics SDK here: every
 * record goes to LogHelper. The room's timers (start delay, queue time, play time) count frame
 * time in Update while their flag is on; turning a flag on starts its timer from zero.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The three timer flags and their counters are read by Update every frame. The public fields hold
/// the room's login-source and catch state, which callers set and read directly.
/// </summary>
public class GoogleAnalyticsController : Singleton<GoogleAnalyticsController>
{
    // 是否已记录过首页
    public bool firstOpenedHome;

    // XPT 登录/注册流程来源
    public bool isXptCreate;
    public bool isBindXptCreate;

    // 本局下爪次数, 是否手动下爪
    public int catchNumber;
    public bool isCatchManual;

    /// <summary>
    /// These backing flags are read directly by Update. Callers set them through the properties
    /// below, so that turning a flag on resets its counter.
    /// </summary>
    private bool _checkStartGameDelay;
    private bool _checkQueueTime;
    private bool _checkPlayGameTime;

    #region Timers

    // 投币到开始游戏的时间
    public bool checkStartGameDelay
    {
        get { return _checkStartGameDelay; }
        set
        {
            // The counter resets only when the flag goes from off to on. Setting it to true again
            // while it is running keeps counting. Turning it off stops the count but keeps the
            // value, so it can still be logged afterwards.
            if (value && !_checkStartGameDelay)
            {
                startGameDelayTimeCounter = 0f;
            }
            _checkStartGameDelay = value;
        }
    }

    // 排队时间
    public bool checkQueueTime
    {
        get { return _checkQueueTime; }
        set
        {
            if (value && !_checkQueueTime)
            {
                queueTimeCounter = 0f;
            }
            _checkQueueTime = value;
        }
    }

    // 游戏时间(开始到第一次下爪)
    public bool checkPlayGameTime
    {
        get { return _checkPlayGameTime; }
        set
        {
            if (value && !_checkPlayGameTime)
            {
                playGameTimeCounter = 0f;
            }
            _checkPlayGameTime = value;
        }
    }

    // seconds
    public float startGameDelayTimeCounter { get; private set; }
    /// <summary>
    /// The setter is private, so only Update and the flag setters change these counters.
    /// </summary>
    public float queueTimeCounter { get; private set; }
    public float playGameTimeCounter { get; private set; }

    private void Update()
    {
        // A single delta is added to every running timer, so timers that run together stay in step
        // within a frame.
        float delta = Time.deltaTime;
        if (_checkStartGameDelay)
        {
            startGameDelayTimeCounter += delta;
        }
        if (_checkQueueTime)
        {
            queueTimeCounter += delta;
        }
        if (_checkPlayGameTime)
        {
            playGameTimeCounter += delta;
        }
    }

    #endregion

    #region Log

    public void LogScreen(string screenName, string className)
    {
        LogHelper.Info(string.Format("[GA] screen {0} ({1})", screenName, className));
    }

    public void LogEvent(string eventName, Dictionary<string, string> parameters = null)
    {
        LogHelper.Info(string.Format("[GA] event {0}{1}", eventName, FormatParameters(parameters)));
    }

    // 购买记录
    public void LogItem(string userId, string productName, string productId, string packId, float price, int quantity, string currencyType)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("UserId", userId);
        parameters.Add("ProductName", productName);
        parameters.Add("ProductId", productId);
        parameters.Add("PackId", packId);
        // The invariant culture keeps the price's decimal point as '.' in the logged parameters.
        parameters.Add("Price", price.ToString(System.Globalization.CultureInfo.InvariantCulture));
        parameters.Add("Quantity", quantity.ToString());
        parameters.Add("CurrencyType", currencyType);
        LogHelper.Info(string.Format("[GA] item{0}", FormatParameters(parameters)));
    }

    // time in seconds, recorded in milliseconds
    public void LogTiming(string timingName, float time, string deviceNo, string productName)
    {
        // The cast truncates the value. For example, 2.3456 s gives about 2345.6, which is logged
        // as 2345ms.
        long milliseconds = (long)(time * 1000f);
        LogHelper.Info(string.Format("[GA] timing {0} {1}ms DeviceNumber={2} ProductName={3}", timingName, milliseconds, deviceNo, productName));
    }

    // 分类筛选: 记录选中的分类和价格区间
    public void LogCategoryFilterEvent()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // If ProductManager returns no list, the event is still logged, but with no parameters.
        List<Grouping> groupings = ProductManager.GetGrouping();
        if (groupings != null)
        {
            foreach (Grouping grouping in groupings)
            {
                if (grouping == null)
                {
                    continue;
                }
                // The grouping with id 999 always contributes its range as "Price", whether it is
                // checked or not. For example, min 0 and max 9999 give "Price=0-9999".
                if (grouping.id == 999)
                {
                    parameters["Price"] = string.Format("{0}-{1}", grouping.minPrice, grouping.maxPrice);
                    continue;
                }
                // Groups that are not chosen, or that have no category list, add nothing.
                if (!grouping.itemIsCheck || grouping.categoryList == null)
                {
                    continue;
                }
                List<string> names = new List<string>();
                foreach (Category category in grouping.categoryList)
                {
                    if (category != null && category.isCheck)
                    {
                        names.Add(category.name);
                    }
                }
                // A group with no checked category is left out even if itemIsCheck is set.
                if (names.Count > 0)
                {
                    // The key is the group's name, or its id as text when the name is null. Two
                    // groups with the same name overwrite each other, and the later one wins. For
                    // example, a group "Type" with "Plush" and "Figure" checked gives
                    // "Type=Plush,Figure".
                    parameters[grouping.name ?? grouping.id.ToString()] = string.Join(",", names);
                }
            }
        }
        // The event is logged even with no parameters, as "[GA] event Category_filter".
        LogEvent("Category_filter", parameters);
    }

    private static string FormatParameters(Dictionary<string, string> parameters)
    {
        // Returning an empty string keeps the log line free of trailing parameter text.
        if (parameters == null || parameters.Count == 0)
        {
            return string.Empty;
        }
        StringBuilder builder = new StringBuilder();
        foreach (KeyValuePair<string, string> pair in parameters)
        {
            // Each pair is prefixed with a space and follows the dictionary's enumeration order.
            builder.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
        }
        return builder.ToString();
    }

    #endregion
}
