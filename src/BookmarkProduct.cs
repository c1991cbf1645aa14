/*
 * Serializable bookmarks held as two string lists, product numbers and thumbnail URLs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BookmarkProduct 
{
    public List<string> bookmarkProductNos;                 // 已收藏商品編號 - e.g. E001123
    public List<string> bookmarkProductThumbnails;          // 已收藏商品縮圖 - https://...
}
