/*
 * Serializable wrapper that holds the list of groupings kept as the search cache.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 搜尋快取
/// </summary>
[Serializable]
public class GroupingSearchCache
{
    public List<Grouping> groupings;
}
