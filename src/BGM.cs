/// <summary>
/// Clip indices; SE_06 is set to 6, the same value COM0006 gets implicitly, so both names share one
/// index.
/// </summary>
internal enum BGM
{
	COM0000,
	COM0001,
	COM0002,
	COM0003,
	COM0004,
	COM0005,
	COM0006,
	// SECLIP の添字
	SE_06 = 6,
	SE_43 = 43,
	SE_52 = 52
}
