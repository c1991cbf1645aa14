/*
 * Request with one itemIds string property, built from an id list by ConvertHelper.ListToStr with
 * a comma separator.
 */
using System.Collections.Generic;

public class BackpackExchangeXptRequest : BaseRequest
{
	public BackpackExchangeXptRequest(List<long> ids)
	{
        this.itemIds = ConvertHelper.ListToStr(ids, ",");
    }

    #region property
    public string itemIds
    {
        get;
        set;
    }
    #endregion
}
