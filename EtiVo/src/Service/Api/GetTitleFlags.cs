using System;

// This is the documentation section
/////////////////////////////////////////////////////////////////////////////
/// <summary>
/// <para>
/// The GetTitles API may have a number of optional parameters that collect a
/// list of titles for a specific TiVo.  The parameters are documented separately
/// here, and then collected into a single structure that the method has as a
/// param.
/// </para>
/// </summary>
/////////////////////////////////////////////////////////////////////////////
namespace EtiVo.Service.Api
{
    // The filter types we can sort and filter by
    [Flags] public enum GetTitleFlags
    {
        // If true, sort by title and episode name
        Sort            = 0x0001,

        // If true, filter based on show type
        FilterShowType  = 0x0002
    }
}
