// Stand-in for the paging event argument that EventPagingHandler names and no file holds:
// it carries the page index asked for.
using System;

namespace JalleNia.CloudFamily.Utils;

public class EventPagingArg : EventArgs
{
    public int PageIndex { get; }

    public EventPagingArg(int pageIndex)
    {
        PageIndex = pageIndex;
    }
}
