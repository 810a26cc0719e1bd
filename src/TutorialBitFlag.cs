/// <summary>
/// Flags enum of tutorial bits; FORMATION takes bit 0 (value 1), and further flags can be combined
/// with bitwise OR.
/// </summary>
[System.Flags]
public enum TutorialBitFlag {
	FORMATION	= 1 << 0,
}
