using System;

// This is the documentation section
/////////////////////////////////////////////////////////////////////////////
/// <summary>
/// <para>
/// QueryShowsParams represents the set of possible values to be used to filter a
/// list of titles returned by the query shows API. These are treated as optional
/// parameters; they are typically collected into a friendly place like a
/// structure (like the QueryShowsParam structure) and then used or passed.
/// </para>
/// </summary>
/////////////////////////////////////////////////////////////////////////////
namespace EtiVo.Service.Api
{
	// These are the fields that are valid params for the QueryShows API.
	// We use this enum often, so be careful to not make the enum type really big.
	[Flags] public enum QueryShowsParamFlags
	{
		// Title must match
		Title      = 0x0001,

		// Episode must match
		Episode    = 0x0002,

		// Days back from today that we should use
		DaysBack   = 0x0004,

		// How we should sort
		SortBy     = 0x0008,

		// Starting from some index inside the list
		FromIndex  = 0x0010,

		// Maximum number of items to return in list
		Count      = 0x0020,

		// The show type (Movie or Episodic)
		ShowType   = 0x0040
	}
}
